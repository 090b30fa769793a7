/*
 * Builds one combined text line from two MIDI CC controls, top and bottom, each contributing a
 * legend and a 0–127 value. Prepare events store each control's input validity and a legend fitted
 * to the maximum legend length. Display events store the value, either from a real value clamped
 * to 0–127 or from an LED state mapped to 127 or 0. Every stored change rebuilds the whole line
 * and sends it through one read-only string function, so both halves are resent together each
 * time.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    public class MidiCcLabelSquisher
    {
        /// <summary>
        /// Legends start empty so the line can be built before any prepare event arrives.
        /// </summary>
        private string m_topString = "";
        private int m_topValue;
        private string m_bottomString = "";
        private int m_bottomValue;

        private readonly int m_maxLegendLength;

        private InputValidity m_topStringInputValidity;
        private InputValidity m_bottomStringInputValidity;

        private readonly ReadonlyStringAssignerFunction m_stringFunction;

        public MidiCcLabelSquisher(string name, AssignerRegularity regularity, int regular, int index,
            int maxLegendLength)
        {
            m_stringFunction = new ReadonlyStringAssignerFunction(name, regularity, regular, index);

            m_maxLegendLength = maxLegendLength;
            var topControl = new EventAssignerControl(name + ".TopMidiCcFunction", regularity, regular, index);
            topControl.DisplayChanged += TopControlDisplayChanged;
            topControl.PrepareChanged += TopControlPrepareChanged;
            var bottomControl = new EventAssignerControl(name + ".BottomMidiCcFunction", regularity, regular, index);
            bottomControl.DisplayChanged += BottomControlDisplayChanged;
            bottomControl.PrepareChanged += BottomControlPrepareChanged;
        }

        private void TopControlDisplayChanged(object sender, ValueEventArgs args)
        {
            (args as RealValueEventArgs)?.Do(realArgs =>
            {
                var value = realArgs.RealValueAsInt;
                // Clamps to the 7-bit MIDI CC range, so -5 becomes 0 and 200 becomes 127, keeping
                // the value within the three digits reserved for it in the line.
                value = value < 0 ? 0 : (value > 127 ? 127 : value);
                m_topValue = value;
                UpdateStringFunction();
            });
            (args as LedValueEventArgs)?.Do(ledArgs =>
            {
                // An LED value maps to the CC extremes, 127 for on and 0 otherwise.
                var value = GetValueFromLedArgs(ledArgs);
                m_topValue = value;
                UpdateStringFunction();
            });
        }

        private void BottomControlDisplayChanged(object sender, ValueEventArgs args)
        {
            (args as RealValueEventArgs)?.Do(realArgs =>
            {
                var value = realArgs.RealValueAsInt;
                value = value < 0 ? 0 : (value > 127 ? 127 : value);
                m_bottomValue = value;
                UpdateStringFunction();
            });
            (args as LedValueEventArgs)?.Do(ledArgs =>
            {
                var value = GetValueFromLedArgs(ledArgs);
                m_bottomValue = value;
                UpdateStringFunction();
            });
        }

        private void BottomControlPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_bottomStringInputValidity = args.InputValid;
            m_bottomString = GetBestLegend(args, m_maxLegendLength);
            UpdateStringFunction();
        }

        private void TopControlPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_topStringInputValidity = args.InputValid;
            m_topString = GetBestLegend(args, m_maxLegendLength);
            UpdateStringFunction();
        }

        /// <summary>
        /// Prefers a legend within the length limit; if that result is blank, the longest legend
        /// cut to the limit is used instead. It is public and static so other adaptors can share
        /// the same legend choice.
        /// </summary>
        public static string GetBestLegend(PrepareEventArgs args, int maxLegendLength)
        {
            var legend = args.LegendNotLongerThan(maxLegendLength, false);
            if (string.IsNullOrWhiteSpace(legend))
                legend = args.LongestLegend().Truncate(maxLegendLength);
            return legend;
        }
        
        private int GetValueFromLedArgs(LedValueEventArgs args)
        {
            // Compared with the LedValueEventArgs.On instance through Equals, so any value not
            // equal to On reads as 0.
            return args.Equals(LedValueEventArgs.On) ? 127 : 0;
        }

        /// <summary>
        /// Each half takes m_maxLegendLength legend characters plus three right-aligned value
        /// digits. With a limit of 4, a valid top "Vol" at 100 and an invalid bottom give "Vol 100"
        /// followed by seven spaces, 14 characters in all.
        /// </summary>
        private void UpdateStringFunction()
        {
            var str = string.Empty;
            if (m_topStringInputValidity == InputValidity.Valid)
            {
                str += m_topString.PadRight(m_maxLegendLength, ' ');
                str += m_topValue.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(3, ' ');
            }
            else
            {
                // An invalid top half is replaced by blanks of the same width, so the bottom half
                // still starts at the same column.
                str = str.PadRight(m_maxLegendLength + 3, ' ');
            }

            if (m_bottomStringInputValidity == InputValidity.Valid)
            {
                str += m_bottomString.PadRight(m_maxLegendLength, ' ');
                str += m_bottomValue.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(3, ' ');
            }
            else
            {
                // Pads to the full two-half width, which blanks the bottom half whatever the top
                // produced.
                str = str.PadRight(2 * m_maxLegendLength + 6, ' ');
            }
            
            m_stringFunction.SendValue(str);
        }
    }
}
