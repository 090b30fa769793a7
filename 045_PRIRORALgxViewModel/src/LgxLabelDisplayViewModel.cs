/*
 * Turns the prepare and value events of an assigner control into string properties for a label:
 * display text, value, units, long and short names and a format component. HandlePrepare stores
 * the latest prepare arguments, and when output is not valid it blanks every string property and
 * copies the base colour into MainColour. HandleDisplay gets a ValueDisplayText from
 * BuildDisplayText, which depends on those stored prepare arguments, so a display before any valid
 * prepare yields empty text. The display string generator is created on first use and is disposed
 * only if it was created.
 */
namespace PRIRORA.LgxViewModel
{
    using System;
    using System.Globalization;
    using DisplayUtils;
    using DisplayUtils.DisplayStrings;
    using LgxProperties;
    using NetworkTypes;
    using UtilsLib;

    public class LgxLabelDisplayViewModel : LgxAssignerControlViewModel
    {
        /// <summary>
        /// Replaced on every prepare. BuildDisplayText reads it both to test output validity and to
        /// format values.
        /// </summary>
        private PrepareEventArgs m_prepareArgs;
        /// <summary>
        /// Makes the body of Dispose run once, so the generator is not disposed twice when Dispose
        /// is called again.
        /// </summary>
        private bool m_disposed;
        private readonly Lazy<ValueDisplayStringGenerator> m_valueDisplayStringGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="LgxLabelDisplayViewModel"/> class.
        /// </summary>
        /// <param name="maxLength">The maximum length.</param>
        public LgxLabelDisplayViewModel(int maxLength)
        {
            // The factory reads EventAssignerControl when the Lazy value is first accessed, not
            // when this constructor runs.
            m_valueDisplayStringGenerator = new Lazy<ValueDisplayStringGenerator>(() => new ValueDisplayStringGenerator(EventAssignerControl, false));

            // LabelDisplayText starts as an empty string while the other strings start at the
            // property default. MaxLabelLength both limits the generated value string and
            // abbreviates the final label.
            AddProperty(LabelDisplayText = new LgxProperty<string>(string.Empty), nameof(LabelDisplayText));
            AddProperty(Value = new LgxProperty<string>(), nameof(Value));
            AddProperty(DisplayUnit = new LgxProperty<string>(), nameof(DisplayUnit));
            AddProperty(MaxLabelLength = new LgxProperty<int>(maxLength), nameof(MaxLabelLength));
            AddProperty(LongName = new LgxProperty<string>(), nameof(LongName));
            AddProperty(ShortName = new LgxProperty<string>(), nameof(ShortName));
            AddProperty(FormatComponent = new LgxProperty<string>(), nameof(FormatComponent));
        }

        #region Properties

        /// <summary>
        /// Gets the LabelDisplayText.
        /// </summary>
        public LgxProperty<string> LabelDisplayText { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public LgxProperty<string> Value { get; }

        /// <summary>
        /// Gets the DisplayUnit.
        /// </summary>
        public LgxProperty<string> DisplayUnit { get; }

        /// <summary>
        /// Gets the maximum length of the label.
        /// </summary>
        public LgxProperty<int> MaxLabelLength { get; }

        /// <summary>
        /// Gets the LongName.
        /// </summary>
        public LgxProperty<string> LongName { get; }

        /// <summary>
        /// Gets the ShortName.
        /// </summary>
        public LgxProperty<string> ShortName { get; }

        /// <summary>
        /// Gets the FormatComponent.
        /// </summary>
        public LgxProperty<string> FormatComponent { get; }

        #endregion

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            m_prepareArgs = prepareEventArgs;

            var mainColour = m_prepareArgs.BaseColour;
            // Only an invalid output clears the properties. A valid prepare leaves the old strings
            // in place until the next display replaces them.
            if (m_prepareArgs.OutputValid != OutputValidity.Valid)
            {
                LabelDisplayText.SetValue(string.Empty);
                Value.SetValue(string.Empty);
                DisplayUnit.SetValue(string.Empty);
                LongName.SetValue(string.Empty);
                ShortName.SetValue(string.Empty);
                FormatComponent.SetValue(string.Empty);

                // Not that this view model displays any colour info, but it is a convenient place to have this logic.
                MainColour.SetValue(mainColour);
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            var displayText = this.BuildDisplayText(valueEventArgs);

            string displayStr;
            var longName = string.Empty;
            var shortName = string.Empty;
            var formatComponent = string.Empty;

            // For name/value text, the label shows the long name with its format suffix. Any other
            // kind uses ToString and leaves the name and format properties empty.
            var nameValuedisplayText = displayText as NameValueDisplayText;
            if(nameValuedisplayText != null)
            {
                longName = nameValuedisplayText.BuildLongNameWithFormatSuffix();
                shortName = nameValuedisplayText.BuildShortNameWithFormatSuffix();
                formatComponent = nameValuedisplayText.FormatComponent;
                displayStr = longName;
            }
            else
            {
                displayStr = displayText.ToString();
            }

            // Abbreviation happens after the long name has been chosen, so LongName keeps the full
            // text while only the label is shortened to MaxLabelLength.
            displayStr = displayStr.Abbreviate(this.MaxLabelLength.GetValue());

            this.LabelDisplayText.SetValue(displayStr);
            // Value and Units are taken from the display text whatever its kind. On an invalid
            // prepare both come from an empty ValueDisplayText.
            this.Value.SetValue(displayText.Value);
            this.DisplayUnit.SetValue(displayText.Units);
            this.LongName.SetValue(longName);
            this.ShortName.SetValue(shortName);
            this.FormatComponent.SetValue(formatComponent);
        }

        /// <summary>
        /// Builds the display text.
        /// </summary>
        /// <param name="valueEventArgs">The value event arguments.</param>
        /// <returns>A <see cref="ValueDisplayText"/> object with the correct properties. This will never return <c>null</c>.</returns>
        private ValueDisplayText BuildDisplayText(ValueEventArgs valueEventArgs)
        {
            PriroraAssert.Assert(valueEventArgs != null, "valueEventArgs should not be null");

            var prepareArgs = m_prepareArgs;
            // The field is read once into a local, so the validity check and the generator call
            // use the same prepare arguments even if another prepare replaces the field.
            if (prepareArgs == null || prepareArgs.OutputValid != OutputValidity.Valid)
            {
                return new ValueDisplayText(string.Empty);
            }

            RegularityRegularValueEventArgs regArgs = valueEventArgs as RegularityRegularValueEventArgs;
            if (regArgs != null)
            {
                // Regularity values skip the generator and are shown with at least two digits, so
                // 7 becomes "07" and 12 stays "12".
                return new ValueDisplayText(regArgs.Regular.ToString("D2", CultureInfo.CurrentCulture));
            }

            // The generator gets the stored prepare arguments and the label's maximum length, with
            // null for its last argument.
            ValueDisplayText valueDisplayText = m_valueDisplayStringGenerator.Value.BuildValueDisplayString(valueEventArgs, prepareArgs, this.MaxLabelLength.GetValue(), null);

            PriroraAssert.Assert(valueDisplayText != null, "Unable to return a valid ValueDisplayText");

            return valueDisplayText;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            if(!m_disposed)
            {
                // Checking IsValueCreated avoids building a generator just to dispose it. The base
                // Dispose runs on every call, even after the first.
                if (canDisposeManagedResources && m_valueDisplayStringGenerator.IsValueCreated)
                {
                    m_valueDisplayStringGenerator.Value?.Dispose();
                }
                m_disposed = true;
            }
            base.Dispose(canDisposeManagedResources);
        }
    }
}
