/*
 * Binds a control whose value is one member of TEnum: prepare events supply the allowed entries as
 * names and values, and display events supply the current value. GUI edits to EnumValue are not
 * stored locally; they go to the control as an EnumValueEventArgs and return through
 * HandleDisplay. Only event args built for the same TEnum are matched, so prepare or display
 * events of another type leave these three properties unchanged.
 */
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
   public class LgxEnumAssignerControlViewModel<TEnum> : LgxAssignerControlViewModel where TEnum : struct
    {
        #region Construction
        /// <param name="initialValue">The value EnumValue starts at; null starts it at default(TEnum).</param>
        public LgxEnumAssignerControlViewModel(TEnum? initialValue = null)
        {
            AddProperty(ValidEnumEntryNames = new LgxPropertyStringArray(), nameof(ValidEnumEntryNames));
            AddProperty(ValidEnumValues = new LgxPropertyEnumArray<TEnum>(), nameof(ValidEnumValues));
            AddProperty(EnumValue = new LgxProperty<TEnum>(initialValue.GetValueOrDefault()), nameof(EnumValue));
            // GUI edits are forwarded to the control rather than written into EnumValue.
            EnumValue.RequestSetDelegate += RequestSetValue;
        }
        #endregion

        #region Variables

        public LgxPropertyStringArray ValidEnumEntryNames { get; }

        public LgxPropertyEnumArray<TEnum> ValidEnumValues { get; }

        public LgxProperty<TEnum> EnumValue { get; }
        #endregion

        #region Public Methods

        public void RequestSetValue(TEnum newEnumValue)
        {
            EventAssignerControl?.Send( new EnumValueEventArgs<TEnum>(newEnumValue) );
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is EnumValueEventArgs<TEnum> enumValueEventArgs)
            {
                EnumValue.SetValue(enumValueEventArgs.EnumValue);
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // A prepare event that is not enum-specific still updates the shared base properties
            // but leaves the allowed-entry lists as they were.
            if (prepareEventArgs is EnumPrepareEventArgs<TEnum> enumPrepareEventArgs)
            {
                // The names and the values arrive as two separate lists and are stored in two
                // separate properties.
                ValidEnumEntryNames.SetValue(enumPrepareEventArgs.ValidEnumEntryNames);
                ValidEnumValues.SetValue(enumPrepareEventArgs.ValidEnumEntries);
            }
        }
        #endregion

    }
}
