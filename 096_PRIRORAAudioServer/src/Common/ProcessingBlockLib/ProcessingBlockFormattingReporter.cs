using PRIRORA.AudioServer.Common.AudioUtils;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// Reports the format of a block's path, from the moment the block is in its path; until then
    /// the format is null.
    /// </summary>
    public class ProcessingBlockFormattingReporter : FormattingReporter
    {
        public ProcessingBlockFormattingReporter(ProcessingBlock processingBlock)
        {
            processingBlock.CallWhenAttachedToPath(() => SetObjectsToReport(processingBlock.FormatInfo, processingBlock.FormatComponentInfo));
        }
    }
}
