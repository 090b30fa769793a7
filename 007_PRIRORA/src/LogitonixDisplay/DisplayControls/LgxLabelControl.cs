/*
 * Turns a control's prepared value into label text and an optional dB indicator, both delivered as
 * events. Prepare must come before Display: it stores the prepare args that Display checks for
 * validity and passes to the string generator together with desiredMaxChars. An invalid prepare
 * blanks the text and, when dB splitting is on, switches the dB flag off. When splitting is on, a
 * valid Display moves a "dB" unit out of the text and into the flag.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    public class LgxLabelControl : EventAssignerControl
    {
        public LgxLabelControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index = 0,
            bool splitOutDbUnits = false,
            int? desiredMaxChars = null
        ) : base(name, regularity, regular, index)
        {
            this.m_splitOutDbUnits = splitOutDbUnits;
            this.m_desiredMaxChars = desiredMaxChars;
            this.m_valueDisplayStringGenerator = new ValueDisplayStringGenerator(this, false);
        }

        public event EventHandler<TextValueEventArgs>? TextValueUpdated;

        public event EventHandler<LedValueEventArgs>? DbFlagUpdated;

        public override void Prepare(PrepareEventArgs prepareArgs)
        {
            this.m_prepareArgs = prepareArgs;
            base.Prepare(prepareArgs);
            if (prepareArgs.OutputValid != OutputValidity.Valid)
            {
                this.TextValueUpdated?.Invoke(this, s_emptyTextArgs);
                if (this.m_splitOutDbUnits)
                {
                    this.SetDbUnitsFlag(false);
                }
            }
        }

        public override void Display(ValueEventArgs args)
        {
            base.Display(args);
            if (this.m_prepareArgs.OutputValid == OutputValidity.Valid)
            {
                DisplayUtils.DisplayStrings.ValueDisplayText valueDisplayText = this.m_valueDisplayStringGenerator.BuildValueDisplayString(args, this.m_prepareArgs, this.m_desiredMaxChars, null, false);
                bool useValueTextOnly = false;
                if (this.m_splitOutDbUnits)
                {
                    // For example, units "dB" and value "-6.0" send "-6.0" as the text and turn
                    // the flag on; any other unit sends the full ToString text and turns the flag
                    // off.
                    bool dBAppropriateForRange = (valueDisplayText.Units == "dB");
                    this.SetDbUnitsFlag(dBAppropriateForRange);
                    if (dBAppropriateForRange)
                    {
                        useValueTextOnly = true;
                    }
                }
                string textToDisplay = useValueTextOnly
                    ? valueDisplayText.Value
                    : valueDisplayText.ToString();
                this.TextValueUpdated?.Invoke(this, new TextValueEventArgs(textToDisplay));
            }
        }

        private void SetDbUnitsFlag(bool dbUnitsFlagState)
        {
            // Raises DbFlagUpdated only when the state changes; because the state starts false, an
            // early call with false raises nothing.
            if (dbUnitsFlagState != this.m_dbUnitsFlagState)
            {
                this.DbFlagUpdated?.Invoke(this, dbUnitsFlagState ? LedValueEventArgs.On : LedValueEventArgs.Off);
                this.m_dbUnitsFlagState = dbUnitsFlagState;
            }
        }

        /// <summary>
        /// A single shared instance serves every label for the blank text sent on an invalid
        /// prepare.
        /// </summary>
        private static readonly TextValueEventArgs s_emptyTextArgs = new TextValueEventArgs(string.Empty);

        private PrepareEventArgs m_prepareArgs;

        private readonly ValueDisplayStringGenerator m_valueDisplayStringGenerator;

        private readonly bool m_splitOutDbUnits;

        private readonly int? m_desiredMaxChars;

        private bool m_dbUnitsFlagState;
    }
}
