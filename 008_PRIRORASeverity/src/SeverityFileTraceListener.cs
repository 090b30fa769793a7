using System.IO;
using System.Diagnostics;

namespace PRIRORA.Severity
{

    public class SeverityFileTraceListener : TextWriterTraceListener
    {
        public string FilePath { get; }

        /// <summary>
        /// Opens without truncating, so an existing file is overwritten from its start;
        /// FileShare.Read lets other processes read the log while it is written.
        /// </summary>
        public SeverityFileTraceListener( string filePath ) :
            base( new FileStream( filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read ) )
        {
            FilePath = filePath;
        }
    }
}
