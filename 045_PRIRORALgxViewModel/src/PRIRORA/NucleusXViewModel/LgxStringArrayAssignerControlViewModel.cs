/*
 * Shows a control's value as a string array, filled either from a string-list display event or
 * from a single text value wrapped as a one-element array; no request-set delegate is registered,
 * so GUI edits to ItemString are not sent to the control.
 */
using System.Linq;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NucleusXViewModel
{
    public class LgxStringArrayAssignerControlViewModel : LgxAssignerControlViewModel
    {
        #region Variables

        public LgxPropertyStringArray ItemString { get; }

        #endregion

        #region Construction
        public LgxStringArrayAssignerControlViewModel()
        {
            AddProperty(ItemString = new LgxPropertyStringArray(), nameof(ItemString));
        }
        #endregion


        #region Public methods
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is StringListValueEventArgs stringListArgs)
            {
                ItemString.SetValue(stringListArgs.StringListValue.ToArray());
            }

            // A single text value replaces the whole array, so text "A" gives ["A"].
            if (valueEventArgs is TextValueEventArgs stringListArgs1)
            {
                ItemString.SetValue(new[] { stringListArgs1.TxtValue });
            }
        }
        #endregion
    }
}
