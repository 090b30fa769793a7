using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.PropertyNotification
{
    /// <summary> Utility class for mapping property paths (strings) to hash IDs (longs).  Used for maintaining compatibility with previous version horus plugins.
    /// If we abandon backward compatibilty, this class basically does nothing- MapPathToHash will simply return the hash code of the supplied path, and there will be no need
    /// for a mapping file (VersionMappings.xml) or a path to edit it.
    /// </summary>
    public class VersionMapper
    {
        #region Fields

        /// <summary> Object for tracing messages </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VersionMapper");

        /// <summary> Lookup table mapping from path (string) to new path (string)</summary>
        private readonly Dictionary<string, string> m_pathLookup = new Dictionary<string, string>();


        /// <summary> Lookup table mapping from hash (long) to path (string), for all entries that have an hash as the key</summary>
        private readonly Dictionary<long, string> m_hashLookup = new Dictionary<long, string>();

        #endregion Fields

        #region Constructor

        /// <summary> Construct by loading the VersionMapper file from the configuration dir </summary>
        public VersionMapper()
        {
            // The mapping file is optional; when it is absent both lookups stay empty and every
            // path simply hashes to itself.
            string mapFile = SystemFilePaths.ConfigFileDir + Path.DirectorySeparatorChar + "VersionMappings.xml";
            try
            {
                if (File.Exists(mapFile))
                {
                    var reader = new XmlTextReader(mapFile);
                    var ser = new XmlSerializer(typeof (List<LookupEntry>));
                    var entries = (List<LookupEntry>) ser.Deserialize(reader);
                    reader.Close();
                    // Dictionary.Add throws on a duplicate key, so two entries with the same Key
                    // make construction fail and the error is traced and rethrown.
                    foreach (LookupEntry entry in entries)
                    {
                        m_pathLookup.Add(entry.Key, entry.Value);
                        // Keys are indexed by their hash so an old plugin that only sends a hash
                        // can be traced back to its path.
                        m_hashLookup.Add(HashingJuce.GetJuceHash(entry.Key), entry.Key);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to load version mapping file: {0}", e);
                // Rethrown so a malformed mapping file stops startup rather than silently losing
                // compatibility.
                throw;
            }
        }

        #endregion Constructor

        #region VmPath Methods

        /// <summary> Map a path to a hash id.  Uses the version mapper file, which maps inputs to either direct outputs, or other inputs (which must themselves then be mapped).  Inputs which don't appear anywhere in the dictionary cause the function to return the hash code of the path itself.
        /// </summary>
        public long MapPathToHash(string pathToMap)
        {
            string check = pathToMap;
            string mapped;
            // Run through series of mappings, until we can't map any further.
            while ((m_pathLookup.TryGetValue(check, out mapped)) && (mapped != null))
            {
                check = mapped;
            }
            return HashingJuce.GetJuceHash(check);
        }

        #endregion VmPath Methods

        #region Old Plugin Support Methods

        /// <summary> Given a path hash computed with the old scheme (juce hash of path with appended strings), convert it to a new hash (juce hash of sanitized path without appended strings) </summary>
        public long OldHashToNewHash(long hashId)
        {
            // Hashes not found in the file are assumed to already be in the new scheme and pass
            // through unchanged.
            if (m_hashLookup.ContainsKey(hashId))
            {
                var path = m_hashLookup[hashId];
                // The recovered path goes through the full mapping chain, so the result matches
                // what MapPathToHash gives for the same path.
                var newHash = MapPathToHash(path);
                return newHash;
            }
            return hashId;
        }


        /// <summary> Serializable wrapper class for a string to string mapping </summary>
        [Serializable]
        public class LookupEntry
        {
            #region Properties

            /// <summary> String form of the previous path (the key) </summary>
            public string Key { get; set; }

            /// <summary> String form of the path it maps to (the value) </summary>
            public string Value { get; set; }

            #endregion Properties
        }

        #endregion Old Plugin Support Methods
    }

    /// <summary>
    /// Wrapper class for a path.
    /// </summary>
    public class VmPath
    {
        #region Properties

        /// <summary>
        /// The sanitized path.
        /// </summary>
        public string Path { get; set; }

        #endregion Properties

        #region Constructor/Destructor

        /// <summary> Default constructor </summary>
        public VmPath()
        {
        }

        /// <summary> Constructor with path string </summary>
        /// <param name="path"> The path </param>
        public VmPath(string path)
        {
            Path = path;
        }

        /// <summary> Copy constructor </summary>
        /// <param name="other"> The path to copy </param>
        public VmPath(VmPath other)
        {
            PriroraAssert.Assert(other != null);

            Path = other.Path;
        }

        #endregion Constructor/Destructor

        #region Methods

        /// <summary> Extend the path by appending a path lvl ("addedName") </summary>
        /// <param name="addedName"> The name to be appended to the UINode's path </param>
        /// <returns> The new VmPath (don't use this one)</returns>
        public VmPath Extend(string addedName)
        {
            PriroraAssert.Assert(addedName != null);
            // Returns a new instance and leaves this one unchanged. With no current path the name
            // becomes the whole path, so "a" extended by "b" gives "a.b", while a null path
            // extended by "b" gives "b".
            return new VmPath
            {
                Path = (Path != null) ? Path + "." + addedName : addedName
            };
        }

        /// <returns> The hash of the sanitized path </returns>
        public long GetHash()
        {
            return HashingJuce.GetJuceHash(Path);
        }
        #endregion Methods
    }
}
