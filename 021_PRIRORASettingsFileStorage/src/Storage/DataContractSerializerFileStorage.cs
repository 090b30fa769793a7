/*
 * Stores a registry's memento list as XML through DataContractSerializer and reads it back. Save
 * and Load both build the serializer from ClientMementoList plus the registry's
 * CurrentClientMementoTypes as known types. This lets the abstract ClientMemento entries be
 * written and read as their concrete types, so both sides need the same type list. GetFileVersion
 * scans the raw XML for the version element without deserializing, so a file's version can be
 * checked before Load is tried. Files are opened with no sharing, and each failure is traced and
 * then rethrown unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Diagnostics;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.Severity;

namespace PRIRORA.SettingsFileStorage.Storage
{
    internal class DataContractSerializerFileStorage : SerializerFileStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DataContractSerializerFileStorage), SourceLevels.Information);

        public override void Save(StorageClientRegistry clientRegistry, string filePath)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"About to write save data to {filePath} for " + clientRegistry.Name);

                // Open the file with no sharing.
                const int fsBufSize = 65536;
                // FileMode.Create makes a new file or truncates an existing one, so this write
                // replaces the whole file.
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, fsBufSize))
                {
                    // and serialise the data out to it.
                    var clientMementoList = clientRegistry.GenerateMementoList();

                    // Known types let the serializer handle each concrete memento subclass in the
                    // list; a memento whose type is missing from CurrentClientMementoTypes makes
                    // WriteObject throw.
                    DataContractSerializer serialiser = new DataContractSerializer(typeof(ClientMementoList),
                                                                                   clientRegistry.CurrentClientMementoTypes.ToArray());

                    serialiser.WriteObject(fs, clientMementoList);
                    fs.Flush(true); // Flush buffers or saved data can often be empty
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to write object {0} to Stream via DataContractSerializer {1}",
                                   typeof(ClientMementoList), e);
                // Rethrowing with throw; keeps the original stack trace for the caller, which
                // handles the temp-file save.
                throw;
            }
        }

        public override void Load(StorageClientRegistry clientRegistry, string filePath)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "About to load data from " + filePath + " for " + clientRegistry.Name);

                // Open the file with no sharing.
                const int fsBufSize = 65536;
                // FileMode.Open throws FileNotFoundException when the file is absent, and that
                // lands in the general catch below.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, fsBufSize))
                {
                    // and deserialise our saved data from the file
                    DataContractSerializer serialiser = new DataContractSerializer(typeof(ClientMementoList),
                                                                                   clientRegistry.CurrentClientMementoTypes.ToArray());
                    // ReadObject raises SerializationException for malformed data or an unknown
                    // memento type, which is handled by the first catch.
                    ClientMementoList clientMementoList = (ClientMementoList)serialiser.ReadObject(fs);

                    // And load this deserialised data into the current clients.
                    clientRegistry.ApplyMementoList(clientMementoList);
                }
            }
            catch (SerializationException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to deserialise object via DataContractSerializer: {e} ");
                throw;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to Load: {e}");
                throw;
            }
        }

        public override int GetFileVersion(StorageClientRegistry clientRegistry, string filePath)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetFileVersion: About to test version data from \"" + filePath + "\" for " + clientRegistry.Name);
                int version = InvalidVersion;

                // open the file with no sharing.
                const int fsBufSize = 65536;
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, fsBufSize))
                {
                    // The reader uses default quotas, so the usual limits on depth and string
                    // length apply while scanning.
                    using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(fileStream, new XmlDictionaryReaderQuotas()))
                    {
                        while (reader.Read())
                        {
                            // Contains rather than equality accepts any element name that includes
                            // FileVersion. The first such element with a whole-number text child
                            // ends the scan, e.g. <FileVersion>3</FileVersion> gives 3.
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Contains(nameof(ClientMementoList.FileVersion)))
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, "GetFileVersion found version element " + reader.Name);

                                // Read the contents of the <FileVersion>XX</FileVersion> tag into version
                                reader.Read();
                                // The node after the start tag must be text holding an integer. An
                                // empty element or a non-numeric value does not break out, so the
                                // scan moves on to later elements.
                                if (reader.NodeType == XmlNodeType.Text && int.TryParse(reader.Value, out version))
                                {
                                    s_trace.TraceEvent(TraceEventType.Verbose, $"GetFileVersion found version value {version}");
                                    break;
                                }
                            }
                        }

                        // Couldn't read a valid version.
                        if (version == InvalidVersion)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "GetFileVersion failed to find any valid version data in file " + filePath);
                        }
                    }
                }

                // If no version element was found this is InvalidVersion, which
                // TestIfFileVersionCorrect treats as unreadable.
                return version;
            }
            catch (XmlException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetFileVersion failed to read XML object: {e} ");
                // XML syntax errors get their own trace text but are rethrown just like other
                // failures.
                throw;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetFileVersion failed: {e}");
                throw;
            }
        }
    }
}
