/*
 * Renders a DAW LED ring as a string. It gives one glyph per LED, decoded from code page 437
 * bytes, unless a limit is given and the ring has more LEDs than that limit, in which case it
 * gives the numeric LED value plus an asterisk if the centre LED is lit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DawLedRingValueEventArgsDisplayHelper
    {
        public static string DawLedRingDisplayString(this DawLedRingValueEventArgs dawLedRingValueEventArgs, int? desiredMaxChars = null)
        {
            List<bool> individualLedStates = dawLedRingValueEventArgs.GetIndividualLedStates();
            bool centreLedState = dawLedRingValueEventArgs.CentreLedState;

            string ledRingVisualisation;
            // A null limit always selects glyphs, while 15 LEDs with a limit of 8 select the
            // numeric form.
            if (desiredMaxChars != null && desiredMaxChars < individualLedStates.Count)
            {
                // The ring is too big to visualise as characters so use a numeric representation.
                ledRingVisualisation = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}{1}",
                    dawLedRingValueEventArgs.LedValue,
                    dawLedRingValueEventArgs.CentreLedState ? "*" : string.Empty);
            }
            else
            {
                // Note that Unicode clone character forms can up to 3 bytes in UTF8 (so one "character") in length
                // hence use of StringBuilder.
                StringBuilder dawLedRingBuilder = new StringBuilder();
                // The provider supplies code page 437 without relying on it being registered.
                System.Text.Encoding windows437Encoding = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(437);
                // Integer division picks the middle LED for odd counts and the lower middle for
                // even ones: 11 LEDs give 5, and 10 give 4.
                int centreIndex = (individualLedStates.Count - 1) / 2;
                for (int i = 0; i < individualLedStates.Count; i++)
                {
                    string ledState;
                    // A lit centre LED shows its own glyph instead of its individual state.
                    if (i == centreIndex && centreLedState)
                    {
                        ledState = windows437Encoding.GetString(new byte[] { 0xDF });
                    }
                    else
                    {
                        ledState = individualLedStates[i] ? windows437Encoding.GetString(new byte[] { 0xDB }) : windows437Encoding.GetString(new byte[] { 0xB0 });
                    }
                    dawLedRingBuilder.Append(ledState);
                }
                ledRingVisualisation = dawLedRingBuilder.ToString();
            }
            return ledRingVisualisation;
        }
    }
}
