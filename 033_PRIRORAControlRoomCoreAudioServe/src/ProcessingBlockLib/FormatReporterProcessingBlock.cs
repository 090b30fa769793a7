/*
 * Sends a stereo-link boolean DSP coefficient that is true exactly when the path format has two
 * components. The constructor looks up the coefficient list for the recognised regularity family
 * and traces an error when none is found. It then subscribes to a PathFormattingReporter for this
 * path and runs the handler once, so the current format is sent straight away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class FormatReporterProcessingBlock : ProcessingBlock
    {
        #region Vars
        private readonly FormattingReporter m_formattingReporter;

        private readonly IReadOnlyList<BoolDspCoefficient> m_stereoModeDspCoefficients;

        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FormatReporterProcessingBlock), SourceLevels.Information);
        #endregion

        public FormatReporterProcessingBlock(AssignerRegularity regularity, int regular)
            : base(regularity, regular, AutoSection.Format, LedColourType.Default, false, false)
        {
            DspItemNumber stereoModeCoefficientNum = null;
            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(regularity))
            {
                stereoModeCoefficientNum = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.STEREO_LINK_CHANNELS);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
            }

            // With no number the store is not queried, and the list stays null, so FormatChanged
            // sends nothing.
            if (stereoModeCoefficientNum == null
                || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(stereoModeCoefficientNum, Regularity, Regular, out m_stereoModeDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Stereo Mode coefficients for {stereoModeCoefficientNum} on Path {Regularity} {Regular}");
            }

            m_formattingReporter = new PathFormattingReporter(regularity, regular);
            m_formattingReporter.FormattingChanged += FormatChanged;

            FormatChanged(this, EventArgs.Empty);
        }

        private void FormatChanged(object sender, EventArgs e)
        {
            // Two components sends true; one component, or no format at all, sends false.
            var asExpected = (m_formattingReporter.Format?.NumComponents == 2);

            m_stereoModeDspCoefficients?.SendCoefficient(asExpected);
        }
    }
}
