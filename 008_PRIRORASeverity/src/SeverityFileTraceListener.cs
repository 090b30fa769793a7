using System.IO;
using System.Diagnostics;

namespace PRIRORA.Severity
{

    public class SeverityFileTraceListener : TextWriterTraceListener
    {
        public string FilePath { get; }

        /// <summary>
        /// Opens for appending, so an existing file keeps its content and new lines go after it;
        /// FileShare.Read lets other processes read the log while it is written.
        /// </summary>
        public SeverityFileTraceListener( string filePath ) :
            base( new FileStream( filePath, FileMode.Append, FileAccess.Write, FileShare.Read ) )
        {
            FilePath = filePath;
        }
    }
}
