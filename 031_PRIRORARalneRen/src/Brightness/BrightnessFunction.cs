/*
 * Holds a brightness level as a real-valued generic function that is shown as a percentage knob
 * and is neither stored nor grouped.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.FileSystem;

namespace PRIRORA.RalneRen.Brightness
{
    public class BrightnessFunction : RealGenericFunction
    {
        private static readonly string[] s_defaultLegends = { "Brt" };

        public BrightnessFunction(string name, AssignerRegularity regularity, int regular, int index,
            RealValueEventArgs initValue, string[] legends = null, double minScaledValue = 0, double maxScaledValue = 100)
            : base(initValue, 0, 100, minScaledValue, maxScaledValue)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    name,
                    regularity,
                    regular,
                    index,
                    DisplayAs.PercentageField,
                    legends ?? s_defaultLegends,
                    this),
                genericStorage: new NoGenericStorage(this),
                genericGrouping: new NoGenericGrouping(this));
        }

        /// <summary>
        /// With no hardware behind it, the value lives only in this function and its displays.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Do nothing
        }
    }
}
