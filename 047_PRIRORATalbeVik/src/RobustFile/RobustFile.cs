using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using JetBrains.Annotations;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.RobustFile
{
   [Serializable]
   public class FileCorruptException : Exception
   {
      public FileCorruptException()
      {
      }

      public FileCorruptException(string message) : base(message)
      {
      }

      public FileCorruptException(string message, Exception innerException) : base(message, innerException)
      {
      }

      protected FileCorruptException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
      {
      }
   } // End of class FileCorruptException

   [Serializable]
   public class DataInvalidException : Exception
   {
      public DataInvalidException()
      {
      }

      public DataInvalidException(string message) : base(message)
      {
      }

      public DataInvalidException(string message, Exception innerException) : base(message, innerException)
      {
      }

      protected DataInvalidException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
      {
      }
   } // End of class DataInvalidException

   /// <summary>
   /// Utility for writing/reading robust files - robust to see-sawing
   /// settings when program crashes and robust to a corrupted file.
   /// </summary>
   public class RobustFile
   {
      /// <summary>
      /// Reset at the start of every read; true once any copy failed and was moved aside, even if
      /// an older copy then succeeded.
      /// </summary>
      public bool DetectedCorruption { get; private set; }

      private readonly string m_fullFilePath;
      private readonly int m_maxNumCopies; // The MAXIMUM number of copies to store to disk
      private readonly string m_directory;
      private readonly string m_fileName;
      private readonly string m_fileExtension;

      private Func<string, string, System.Collections.Generic.IEnumerable<string>> m_enumerateFiles;
      private Action<string> m_deleteFile;
      private Action<string,string> m_moveFile;

      #region Constructors

      /// <summary>
      /// A RobustFile requires the full file path, and also the maximum
      /// number of copies to keep.
      /// eg: "D:\SomeDir\SomeOtherDir\rbstFile.xml", 2
      /// </summary>
      public RobustFile(string fullFilePath, int maxNumCopies = 1)
      {
         m_fullFilePath = fullFilePath;
         // At least one copy is always kept, so 0 or a negative count behaves like 1.
         m_maxNumCopies = Math.Max(maxNumCopies, 1);

         // A bare file name resolves against the current directory as it is when the object is
         // built, not when it reads or writes.
         m_directory = Path.GetDirectoryName(fullFilePath) ?? string.Empty;
         if (string.IsNullOrEmpty(m_directory))
            m_directory = Environment.CurrentDirectory;

         // A path with no name part, such as "D:\Dir\" or ".xml", gives an empty name here and is
         // rejected.
         m_fileName = Path.GetFileNameWithoutExtension(fullFilePath);
         if (string.IsNullOrEmpty(m_fileName))
            throw new ArgumentException(@"A file name must be provided.", nameof(fullFilePath));

         m_fileExtension = Path.GetExtension(fullFilePath);

         // Initialize the file system functions to the real ones - use these fields for UTs
         // to inject mock file system behavior
         m_enumerateFiles = Directory.EnumerateFiles;
         // Only enumeration, delete and move go through these fields; opening files and creating
         // the directory always use the real file system.
         m_deleteFile = File.Delete;
         m_moveFile = File.Move;
      }
      #endregion

      #region File System Functionality
      
      /// <summary>
      /// Checks if a robust file exists with the given path.
      /// </summary>
      public static bool Exists(string fullFilePath)
      {
         // Constructor errors such as an empty file name also land in the catch, so a bad path
         // reports false instead of throwing.
         try
         {
            return new RobustFile(fullFilePath).EnumerateExistingFileData().Count > 0;
         }
         catch (Exception ex)
         {
            s_traceSource.TraceEvent(TraceEventType.Error, $"Failed to enumerate directories: {ex}");
            return false;
         }

      }

      /// <summary>
      /// Checks if the robust file exists.
      /// </summary>
      public bool Exists()
      {
         try
         {
            return EnumerateExistingFileData().Count > 0;
         }
         catch (Exception ex)
         {
            s_traceSource.TraceEvent(TraceEventType.Error, $"Failed to enumerate directories: {ex}");
            return false;
         }
      }

      /// <summary>
      /// Deletes all the robust file instances at the given path.
      /// </summary>
      public static void Delete(string fullFilePath)
      {
         new RobustFile(fullFilePath).Delete();
      }
      
      /// <summary>
      /// Removes versioned and plain copies alike; the first failing delete throws and leaves the
      /// rest in place.
      /// </summary>
      public void Delete()
      {
         var fileInfos = EnumerateExistingFileData();
         foreach (var fileInfo in fileInfos)
            m_deleteFile(fileInfo.FullFilePath);
      }
      #endregion

      #region Read Functionality
      


      public static T ReadData<T>([NotNull] string fullFilePath, [NotNull] Func<string, T> readFile) where T : class
      {
         return new RobustFile(fullFilePath).ReadData(readFile);
      }

      public static T ReadData<T>([NotNull] string fullFilePath, [NotNull] Func<Stream, T> readData) where T : class
      {
         return new RobustFile(fullFilePath).ReadData(readData);
      }
      
      /// <summary>
      /// Returns the de-serialized updated object in the newest file instance that 
      /// could be successfully opened and subsequently de-serialized.
      /// 
      /// The passed in function is called for each file instance, from newest 
      /// to oldest, until a file is successfully read, starting with the file  
      /// with the newest "version number", until the file is either 
      /// successfully read, or a file could no longer be found.
      /// 
      /// The function is passed the path of the file to read from, and expected 
      /// to return an instance of the de-serialized data.
      /// 
      /// eg: RobustFile.ReadData("CoolFolder\\MyAwesomeFile.txt", myReadFunction);
      /// </summary>
      /// <typeparam name="T">The type of the de-serialized part.</typeparam>
      public T ReadData<T>([NotNull] Func<string, T> readFile) where T : class
      {
         if (readFile == null)
            throw new ArgumentNullException(nameof(readFile));

         return ReadDataImpl(readFile, null);
      }

      public T ReadData<T>([NotNull] Func<Stream, T> readData) where T : class
      {
         if (readData == null)
            throw new ArgumentNullException(nameof(readData));

         return ReadDataImpl(null, readData);
      }

      private T ReadDataImpl<T>([CanBeNull] Func<string, T> readFile, [CanBeNull] Func<Stream, T> readData) where T : class
      {
         DetectedCorruption = false;

         // Get a listing of all existing file instances, sorted from newest to oldest, even
         // if we have to delete older instances when we detect corruption, the versions for 
         // the subsequent ones are already correct
         var fileInfos = EnumerateExistingFileData();
         // No copy at all is a FileNotFoundException, distinct from the IOException thrown when
         // copies exist but none could be read.
         if (fileInfos.Count == 0)
            throw new FileNotFoundException(@"Cannot find robust file.", m_fullFilePath);

         // Try to read each instance of the file until we succeed
         T t = null;
         foreach (var fileInfo in fileInfos)
         {
            try
            {
               ((TraceSource)s_traceSource).TraceInformation($"Reading file '{fileInfo.FullFilePath}'.");
               // The path reader takes precedence; the stream overload opens each copy read-only
               // while still letting other readers in.
               if (readFile != null)
                  t = readFile(fileInfo.FullFilePath);
               else if (readData != null)
                  using (var fileStream = File.Open(fileInfo.FullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                     t = readData(fileStream);
               else throw new ArgumentException("A function must be provided.");

               // Make sure we read the data from the file successfully
               if (t == null)
                  throw new DataInvalidException(@"Data is missing.");
            }
            catch (Exception ex)
            {
               // Only these four types count as corruption: the copy is moved aside and the next
               // older one is tried. Any other exception, such as an access failure, propagates
               // and leaves older copies untouched.
               if (ex is FileCorruptException ||
                   ex is DataInvalidException ||
                   ex is XmlException ||
                   ex is SerializationException)
               {
                  // We failed to read the file, so delete it and move on to try the older version
                  s_traceSource.TraceEvent(TraceEventType.Error, $"File '{fileInfo.FullFilePath}' read failed: {ex}");
                  DetectedCorruption = true;
                  RemoveCorruptFile(fileInfo);
                  t = null;
               }
               else throw;
            }
            // We succeeded, so we're done
            if (t != null)
               break;
         }

         // Every copy failed and has been moved aside, or had its move attempted.
         if (t == null)
            throw new IOException("Cannot find valid data for robust file '" + m_fullFilePath + "'");

         return t;
      }

      #endregion

      #region Write Functionality

      public static void WriteData([NotNull] string fullFilePath, [NotNull] Action<string> writeFile)
      {
         new RobustFile(fullFilePath).WriteData(writeFile);
      }

      public static void WriteData([NotNull] string fullFilePath, int maxNumCopies, [NotNull] Action<string> writeFile)
      {
         new RobustFile(fullFilePath, maxNumCopies).WriteData(writeFile);
      }

      public static void WriteData([NotNull] string fullFilePath, [NotNull] Action<Stream> writeData)
      {
         new RobustFile(fullFilePath).WriteData(writeData);
      }

      public static void WriteData([NotNull] string fullFilePath, int maxNumCopies, [NotNull] Action<Stream> writeData)
      {
         new RobustFile(fullFilePath, maxNumCopies).WriteData(writeData);
      }

      /// <summary>
      /// Calls the passed in function to write out a file with an updated version number.
      /// The passed in function should be passed the path of the file it should write to, 
      /// and should serialize the data into that file.
      /// 
      /// Eg: RobustFile.WriteData("CoolFolder\\MyAwesomeFile.txt", myWriteFunction);
      /// </summary>
      public void WriteData([NotNull] Action<string> writeFile)
      {
         if (writeFile == null)
            throw new ArgumentNullException(nameof(writeFile));

         WriteDataImpl(writeFile, null);
      }

      public void WriteData([NotNull] Action<Stream> writeData)
      {
         if (writeData == null)
            throw new ArgumentNullException(nameof(writeData));

         WriteDataImpl(null, writeData);
      }


      private void WriteDataImpl([CanBeNull] Action<string> writeFile, [CanBeNull] Action<Stream> writeData)
      {
         if (!string.IsNullOrEmpty(m_directory) && !Directory.Exists(m_directory))
            Directory.CreateDirectory(m_directory);

         // Figure out the NEXT version number
         var existingFileInfos = EnumerateExistingFileData();
         // One past the newest; e.g. with rbstFile_3 and rbstFile_7 present it is 8, and with only
         // an unversioned copy or none it is 1.
         var newVersionNumber = GetNextVersionNumber(existingFileInfos);

         // Create the versioned file name and woof the path/file name at it
         var versionedFile = Path.Combine(m_directory,
            string.Format("{0}_{1}{2}", m_fileName, newVersionNumber, m_fileExtension));

         ((TraceSource)s_traceSource).TraceInformation($"Writing file '{versionedFile}'.");
         // If the writer throws, the method exits here, before any older copy is deleted.
         if (writeFile != null)
            writeFile(versionedFile);
         else if (writeData != null)
            using (var fileStream = File.Open(versionedFile, FileMode.Create, FileAccess.Write, FileShare.None))
               writeData(fileStream);
         else throw new ArgumentException("An action must be provided.");

         // Add the new file to our list
         existingFileInfos.Add(new FileInfo(versionedFile, newVersionNumber));

         // Sort the list of files based on their version number - first entries are newest, last are oldest
         existingFileInfos.Sort(new FileInfoVersionComparer());

         // Delete the older versions
         for (var i = existingFileInfos.Count; i > m_maxNumCopies; i--)
         {
            var index = i - 1;
            try
            {
               ((TraceSource)s_traceSource).TraceInformation($"Deleting old file version '{existingFileInfos[index].FullFilePath}'.");
               m_deleteFile(existingFileInfos[index].FullFilePath);
            }
            catch (Exception ex)
            {
               s_traceSource.TraceEvent(TraceEventType.Warning, $"Could not delete file '{existingFileInfos[index].FullFilePath}': {ex}");
            }
         }
      }

      #endregion

      #region Private Functionality

      private const string VersionNumberDelimiter = "_";
      private const int VersionNumberDelimiterLength = 1;

      private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("RobustFile", SourceLevels.Information);
      
      /// <summary>
      /// Lists the "name_N.ext" copies plus the plain "name.ext" one, newest first. A copy whose
      /// suffix does not parse as an integer gets no version and sorts with the plain file at the
      /// end.
      /// </summary>
      [NotNull]
      private System.Collections.Generic.List<FileInfo> EnumerateExistingFileData()
      {
         var versionedFilePaths = m_enumerateFiles(m_directory, m_fileName + VersionNumberDelimiter + "*" + m_fileExtension).ToList();
         var nonVersionedFilePaths = m_enumerateFiles(m_directory, m_fileName + m_fileExtension).ToList();

         var fileInfos = new System.Collections.Generic.List<FileInfo>();
         fileInfos.AddRange(versionedFilePaths.Select(fullFilePath => new FileInfo(fullFilePath, ParseVersionNumber(fullFilePath, m_fileName))));
         fileInfos.AddRange(nonVersionedFilePaths.Select(fullFilePath => new FileInfo(fullFilePath, null)));
         
         fileInfos.Sort(new FileInfoVersionComparer());

         return fileInfos;
      }

      [CanBeNull]
      private static int? ParseVersionNumber(string fullFilePath, string unadornedFileName)
      {
         var fileName = Path.GetFileNameWithoutExtension(fullFilePath);
         if (string.IsNullOrEmpty(fileName))
            return null;

         // E.g. "rbstFile_12.xml" yields 12, while "rbstFile_old.xml" and "rbstFile12.xml" yield
         // null.
         if (!fileName.StartsWith(unadornedFileName))
            return null;

         fileName = fileName.Substring(unadornedFileName.Length);
         if (!fileName.StartsWith(VersionNumberDelimiter))
            return null;

         fileName = fileName.Substring(VersionNumberDelimiterLength);

         int versionNumber;
         return int.TryParse(fileName, out versionNumber) ? versionNumber : (int?) null;
      }

      private static int GetNextVersionNumber([NotNull] System.Collections.Generic.IReadOnlyList<FileInfo> fileInfos)
      {
         // The list is sorted newest first, so entry 0 carries the highest version. A null version
         // stays null after the lifted + 1 and falls back to 1.
         var versionNumber = fileInfos.Count > 0 ? fileInfos[0].VersionNumber : null;
         versionNumber = versionNumber + 1;

         return (versionNumber.HasValue ? versionNumber.Value : 1);
      }

      /// <summary>
      /// This should only be called when you know the file is corrupt, as it will be moved
      /// to the backup log folder for later analysis if needed.
      /// </summary>
      private void RemoveCorruptFile(FileInfo corruptFileInfo)
      {
         s_traceSource.TraceEvent(TraceEventType.Warning, "Removing corrupt file '" + corruptFileInfo.FullFilePath + "'");
         try
         {
            // Append the preferred log folder path with the date time as well
            var newFileName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture) + "_Corrupted_" + m_fileName;
            if (corruptFileInfo.VersionNumber.HasValue)
               newFileName += $"_{corruptFileInfo.VersionNumber}";
            newFileName += m_fileExtension + ".log";

            // A failed move is only logged, so the file stays where it was and is tried again on
            // the next read.
            m_moveFile(corruptFileInfo.FullFilePath, Path.Combine(SystemFilePaths.CurrentLogFileDir, newFileName));
         }
         catch (Exception ex)
         {
            s_traceSource.TraceEvent(TraceEventType.Error, $"Cannot remove corrupt file '{corruptFileInfo.FullFilePath}': {ex}");
         }
      }



      #endregion
   } // End of class RobustFile

   /// <summary>
   /// Represents data about a file that contains a 'robust file',
   /// where multiple copies of the file are periodically stored 
   /// to reduce the risk of data corruption.
   /// </summary>
   internal struct FileInfo : IEquatable<FileInfo>
   {
      /// <summary>
      /// Equality and the hash code use both the path, compared ordinally, and the version.
      /// </summary>
      public string FullFilePath { get; }
      /// <summary>
      /// Version number specifies how new the robust file is
      /// </summary>
      public int? VersionNumber { get; }

      public FileInfo(string fullFilePath, int? versionNumber)
      {
         FullFilePath = fullFilePath;
         VersionNumber = versionNumber;
      }

      #region IEquatable members

      // Override to play nicely with things that use object.Equals()
      [Obfuscation(Exclude = true, Feature = "renaming")]
      public override bool Equals(object obj)
      {
         if (!(obj is FileInfo))
            return false;

         var robustFileInfo = (FileInfo)obj;
         return Equals(robustFileInfo);
      }

      // Tell the world how we're implementing value equality
      [Obfuscation(Exclude = true, Feature = "renaming")]
      public bool Equals(FileInfo other)
      {
         if (!FullFilePath.Equals(other.FullFilePath, StringComparison.Ordinal))
            return false;

         return VersionNumber.Equals(other.VersionNumber);
      }

      [Obfuscation(Exclude = true, Feature = "renaming")]
      public override int GetHashCode()
      {
         // Make sure to adjust this hashcode function as you add/remove fields

         var hashCode = 27;
         hashCode = (13*hashCode) + FullFilePath.GetHashCode();
         hashCode = (13*hashCode) + VersionNumber.GetHashCode();
         return hashCode;
      }

      public static bool operator ==(FileInfo left, FileInfo right)
      {
         return left.Equals(right);
      }

      public static bool operator !=(FileInfo left, FileInfo right)
      {
         return !(left == right);
      }
      #endregion
   }

   /// <summary>
   /// Comparer which sorts file instances from NEWEST to OLDEST
   /// based on each file's version number.
   /// </summary>
   internal class FileInfoVersionComparer : System.Collections.Generic.IComparer<FileInfo>
   {
      // Returns a signed int representing the relative order of x and y:
      // -1 when x is newer than y, 1 when y is newer than x, otherwise 0.
      int System.Collections.Generic.IComparer<FileInfo>.Compare(FileInfo x, FileInfo y)
      {
         // If we don't have version numbers to compare, the equal case is what we expect if BOTH
         // versions are null, otherwise versioned files sort ahead of non-versioned ones.
         if (!x.VersionNumber.HasValue)
            return (y.VersionNumber.HasValue ? 1 : 0);
         // x has a version here, so this always returns -1 when y has none.
         if (!y.VersionNumber.HasValue)
            return x.VersionNumber.HasValue ? -1 : 0;

         // By testing for greaterness first, we will get the -1 when we expect.
         // If x > y, we need to tell the caller that we have to come first.
         if (x.VersionNumber.Value > y.VersionNumber.Value) return -1;
         // If x < y, we need to tell the caller that we come after.
         if (x.VersionNumber.Value < y.VersionNumber.Value) return 1;

         // If we're equal, that's nice.
         return 0;
      }
   } // End of class FileInfoVersionComparer
} // End of namespace PRIRORA.TalbeVik.RobustFile
