using System.Diagnostics;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// Makes the processing blocks of paths as the path config lists them. A product's builder
    /// makes its own blocks and leaves the rest to this one.
    /// </summary>
    public class PathProcessingBlockBuilder
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathProcessingBlockBuilder", SourceLevels.Information);

        public PathConfig PathConfig { get; }

        public PathProcessingBlockBuilder(PathConfig pathConfig)
        {
            PathConfig = pathConfig;
        }

        /// <summary>
        /// Makes a block this library knows for any product; there are none beyond the format
        /// block (MakeFormatBlock), so other types give null, which the path reports.
        /// </summary>
        public virtual ProcessingBlock MakeBlock(Path.ProcessingBlockType blockType, AssignerRegularity regularity, int regular, Path parentPath)
        {
            s_trace.TraceEvent(TraceEventType.Warning, "No generic {0} block for {1} {2}", blockType, regularity, regular);
            return null;
        }

        /// <summary>
        /// Makes the block that sets the path's format (see FormatProcessingBlock).
        /// </summary>
        protected ProcessingBlock MakeFormatBlock(AssignerRegularity regularity, int regular, Path parentPath, bool siblingFormatted, bool includeSurroundFormats,
                                                  bool hasConfigurableFormat, bool defaultsToStereo, bool createFormatLockFunction, bool createIoNameFunction)
        {
            return new FormatProcessingBlock(regularity, regular, parentPath, siblingFormatted, includeSurroundFormats, hasConfigurableFormat, defaultsToStereo,
                                             createFormatLockFunction, createIoNameFunction);
        }
    }
}
