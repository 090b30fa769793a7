/*
 * Drives a plugin tile's LCD from two source controls, DisplaySwitch and DisplayPosition. A bar
 * function mirrors the position control, and a low string function shows a legend and value from
 * whichever source is currently chosen. The switch source is chosen only when its output is valid
 * and the position control has no prepare data or has invalid output; otherwise the position
 * source is used. Prepare events store the new prepare args and drop the last value, so the value
 * part stays empty until a fresh display event arrives. Derived classes can replace how the value
 * text is made and how legend and value are laid out, and can call UpdateValueDisplayString to
 * refresh.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    internal class PluginLcdControlAdaptor
    {
        /// <summary>
        /// Legends offered by the low string function, one short and one long.
        /// </summary>
        private static readonly string[] s_lowStringLegends =
        {
            "Str",
            "Low String"
        };

        private PrepareEventArgs m_lastSwitchPrepareArgs;
        private ValueEventArgs m_lastSwitchValueArgs;
        private PrepareEventArgs m_lastPositionPrepareArgs;
        private ValueEventArgs m_lastPositionValueArgs;

        /// <summary>
        /// True while the low string follows the switch control; each handler refreshes the string
        /// only when its own control is the one being shown.
        /// </summary>
        private bool m_lowStringDisplayingSwitchValue;

        private readonly ValueDisplayFunction m_valueDisplayFunction;
        private readonly ValueDisplayStringGenerator m_switchValueDisplayStringGenerator;
        private readonly ValueDisplayStringGenerator m_positionValueDisplayStringGenerator;

        private readonly int m_maxLegendLength;

        protected ReadonlyStringAssignerFunction LowStringFunction { get; }
        protected int LegendSectionLcdLength { get; }
        protected int ValueSectionLcdLength { get; }

        /// <summary>
        /// Output-only function behind the LcdBar, fed from the position control's prepare and
        /// display events rather than from user input.
        /// </summary>
        private class ValueDisplayFunction : AssignerFunction
        {
            /// <summary>
            /// Used when no prepare data has been applied; it marks both input and output invalid.
            /// </summary>
            private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs
            {
                InputValid = InputValidity.Invalid,
                OutputValid = OutputValidity.Invalid,
            };

            public ValueDisplayFunction(string name,
                AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index,
                DisplayAs.RealValue, null, InputValidity.Valid, OutputValidity.Valid,
                DisplayUnits.Normalised, LedColourType.None, true)
            {
            }

            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                    PrepareData = s_defaultPrepareData;
            }

            public void ApplyPrepareData(PrepareEventArgs prepareArgs)
            {
                // Only a different prepare args instance triggers a re-prepare, and passing the
                // same instance again does nothing. The last displayed value is cleared without
                // sending before the new data is applied and all controls are prepared.
                if (!ReferenceEquals(prepareArgs, PrepareData))
                {
                    ClearLastDisplayedValueWithoutSending();
                    PrepareData = prepareArgs;
                    PrepareAllControls();
                }
            }

            public void ApplyDisplayData(ValueEventArgs valueArgs)
            {
                // A null value, such as the one stored after a prepare, sends nothing.
                valueArgs?.Do(SendToDisplays);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                // Never happens, because it is an output-only function.
            }
        }

        public PluginLcdControlAdaptor(AssignerRegularity regularity, int regular, string prefix,
            int legendSectionLcdLength, int valueSectionLcdLength, int maxLegendLength = 0)
        {
            LegendSectionLcdLength = legendSectionLcdLength;
            ValueSectionLcdLength = valueSectionLcdLength;

            // A maximum legend length of 0 means the legend section width is used, so legends are
            // chosen to fit their LCD section.
            m_maxLegendLength = maxLegendLength == 0 ? LegendSectionLcdLength : maxLegendLength;

            var displaySwitchControl = new EventAssignerControl(prefix + "DisplaySwitch", regularity, regular);

            displaySwitchControl.PrepareChanged += HandleSwitchPrepare;
            displaySwitchControl.DisplayChanged += HandleSwitchDisplay;
            // Each source control gets its own string generator, which UpdateValueDisplayString
            // picks to match the chosen source.
            m_switchValueDisplayStringGenerator = new ValueDisplayStringGenerator(displaySwitchControl);

            var displayPositionControl = new EventAssignerControl(prefix + "DisplayPosition", regularity, regular);
            displayPositionControl.PrepareChanged += HandlePositionPrepare;
            displayPositionControl.DisplayChanged += HandlePositionDisplay;
            m_positionValueDisplayStringGenerator = new ValueDisplayStringGenerator(displayPositionControl);

            m_valueDisplayFunction = new ValueDisplayFunction(prefix + "LcdBar", regularity, regular, 0);

            LowStringFunction = new ReadonlyStringAssignerFunction(prefix + "LcdLowString",
                regularity, regular, 0, string.Empty, s_lowStringLegends);
        }

        protected PrepareEventArgs LastSwitchCtrlPrepareArgs => m_lastSwitchPrepareArgs;
        protected PrepareEventArgs LastPositionCtrlPrepareArgs => m_lastPositionPrepareArgs;


        private void HandleSwitchPrepare(object sender, PrepareEventArgs e)
        {
            m_lastSwitchPrepareArgs = e;
            // Dropping the last value leaves the value text empty until this control sends a
            // display event for the new preparation.
            m_lastSwitchValueArgs = null;
            ChooseSwitchOrEncoderDisplay();
            if (m_lowStringDisplayingSwitchValue)
                UpdateValueDisplayString();
        }

        private void HandleSwitchDisplay(object sender, ValueEventArgs e)
        {
            m_lastSwitchValueArgs = e;
            if (m_lowStringDisplayingSwitchValue)
                UpdateValueDisplayString();
        }

        private void HandlePositionPrepare(object sender, PrepareEventArgs e)
        {
            m_lastPositionPrepareArgs = e;
            m_lastPositionValueArgs = null;
            // The bar follows the position control's prepare data whatever the low string is
            // showing.
            m_valueDisplayFunction.ApplyPrepareData(e);
            ChooseSwitchOrEncoderDisplay();
            if (!m_lowStringDisplayingSwitchValue)
                UpdateValueDisplayString();
        }

        private void HandlePositionDisplay(object sender, ValueEventArgs e)
        {
            m_lastPositionValueArgs = e;
            m_valueDisplayFunction.ApplyDisplayData(e);
            if (!m_lowStringDisplayingSwitchValue)
                UpdateValueDisplayString();
        }

        private void ChooseSwitchOrEncoderDisplay()
        {
            // For example, a valid switch with a never-prepared position control selects the
            // switch. Once the position control is prepared with valid output, the position source
            // takes over again, even while the switch stays valid.
            var lowStringDisplayingSwitchValue =
                m_lastSwitchPrepareArgs?.OutputValid == OutputValidity.Valid &&
                (m_lastPositionPrepareArgs == null || m_lastPositionPrepareArgs.OutputValid == OutputValidity.Invalid);
            // Only a change of source forces a refresh here; the calling handler refreshes
            // separately when its own source is shown.
            if (lowStringDisplayingSwitchValue != m_lowStringDisplayingSwitchValue)
            {
                m_lowStringDisplayingSwitchValue = lowStringDisplayingSwitchValue;
                UpdateValueDisplayString();
            }
        }

        protected void UpdateValueDisplayString()
        {
            PrepareEventArgs prepareArgs;
            ValueEventArgs valueArgs;
            ValueDisplayStringGenerator valueDisplayStringGenerator;
            if (m_lowStringDisplayingSwitchValue)
            {
                prepareArgs = m_lastSwitchPrepareArgs;
                valueArgs = m_lastSwitchValueArgs;
                valueDisplayStringGenerator = m_switchValueDisplayStringGenerator;
            }
            else
            {
                prepareArgs = m_lastPositionPrepareArgs;
                valueArgs = m_lastPositionValueArgs;
                valueDisplayStringGenerator = m_positionValueDisplayStringGenerator;
            }

            // The legend comes from the current source's prepare args, limited to
            // m_maxLegendLength, or is empty when that source has not been prepared.
            var legendString = prepareArgs?.LegendNotLongerThan(m_maxLegendLength, true) ?? "";
            var valueString = MakeValueString(valueArgs, prepareArgs, valueDisplayStringGenerator);

            UpdateLowString(legendString, valueString);
        }

        protected virtual string MakeValueString(ValueEventArgs valueArgs, PrepareEventArgs prepareArgs,
            ValueDisplayStringGenerator valueDisplayStringGenerator)
        {
            // Without both a value and prepare data there is nothing to format, so the value part
            // is empty.
            if (valueArgs == null || prepareArgs == null)
                return "";
            return valueDisplayStringGenerator.FullDisplayString(valueArgs, prepareArgs, ValueSectionLcdLength, false);
        }

        protected virtual void UpdateLowString(string legendString, string valueString)
        {
            if (legendString.Length > LegendSectionLcdLength)
                legendString = legendString.Substring(0, LegendSectionLcdLength);
            if (valueString.Length > ValueSectionLcdLength)
                valueString = valueString.Substring(0, ValueSectionLcdLength);
            
            // The legend is space-padded to its section so the value always starts at column
            // LegendSectionLcdLength. For sections of 6 and 4, legend "Gain" and value "12.5dB"
            // give "Gain  12.5". The value is not padded, so the string can be shorter than both
            // sections together.
            var lowString = legendString.PadRight(LegendSectionLcdLength) + valueString;

            LowStringFunction.SendValue(lowString);
        }
    }
}
