/*
 * Registers three sets of intercancelling parameter pages: meter overview, analogue meters and
 * RTA. Each set uses Nucleus regularity, index 0, and one of the page counts below. The
 * registration can happen once per process, guarded by a static flag.
 */
using PRIRORA.ControlRoomCore.AssignerConfig.SelectedParamGroupSwapping;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Class to build functions that are shared across Standalone, StudioOne and Reaper meter plugins.
    /// </summary>
    public static class MeterPluginSharedFunctions
    {
        /// <summary>
        /// Page counts passed as the last constructor argument of each page set built in
        /// BuildFunctions.
        /// </summary>
        public const int NumOverviewPages = 2;
        public const int NumAnalogueMetersPages = 2;
        public const int NumRtaPages = 3;

        static bool m_funcsBuilt = false;
        public static void BuildFunctions()
        {
            // Asserts that BuildFunctions has not run before, then sets the flag, so a second call
            // trips the assert instead of creating the page sets again.
            PriroraAssert.Assert(!m_funcsBuilt);
            m_funcsBuilt = true;

            new IntercancellingParamPages("MeterPluginOverview", PRIRORA.NetworkTypes.AssignerRegularity.Nucleus, 0, NumOverviewPages);
            new IntercancellingParamPages("MeterPluginAnalogueMeters", PRIRORA.NetworkTypes.AssignerRegularity.Nucleus, 0, NumAnalogueMetersPages);
            new IntercancellingParamPages("MeterPluginRta", PRIRORA.NetworkTypes.AssignerRegularity.Nucleus, 0, NumRtaPages);
        }
    }
}
