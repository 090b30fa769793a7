using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// Starts the GUI application. Only the member the view models call is written here; starting
    /// the application (Initialise, with the program's start) is not written yet, so a request to
    /// open a page is only logged.
    /// </summary>
    public static class GuiAppStarter
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GuiAppStarter), SourceLevels.Information);

        /// <summary>
        /// Called when a remote (a plugin) asks for the plugin mixer page of the GUI.
        /// </summary>
        public static void OpenPluginMixerPage()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Request to open the GUI on the plugin mixer page.");
        }
    }
}
