/*
 * Base for controls that draw onto a QuanoVia. The bar helpers split one rectangle into a lit box
 * in the given colour and a hidden box, and draw each only if its size is non-zero. The Update
 * helpers take an event's sender and args. Each writes a colour, a law or a law-mapped control
 * value into the caller's field through ref, then calls the abstract Update so the subclass
 * redraws from its fields. A control value needs a law, which UpdateLawFromPrepareArgs can build
 * from prepare data.
 */
using System;
using System.Diagnostics;

using PRIRORA.DeviceManagement;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    public abstract class QuanoViaControl
    {
        protected QuanoViaControl(QuanoVia quanoVia)
        {
            this.m_quanoVia = quanoVia;
        }

        protected void DrawVerticalBar(byte x, byte y, byte width, byte height, double fractionLit, LedColourType displayColour, string msgIdString)
        {
            // Lit height is truncated: height 10 and fractionLit 0.37 give 3 lit rows and 7 unlit
            // ones. The hidden box fills the top 7 rows from y and the lit box starts at y + 7, so
            // the bar grows upward from the bottom.
            byte actualLitHeight = (byte)(fractionLit * height);
            byte unlitHeight = (byte)(height - actualLitHeight);
            if (unlitHeight > 0) {
                this.m_quanoVia.DrawBox(x, y, width, unlitHeight, LedColourType.Hidden, msgIdString + "padding");
            }
            if (actualLitHeight > 0) {
                // Convert.ToByte throws OverflowException if the offset position exceeds 255.
                this.m_quanoVia.DrawBox(x, Convert.ToByte(y + unlitHeight), width, actualLitHeight, displayColour, msgIdString);
            }
        }

        protected void DrawHorizontalBar(byte x, byte y, byte width, byte height, double fractionLit, LedColourType displayColour, string msgIdString)
        {
            // Unlike the vertical bar, the lit part sits at the left starting from x, and the
            // hidden padding follows to its right.
            byte actualLitWidth = (byte)(fractionLit * width);
            byte unlitWidth = (byte)(width - actualLitWidth);
            if (actualLitWidth > 0) {
                this.m_quanoVia.DrawBox(x, y, actualLitWidth, height, displayColour, msgIdString);
            }
            if (unlitWidth > 0) {
                this.m_quanoVia.DrawBox(Convert.ToByte(x + actualLitWidth), y, unlitWidth, height, LedColourType.Hidden, msgIdString + "padding");
            }
        }

        protected void UpdateLedColourTypeFromPrepareArgs(object? sender, PrepareEventArgs e, ref LedColourType ledColourValue)
        {
            ledColourValue = e.BaseColour;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs got '{ledColourValue}' from {sender}.");
            this.Update();
        }

        protected void UpdateLawFromPrepareArgs(PrepareEventArgs e, ref ILaw? law)
        {
            law = LawBuilder.MakeMeALaw(e, 1, 0, 0.25, false);
            this.Update();
        }

        protected void UpdateLedColourTypeFromLedArgs(object? sender, ValueEventArgs e, ref LedColourType ledColourValue)
        {
            // Args of the wrong type are logged and ignored, which leaves the target field
            // unchanged and skips Update.
            if (!(e is LedValueEventArgs led))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateLedColourTypeFromLedArgs Received unexpected args {e} from {sender}. Expected led args");
                return;
            }
            ledColourValue = led.MainColour;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs got '{ledColourValue}'.");
            this.Update();
        }

        protected void UpdateControlValueFromRealArgs(object? sender, ValueEventArgs e, ILaw law, ref double realControlValue)
        {
            if (!(e is RealValueEventArgs real))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateControlValueFromRealArgs received unexpected args {e} from {sender}. Expected real args");
                return;
            }
            realControlValue = law.FunctionToControl(real.RealValue);
            this.Update();
        }

        protected abstract void Update();

        protected bool TestModeActiveOutputValid { get; set; }

        protected QuanoVia m_quanoVia { get; }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("QuanoViaControl", SourceLevels.Warning);
    }
}
