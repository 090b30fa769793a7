/*
 * Dims LEDs according to another LED-valued assigner control. While that control shows a lit LED,
 * BrightnessFraction drops to the configured fraction; otherwise it is 1. Listeners are told only
 * when the value changes.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class LedDrivenLedDimmer : ILedDimmer
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LedDrivenDimmer", System.Diagnostics.SourceLevels.Warning);

        private readonly double m_brightnessFractionWhenDimming;

        public double BrightnessFraction { get; private set; } = 1;
        public event EventHandler BrightnessFractionChanged;

        /// <summary>
        /// Without a fraction the dimmer takes 0.2, the dim factor the tiles give their dimmers.
        /// </summary>
        public LedDrivenLedDimmer(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex = 0,
                                  double brightnessFraction = 0.2)
        {
            m_brightnessFractionWhenDimming = brightnessFraction;
            // No field keeps this control; the dimmer only hears from it through the event
            // subscription below.
            var ledDrivenDimmer = new DisplayIfValidEventAssignerControl(controlName, controlRegularity, controlRegular, controlIndex);
            ledDrivenDimmer.DisplayIfValidChanged += LedControlDisplayIfValidChanged;
        }

        private void LedControlDisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            bool active;
            switch (e)
            {
                case null:
                    active = false;
                    break;
                case LedValueEventArgs ledValue:
                    // Off and Colour0 count as dark, and every other status dims. With the default
                    // fraction, a lit LED gives 0.2.
                    active = ledValue.LedStatus != LedStatus.Off && ledValue.LedStatus != LedStatus.Colour0;
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, "LED control received unsupported value {0}", e);
                    active = false;
                    break;
            }

            double newBrightnessFraction = active ? m_brightnessFractionWhenDimming : 1;
            // An exact comparison works because only the configured fraction or 1 is ever
            // assigned. With a fraction of 1, the event never fires.
            if (newBrightnessFraction != BrightnessFraction)
            {
                BrightnessFraction = newBrightnessFraction;
                BrightnessFractionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
