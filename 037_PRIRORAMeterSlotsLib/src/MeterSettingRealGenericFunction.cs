using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Use this class for attributes that act like knobs - so they have a large continuous range for their values.
    /// E.g., Meter integration time frame.
    /// </summary>
    public class MeterSettingRealGenericFunction : RealGenericFunction
    {
        /// <summary>
        /// Registers as a knob with decimal scroller display and console storage.
        /// </summary>
        public MeterSettingRealGenericFunction(string name, int regular,
            AssignerRegularity regularity, int index, string[] legends,
            double initVal, double min, double max, double minScaledVal = double.NaN, double maxScaledVal = double.NaN)
            : base(new RealValueEventArgs(initVal), min, max, minScaledVal, maxScaledVal)
        {
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.ScrollerDecimal, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Left empty: a meter setting has no hardware to push.
        /// </summary>
        protected override void UpdateHardware()
        {
            
        }
    }
}
