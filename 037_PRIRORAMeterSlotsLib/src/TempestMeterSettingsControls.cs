// PRIRORA
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib {
    /// <summary>
    /// Creates viewer controls for the four meter settings and registers them with the
    /// MeterSettings singleton: attack and release as one pair, peak hold and overload duration as
    /// the other.
    /// </summary>
    public static class TempestMeterSettingsControls {
        /// <summary>
        /// The function names and the PerConsole, 0, 0 arguments must match those used in
        /// CreateAssignerFunctions or the controls will not bind to those settings.
        /// </summary>
        public static void CreateAssignerControls()
        {
            var attRateCtrl = new FunctionViewerControl(new NetworkTypes.NetworkFunctionId("MeterAttackRate", NetworkTypes.AssignerRegularity.PerConsole, 0, 0, NetworkTypes.AssignerFunctionLocation.Client));
            var relRateCtrl = new FunctionViewerControl(new NetworkTypes.NetworkFunctionId("MeterReleaseRate", NetworkTypes.AssignerRegularity.PerConsole, 0, 0, NetworkTypes.AssignerFunctionLocation.Client));
            var pkHoldCtrl = new FunctionViewerControl(new NetworkTypes.NetworkFunctionId("MeterPeakHoldDuration", NetworkTypes.AssignerRegularity.PerConsole, 0, 0, NetworkTypes.AssignerFunctionLocation.Client));
            var ovLdCtrl = new FunctionViewerControl(new NetworkTypes.NetworkFunctionId("MeterOverloadHoldDuration", NetworkTypes.AssignerRegularity.PerConsole, 0, 0, NetworkTypes.AssignerFunctionLocation.Client));

            // Argument order matters: attack comes before release, and peak hold before overload
            // duration, matching the order in each method's name.
            Singleton<MeterSettings>.Instance.RegisterGlobalAttackAndReleaseRateControls(attRateCtrl, relRateCtrl);
            Singleton<MeterSettings>.Instance.RegisterGlobalPeakHoldAndOverloadDurationControls(pkHoldCtrl, ovLdCtrl);
        }
    }
}
