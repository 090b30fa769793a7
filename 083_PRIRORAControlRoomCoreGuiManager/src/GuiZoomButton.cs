using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// The zoom button of the plugin mixer page (the plugin controller's zoom key and the GUI's
    /// own button both set "ZoomPluginMixerPage"): zooming in brings the GUI up on the plugin
    /// mixer page.
    /// </summary>
    public static class GuiZoomButton
    {
        private static AutoEventAssignerControl s_zoomControl;

        public static void Initialise()
        {
            s_zoomControl = new AutoEventAssignerControl("GuiZoomButton", AssignerRegularity.PerConsole);
            s_zoomControl.DisplayChanged += OnZoomChanged;
            Assigner.TheAssigner.AssignById(s_zoomControl, new FunctionId("ZoomPluginMixerPage", AssignerRegularity.PerConsole, 0, 0));
        }

        private static void OnZoomChanged(object sender, ValueEventArgs e)
        {
            if (e is BoolValueEventArgs zoom && zoom.BoolValue)
            {
                GuiAppStarter.OpenPluginMixerPage();
            }
        }
    }
}
