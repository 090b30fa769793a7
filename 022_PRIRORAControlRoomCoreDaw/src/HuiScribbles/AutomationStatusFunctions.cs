using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    /// <summary>
    /// Combines HUI automation status (write etc) indicator selection and resulting automation status (write etc) scribble strip labels.
    /// </summary>
    public class AutomationStatusFunctions : IHandlesScribbbleLabels
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AutomationStatusFunctions), SourceLevels.Information);

        public AutomationStatusFunctions(
            int portRegular)
        {
            m_portRegular = portRegular;
            CreateFunctions();
        }

        /// <summary>
        /// Returns the regulars of the labels that have an automation status function.
        /// </summary>
        public IReadOnlyList<int> LabelRegulars => m_autoStatusFunctions.Keys.ToArray();

        /// <summary>
        /// Update the function selected by this label regular with (a standard encoding of) its new value as communicated to us on a scribble label.
        /// </summary>
        /// <param name="regular">The index of the label.</param>
        /// <param name="text">The newly received value of the label.</param>
        public void HandleScribbleLabel(int regular, string text)
        {
            // Text that cannot be parsed as an automation status is ignored silently, so the last
            // status sent stays in place; only an unknown regular is logged as an error.
            if (m_autoStatusFunctions.TryGetValue(regular, out var autoStatusFunction))
            {
                if (DawAutoStatusEx.TryGetAutoStatusFromScribLabel(text, out DawAutoStatus autoStatus))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleScribbleLabel sending status {autoStatus} for regular {regular}");
                    autoStatusFunction.SendEnumValueToDisplays(autoStatus);
                }
            }
            else
            {   // Not a regular we know about.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleScribbleLabel was passed an invalid regular {regular}");
            }
        }

        private void CreateFunctions()
        {
            // One function per DAW channel regular on this port is made at construction time, each
            // starting at NoAutomation; LabelRegulars lists exactly these regulars.
            var PerDawChanRegulars = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular);
            foreach (var perDawChanRegular in PerDawChanRegulars)
            {
                m_autoStatusFunctions[perDawChanRegular] = new ReadonlyEnumAssignerFunction<DawAutoStatus>(
                    name: "DawAutoStatus",
                    regularity: AssignerRegularity.PerDawChanRegular,
                    regular: perDawChanRegular,
                    index: 0,
                    initialValue: DawAutoStatus.NoAutomation);
            }

        }
        /// <summary>
        /// The port regular down which indicator feedbacks and label strings are expected to arrive.
        /// </summary>
        private readonly int m_portRegular;

        /// <summary>
        /// The set (indexed by regular) of automation indicator feedback functions.
        /// </summary>
        private readonly Dictionary<int, ReadonlyEnumAssignerFunction<DawAutoStatus>> m_autoStatusFunctions = new Dictionary<int, ReadonlyEnumAssignerFunction<DawAutoStatus>>();
    }
}
