/*
 * Adapts two incoming plugin controls, a switch and a position, onto two display functions. One is
 * a bipolar bar that follows the position control; the other is a low string made of a legend plus
 * a value. Each event handler caches the latest prepare or value for its control, and a new
 * prepare clears the cached value. ChooseSwitchOrEncoderDisplay picks which control the low string
 * shows. UpdateValueDisplayString then formats an 11-character padded legend followed by a value
 * of at most 8 characters.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;
using Options;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    class PluginNucleusXLcdControlAdaptor
    {
        class ValueDisplayFunction : AssignerFunction
        {
            public ValueDisplayFunction(string name, AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index, DisplayAs.Bipolar, null, InputValidity.Both ^ InputValidity.Absolute, OutputValidity.ReadOnly, DisplayUnits.EmphasisBars, LedColourType.None, true)
            {
            }

            /// <summary>
            /// If no prepare was ever applied, PrepareData falls back to a shared default with
            /// Absolute input and output validity.
            /// </summary>
            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                {
                    PrepareData = s_defaultPrepareData;
                }
            }

            public void ApplyPrepareData(PrepareEventArgs prepareArgs)
            {
                // Only args that differ by != from the current PrepareData cause the clear, store
                // and re-prepare. Applying the same args twice does nothing.
                if (prepareArgs != PrepareData)
                {
                    ClearLastDisplayedValueWithoutSending();
                    PrepareData = prepareArgs;
                    PrepareAllControls();
                }
            }

            public void ApplyDisplayData(ValueEventArgs valueArgs)
            {
                // Null value args are ignored, so the bar keeps its last value.
                if (valueArgs != null)
                {
                    SendToDisplays(valueArgs);
                }
            }

            protected internal override void Input(ValueEventArgs e)
            {
            }

            // Note: there is no concept of 'unsolicited prepare data' and so we cannot guarantee that we will get a prepare
            // for this function!!!
            static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs() { InputValid = InputValidity.Absolute, OutputValid = OutputValidity.Absolute };
        }

        readonly ReadonlyStringAssignerFunction m_lowStringFunction;
        readonly ValueDisplayFunction m_valueDisplayFunction;
        /// <summary>
        /// These cached args stay null until the first event of each kind arrives.
        /// </summary>
        PrepareEventArgs m_lastSwitchPrepareArgs;
        ValueEventArgs m_lastSwitchValueArgs;
        PrepareEventArgs m_lastPositionPrepareArgs;
        ValueEventArgs m_lastPositionValueArgs;
        /// <summary>
        /// When this is true, the low string shows the switch; when false, it shows the position.
        /// It starts false, so the position is shown first.
        /// </summary>
        bool m_lowStringDisplayingSwitchValue;
        readonly ValueDisplayStringGenerator m_switchValueDisplayStringGenerator;
        readonly ValueDisplayStringGenerator m_positionValueDisplayStringGenerator;

        public PluginNucleusXLcdControlAdaptor(AssignerRegularity regularity, int regular)
        {
            EventAssignerControl switchAssignerControl = new EventAssignerControl("PluginNucleusXDisplaySwitch", regularity, regular, 0);
            switchAssignerControl.PrepareChanged += HandleSwitchPrepare;
            switchAssignerControl.DisplayChanged += HandleSwitchDisplay;
            m_switchValueDisplayStringGenerator = new ValueDisplayStringGenerator(switchAssignerControl, false);

            EventAssignerControl positionAssignerControl = new EventAssignerControl("PluginNucleusXDisplayPosition", regularity, regular, 0);
            positionAssignerControl.PrepareChanged += HandlePositionPrepare;
            positionAssignerControl.DisplayChanged += HandlePositionDisplay;
            m_positionValueDisplayStringGenerator = new ValueDisplayStringGenerator(positionAssignerControl, false);

            m_valueDisplayFunction = new ValueDisplayFunction("PluginNucleusXLcdBar", regularity, regular, 0);
            m_lowStringFunction = new ReadonlyStringAssignerFunction("PluginNucleusXLcdLowString", regularity, regular, 0, string.Empty, s_lowStringLegends);
            // The label object is constructed and not stored.
            new PluginSlotLabelDisplayText(regularity, regular);
        }

        void HandleSwitchPrepare(object sender, PrepareEventArgs e)
        {
            m_lastSwitchPrepareArgs = e;
            // Dropping the old value means the string shows only the legend, with an empty value,
            // until the next display event. An old value is never formatted with a new prepare.
            m_lastSwitchValueArgs = null;
            // ChooseSwitchOrEncoderDisplay already refreshes the string when the mode flips, so
            // the string may be sent twice in one call.
            ChooseSwitchOrEncoderDisplay();
            if (m_lowStringDisplayingSwitchValue)
            {
                UpdateValueDisplayString();
            }
        }

        void HandleSwitchDisplay(object sender, ValueEventArgs e)
        {
            m_lastSwitchValueArgs = e;
            if (m_lowStringDisplayingSwitchValue)
            {
                UpdateValueDisplayString();
            }
        }

        void HandlePositionPrepare(object sender, PrepareEventArgs e)
        {
            m_lastPositionPrepareArgs = e;
            m_lastPositionValueArgs = null;
            // The bar takes the position prepare whichever control the low string is showing.
            m_valueDisplayFunction.ApplyPrepareData(e);
            ChooseSwitchOrEncoderDisplay();
            if (!m_lowStringDisplayingSwitchValue)
            {
                UpdateValueDisplayString();
            }
        }

        void HandlePositionDisplay(object sender, ValueEventArgs e)
        {
            m_lastPositionValueArgs = e;
            m_valueDisplayFunction.ApplyDisplayData(e);
            if (!m_lowStringDisplayingSwitchValue)
            {
                UpdateValueDisplayString();
            }
        }

        void ChooseSwitchOrEncoderDisplay()
        {
            // The switch is shown only when its prepare is ReadOnly and the position either has no
            // prepare yet or has Absolute output. For example, a ReadOnly switch with a ReadOnly
            // position still shows the position.
            bool switchIsReadOnly = m_lastSwitchPrepareArgs != null && m_lastSwitchPrepareArgs.OutputValid == OutputValidity.ReadOnly;
            bool displaySwitchValue = switchIsReadOnly && (m_lastPositionPrepareArgs == null || m_lastPositionPrepareArgs.OutputValid == OutputValidity.Absolute);
            // The string is refreshed here only when the mode actually changes.
            if (displaySwitchValue != m_lowStringDisplayingSwitchValue)
            {
                m_lowStringDisplayingSwitchValue = displaySwitchValue;
                UpdateValueDisplayString();
            }
        }

        void UpdateValueDisplayString()
        {
            PrepareEventArgs prepareArgs;
            ValueEventArgs valueArgs;
            ValueDisplayStringGenerator displayStringGenerator;
            if (m_lowStringDisplayingSwitchValue)
            {
                prepareArgs = m_lastSwitchPrepareArgs;
                valueArgs = m_lastSwitchValueArgs;
                displayStringGenerator = m_switchValueDisplayStringGenerator;
            }
            else
            {
                prepareArgs = m_lastPositionPrepareArgs;
                valueArgs = m_lastPositionValueArgs;
                displayStringGenerator = m_positionValueDisplayStringGenerator;
            }

            // LegendNotLongerThan is asked for at most 9 characters. The clip to 11 below also
            // matters because PadRight never shortens a string, and the value must start at
            // position 11. For example, legend "Gain" and value "-3.0 dB" send "Gain" plus 7
            // spaces plus "-3.0 dB", 18 characters in all.
            string legend = prepareArgs?.LegendNotLongerThan(9, true) ?? string.Empty;
            // The value stays empty unless both a prepare and a value are cached for the chosen
            // control.
            string value = valueArgs != null && prepareArgs != null ? displayStringGenerator.FullDisplayString(valueArgs, prepareArgs, 8, false) : string.Empty;
            if (legend.Length > 11)
            {
                legend = legend.Substring(0, 11);
            }
            if (value.Length > 8)
            {
                value = value.Substring(0, 8);
            }
            m_lowStringFunction.SendValue(legend.PadRight(11) + value);
        }

        /// <summary>
        /// These are the legends given to the low string function.
        /// </summary>
        static readonly string[] s_lowStringLegends = new[] { "Str", "Low String" };
    }
}
