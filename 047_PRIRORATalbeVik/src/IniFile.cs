/*
 * Holds string settings in memory and saves them as an XML file under SystemFilePaths.IniFileDir,
 * one element per key beneath an "initialisation" root. TryLoad merges the file into the
 * dictionary, TryGet converts stored text to the requested type, Set stores values as
 * invariant-culture text, and TrySave writes the whole dictionary back. Every member locks the
 * dictionary, and each Try method reports failure through its result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public class IniFile
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IniFile");

        readonly string m_fileName;
        /// <summary>
        /// Keys are element names and values are their text; the dictionary is also the lock object
        /// for every member.
        /// </summary>
        readonly Dictionary<string, string> m_svpDictionary = new Dictionary<string, string>();

        public IniFile(string fileName)
        {
            m_fileName = fileName;
        }

        public string Filename => m_fileName;

        public bool TryLoad()
        {
            var path = Path.Combine(SystemFilePaths.IniFileDir, Filename);

            // A missing file gives false with no log entry; a file that cannot be read or parsed
            // is logged and also gives false.
            if (File.Exists(path))
            {
                XDocument document;
                try
                {
                    using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        document = XDocument.Load(fileStream);
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"TryLoad threw {e}");
                    return false;
                }

                if (document != null && document.Root != null)
                {
                    lock (m_svpDictionary)
                    {
                        // Descendants walks nested elements too, and a key already present is
                        // kept, so values set before loading win over the file, and among
                        // duplicate elements the first one wins.
                        foreach (var element in document.Root.Descendants())
                        {
                            // Don't overwrite existing entries
                            if (!m_svpDictionary.ContainsKey(element.Name.ToString()))
                            {
                                m_svpDictionary.Add(element.Name.ToString(), element.Value);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        public bool TrySave()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.IniFileDir);
                var path = Path.Combine(SystemFilePaths.IniFileDir, Filename);
                XDocument document;
                lock (m_svpDictionary)
                {
                    // The document is built under the lock and written outside it, so disk I/O
                    // does not block other callers. A key that is not a valid XML name throws
                    // here, which makes TrySave return false.
                    document = new XDocument(
                        new XElement("initialisation",
                            m_svpDictionary.Select(p => new XElement(p.Key, p.Value)))
                    );
                }
                document.Save(path);
                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"TrySave threw {e}");
                return false;
            }
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (m_svpDictionary)
            {
                string valueString;
                if (m_svpDictionary.TryGetValue(key, out valueString))
                {
                    try
                    {
                        // For example "100" read as int gives 100, while "abc" is logged, leaves
                        // value at its default and returns false.
                        value = (T)Convert.ChangeType(valueString, typeof(T), CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception e)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"TryGet threw {e}");
                    }
                }
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// For a string out variable, overload resolution picks this non-generic form, which does
        /// no conversion.
        /// </summary>
        public bool TryGet(string key, out string value)
        {
            lock (m_svpDictionary)
            {
                return m_svpDictionary.TryGetValue(key, out value);
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (m_svpDictionary)
            {
                if (m_svpDictionary.ContainsKey(key))
                {
                    // Stored in the invariant culture, matching how TryGet parses.
                    m_svpDictionary[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    m_svpDictionary.Add(key, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }

		public void Remove(string key)
		{
			lock (m_svpDictionary)
			{
				// Removing an absent key does nothing; like Clear, this changes only memory until
				// the next TrySave.
				m_svpDictionary.Remove(key);
			}
		}

		public void Clear()
		{
			lock (m_svpDictionary)
			{
				m_svpDictionary.Clear();
			}
		}
    }
}
