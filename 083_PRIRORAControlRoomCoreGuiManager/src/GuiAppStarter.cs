using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// Opens the GUI application on one of its pages. The surfaces reach it through the "Open ...
    /// GUI" functions (the layer keys of the UF8 and UF1 and the plugin controller's GUI key are
    /// grouped to them), a plugin through the plugin mixer view model. The GUI application is
    /// outside this program, so a request to open it is logged.
    /// </summary>
    public static class GuiAppStarter
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GuiAppStarter), SourceLevels.Information);

        /// <summary>
        /// The pages the surfaces can open, in the names of their "Open {page} GUI" functions.
        /// </summary>
        private static readonly string[] s_pages = { "NucleusX", "UF1", "PluginMixer" };

        /// <summary>
        /// Makes the global "Open {page} GUI" functions; pressing a key assigned to one opens the
        /// GUI on that page.
        /// </summary>
        public static void Initialise()
        {
            foreach (string page in s_pages)
            {
                new EventTriggerSwitchAssignerFunction(
                    $"Open {page} GUI",
                    AssignerRegularity.PerConsole,
                    0,
                    0,
                    new[] { "GUI", $"Open {page} GUI" },
                    () => OpenPage(page));
            }
        }

        /// <summary>
        /// Called when a remote (a plugin) asks for the plugin mixer page of the GUI.
        /// </summary>
        public static void OpenPluginMixerPage()
        {
            OpenPage("PluginMixer");
        }

        private static void OpenPage(string page)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Request to open the GUI on the {page} page.");
        }
    }
}
