/*
 * Binds a control holding an integer and its allowed range. Integer prepare events set MinVal and
 * MaxVal from the travel limits, integer display events set IntValue, and GUI edits to IntValue
 * are sent to the control instead of being stored.
 */
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    public class LgxIntAssignerControlViewModel : LgxAssignerControlViewModel
    {
        #region Construction
        public LgxIntAssignerControlViewModel()
        {
            AddProperty(IntValue = new LgxProperty<int>(), nameof(IntValue));
            // The request-set delegate sends the edit away, so IntValue changes only when the
            // control echoes a display value.
            IntValue.RequestSetDelegate += RequestSetValue;
            AddProperty(MinVal = new LgxProperty<int>(), nameof(MinVal));
            AddProperty(MaxVal = new LgxProperty<int>(), nameof(MaxVal));
        }
        #endregion

        #region Variables

        public LgxProperty<int> IntValue { get; }
        public LgxProperty<int> MinVal { get; }
        public LgxProperty<int> MaxVal { get; }
        #endregion

        #region Public Methods

        public void RequestSetValue(int newIntValue)
        {
            EventAssignerControl?.Send( new IntValueEventArgs(newIntValue) );
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is IntValueEventArgs intValueEventArgs)
            {
                IntValue.SetValue(intValueEventArgs.IntValue);
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Prepare events of any other type leave the current range unchanged.
            if (prepareEventArgs is IntPrepareEventArgs intPrepareEventArgs)
            {
                MinVal.SetValue(intPrepareEventArgs.TravelMin);
                MaxVal.SetValue(intPrepareEventArgs.TravelMax);
            }
        }
        #endregion

    }
}
