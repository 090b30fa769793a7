/*
 * Exposes a control's boolean value as BoolValue: GUI requests to change it are sent to the
 * control, and the property is updated only when the control reports a display value back.
 */
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    public class LgxBoolAssignerControlViewModel : LgxAssignerControlViewModel
    {

        #region Construction
        public LgxBoolAssignerControlViewModel()
        {
            AddProperty(BoolValue = new LgxProperty<bool>(), nameof(BoolValue));
            // The request-set delegate routes GUI edits to RequestSetValue instead of storing them
            // in the property directly.
            BoolValue.RequestSetDelegate += RequestSetValue;
        }
        #endregion

        #region Variables

        public LgxProperty<bool> BoolValue { get; }

        #endregion

        #region Public Methods

        public void RequestSetValue(bool newBoolValue)
        {
            EventAssignerControl?.Send( new BoolValueEventArgs(newBoolValue) );
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Display events carrying any other value type are ignored.
            if (valueEventArgs is BoolValueEventArgs boolValueEventArgs)
            {
                BoolValue.SetValue(boolValueEventArgs.BoolValue);
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
        }
        #endregion
    }
}
