using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Brightness
{
    /// <summary>
    /// The background illumination setting shared by the surfaces (036 UfSharedConfigFunctionsBuilder
    /// makes it as "GlobalBrightness", the control setup page shows it). Kept in console storage like
    /// the other control setup settings.
    /// </summary>
    public class GlobalBrightnessEnumGenericFunction : EnumGenericFunction<GlobalBrightnessType>
    {
        private static readonly string[] s_legends = { "GBrt", "Global Brightness" };

        public GlobalBrightnessEnumGenericFunction(string name, AssignerRegularity regularity, int regular, int index,
            EnumValueEventArgs<GlobalBrightnessType> initValue)
            : base(initValue)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<GlobalBrightnessType>(
                    new FunctionId(name, regularity, regular, index), s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// No hardware is written from here; the value is stored and shown.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
