using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// Sets the format of its path: Stereo from the start for a path that defaults to stereo, else
    /// Mono; with a configurable format, a "Stereo" switch chooses (stored, so the choice is kept).
    /// For a sibling pair the format is the pair's, set from the pair's first path.
    /// </summary>
    public class FormatProcessingBlock : ProcessingBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FormatProcessingBlock", SourceLevels.Information);

        private readonly Path m_parentPath;
        private readonly bool m_defaultsToStereo;
        private readonly StereoFormatFunction m_stereoFunction;

        /// <param name="includeSurroundFormats">Surround formats (not built: mono and stereo only).</param>
        /// <param name="createFormatLockFunction">A switch locking the format (not built).</param>
        /// <param name="createIoNameFunction">A name for the I/O (not built).</param>
        public FormatProcessingBlock(AssignerRegularity regularity, int regular, Path parentPath, bool siblingFormatted, bool includeSurroundFormats,
                                     bool hasConfigurableFormat, bool defaultsToStereo, bool createFormatLockFunction, bool createIoNameFunction)
            : base(regularity, regular, AutoSection.Format)
        {
            m_parentPath = parentPath;
            m_defaultsToStereo = defaultsToStereo;

            if (includeSurroundFormats || createFormatLockFunction || createIoNameFunction)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0}: surround formats, format lock and I/O name are not built", this);
            }

            bool isSecondOfPair = siblingFormatted && (regular - regularity.Min()) % 2 == 1;
            if (hasConfigurableFormat && !isSecondOfPair)
            {
                StoreFunction(m_stereoFunction = new StereoFormatFunction("StereoFormat", regularity, regular, defaultsToStereo, this));
            }

            if (!isSecondOfPair)
            {
                ApplyFormat();
            }
        }

        internal void ApplyFormat()
        {
            bool stereo = m_stereoFunction?.CurrentBoolValue.BoolValue ?? m_defaultsToStereo;
            Format format = stereo ? Format.Stereo : Format.Mono;
            switch (m_parentPath)
            {
                case SimpleFormattedPath simpleFormattedPath:
                    simpleFormattedPath.SetFormat(format);
                    break;
                case SiblingFormattedPath.SiblingFormattedPath siblingFormattedPath:
                    siblingFormattedPath.SetPairFormat(format);
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, "{0}: cannot set the format of {1}", this, m_parentPath);
                    break;
            }
        }

        private class StereoFormatFunction : BoolGenericFunction
        {
            private static readonly string[] s_legends = { "Strs", "Stereo" };

            private readonly FormatProcessingBlock m_parentBlock;

            public StereoFormatFunction(string name, AssignerRegularity regularity, int regular, bool initStereo, FormatProcessingBlock parentBlock)
                : base(BoolValueEventArgs.GetBoolValueEventArgs(initStereo))
            {
                m_parentBlock = parentBlock;
                SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, 0, s_legends, this),
                             new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.Formatting),
                             new NoGroupingMasterSlaveGenericGrouping(this));
            }

            protected override void UpdateHardware() => m_parentBlock?.ApplyFormat();
        }
    }
}
