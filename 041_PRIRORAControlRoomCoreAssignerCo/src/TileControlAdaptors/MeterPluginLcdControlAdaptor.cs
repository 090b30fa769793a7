/*
 * Extends the plugin LCD adaptor with a value-only mode for meter tiles. A flashing LED on the
 * DisplayValueOnly control switches the low string from a legend-plus-value layout to the value
 * alone. A low zone mode enum is sent alongside so the display picks a matching layout. Prepare
 * events on that control turn the mode off, and display events act only when the flashing state
 * actually changes. Each change rebuilds the string through the base class's
 * UpdateValueDisplayString, which calls back into the UpdateLowString override here, and then
 * resends the zone mode.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    internal class MeterPluginLcdControlAdaptor : PluginLcdControlAdaptor
    {
        /// <summary>
        /// Gap subtracted from each section width when legend and value lengths are checked in the
        /// two-section layout.
        /// </summary>
        private const int SpaceBetweenLegendAndValue = 1;

        private bool m_showValueStringOnly;
        private readonly int m_valueOnlyLcdStringLength;

        /// <summary>
        /// Kept so that UpdateLowZoneMode can choose its mode from the value-only control's last
        /// output validity when later display events arrive.
        /// </summary>
        private PrepareEventArgs m_lastValueOnlyCtrlPrepareArgs;
        private readonly ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>
            m_lowZoneModeFunction;

        public MeterPluginLcdControlAdaptor(AssignerRegularity regularity, int regular, string prefix,
            int legendSectionLcdLength, int valueSectionLcdLength, int maxLegendLength = 0,
            int valueOnlyLcdStringLength = 0)
            : base(regularity, regular, prefix, legendSectionLcdLength, valueSectionLcdLength, maxLegendLength)
        {
            m_valueOnlyLcdStringLength = valueOnlyLcdStringLength;

            // The zone mode function starts at User1Bar, which is the same mode sent while the
            // value-only control is valid but not flashing.
            m_lowZoneModeFunction =
                new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(prefix + "LcdLowZoneMode",
                    regularity, regular, 0, NucleusXGraphicsLowZoneMode.User1Bar);
            var displayValueOnlyControl =
                new EventAssignerControl(prefix + "DisplayValueOnly", regularity, regular);
            displayValueOnlyControl.PrepareChanged += HandleValueOnlyCtrlPrepare;
            displayValueOnlyControl.DisplayChanged += HandleValueOnlyCtrlDisplay;
        }

        private void HandleValueOnlyCtrlPrepare(object sender, PrepareEventArgs e)
        {
            // A new prepare clears value-only mode, so the tile returns to the legend-plus-value
            // layout until the next flashing LED value arrives.
            m_lastValueOnlyCtrlPrepareArgs = e;
            m_showValueStringOnly = false;
            UpdateValueDisplayString();
            UpdateLowZoneMode();
        }

        private void HandleValueOnlyCtrlDisplay(object sender, ValueEventArgs e)
        {
            (e as LedValueEventArgs)?.Do(ledArgs =>
            {
                // Only a flashing LED selects value-only mode; steady on, off or non-LED values
                // leave the normal layout in place or return to it.
                var newShowValueStringOnly = ledArgs.LedStatus == LedStatus.Flashing;
                if (newShowValueStringOnly != m_showValueStringOnly)
                {
                    m_showValueStringOnly = newShowValueStringOnly;
                    UpdateValueDisplayString();
                    UpdateLowZoneMode();
                }
            });
        }

        protected override void UpdateLowString(string legendString, string valueString)
        {
            // When both the position and switch controls report invalid output, the low string is
            // blanked. A null prepare args on either side fails this test, so nothing is blanked
            // until both have been prepared.
            if (LastPositionCtrlPrepareArgs?.OutputValid == OutputValidity.Invalid &&
                LastSwitchCtrlPrepareArgs?.OutputValid == OutputValidity.Invalid)
            {
                LowStringFunction.SendValue(string.Empty);
                return;
            }
            if (m_showValueStringOnly)
            {
                // In value-only mode the value is cut to the value-only length given to the
                // constructor, which defaults to zero.
                if (valueString.Length > m_valueOnlyLcdStringLength)
                    valueString = valueString.Substring(0, m_valueOnlyLcdStringLength);
                LowStringFunction.SendValue(valueString);
            }
            else
            {
                if (legendString.Length > LegendSectionLcdLength - SpaceBetweenLegendAndValue)
                    legendString = legendString.Substring(0, LegendSectionLcdLength);
                if (valueString.Length > ValueSectionLcdLength - SpaceBetweenLegendAndValue)
                    valueString = valueString.Substring(0, ValueSectionLcdLength);

                // Padding with NUL characters fills each section to its fixed width, so the value
                // section begins at LegendSectionLcdLength. For example, sections of 8 and 6 with
                // legend "Gain" and value "3.0" get 4 and 3 NULs appended, 14 characters in all.
                legendString = legendString.PadRight(LegendSectionLcdLength, '\0');
                valueString = valueString.PadRight(ValueSectionLcdLength, '\0');

                LowStringFunction.SendValue(legendString + valueString);
            }
        }

        private void UpdateLowZoneMode()
        {
            NucleusXGraphicsLowZoneMode user1ModeToSend;
            // Valid output chooses between the big channel string in value-only mode and the bar
            // otherwise; invalid output falls back to bar with title and value, whatever the
            // value-only flag says.
            if (m_lastValueOnlyCtrlPrepareArgs.OutputValid == OutputValidity.Valid)
            {
                user1ModeToSend = m_showValueStringOnly ? NucleusXGraphicsLowZoneMode.User1BigChannelString : NucleusXGraphicsLowZoneMode.User1Bar;
            }
            else
            {
                user1ModeToSend = NucleusXGraphicsLowZoneMode.User1BarTitleAndValue;
            }
            m_lowZoneModeFunction.SendEnumValueToDisplays(user1ModeToSend);
        }
    }
}
