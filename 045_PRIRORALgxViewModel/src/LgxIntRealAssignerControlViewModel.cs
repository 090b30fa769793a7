/*
 * Presents a real-valued control through integers. Its travel limits are converted to int for
 * MinVal and MaxVal, display values are read back through RealValueAsInt, and GUI edits to
 * IntValue are sent as RealValueEventArgs.
 */
using System;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    public class LgxIntRealAssignerControlViewModel : LgxAssignerControlViewModel
    {
        #region Construction
        public LgxIntRealAssignerControlViewModel()
        {
            AddProperty(IntValue = new LgxProperty<int>(), nameof(IntValue));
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
            // The integer is wrapped as a real-value event, the same type HandleDisplay listens
            // for.
            EventAssignerControl?.Send( new RealValueEventArgs(newIntValue) );
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is RealValueEventArgs intValueEventArgs)
            {
                IntValue.SetValue(intValueEventArgs.RealValueAsInt);
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            if (prepareEventArgs is RealPrepareEventArgs realPrepareEventArgs)
            {
                // If the limits are floating-point, Convert.ToInt32 rounds to the nearest integer
                // with halves going to the even neighbour, so 0.5 to 10.5 becomes 0 to 10.
                MinVal.SetValue(Convert.ToInt32(realPrepareEventArgs.TravelMin));
                MaxVal.SetValue(Convert.ToInt32(realPrepareEventArgs.TravelMax));
            }
        }
        #endregion

    }
}
