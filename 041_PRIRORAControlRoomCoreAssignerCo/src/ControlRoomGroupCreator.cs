/*
 * Sets up the assigner's group structure for the control-room GUI in two steps. BuildGroups
 * creates a new builder object for each area (home page, control setup, plugin mixer, tiles,
 * send-active, selection mode and others), calls BuildGroups on each in a fixed order, and then
 * calls GroupSelectionFunction.MakeInitialSelections. AssignGroups hands pairs of parent
 * control-group and function-group ids to the shared GroupManager instance, which links each
 * parent set of controls to its set of functions. The Mac virtual MIDI endpoint builder takes part
 * in both steps only when ProcessUtil reports macOS as the platform.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui;
using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
using PRIRORA.ControlRoomCore.AssignerConfig.Uf1.MasterStrip;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.AssignerConfig.NucleusX;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// This is in Guis which are only included when we are GUI builds
    /// </summary>
    public static class ControlRoomGroupCreator
    {
        /// <summary>
        /// Each builder instance is used once and then dropped. The builder for Mac virtual MIDI
        /// endpoints is skipped on every other platform.
        /// </summary>
        public static void BuildGroups()
        {
            new HomePageGuiGroups().BuildGroups();
            new ControlSetupGuiGroups().BuildGroups();
            new PluginMixerGuiGroups().BuildGroups();
            new NucleusXGuiConfigGroups().BuildGroups();
            new Uf1GuiConfigGroups().BuildGroups();
            new Prirora12StaticGuiGroups().BuildGroups();
            new NucleusTileGroups().BuildGroups();
            new NucleusPluginTileGroups().BuildGroups();
            new Uf8.NucleusMidiCcTileGroups().BuildGroups();
            new PluginControllerTileGroups().BuildGroups();
            new Uf1.Uf1LayerSetupTileGroups().BuildGroups();
            new Uf1TileGroups().BuildGroups();
            new Uf1PluginTileGroups().BuildGroups();
            new Uf1MidiCcTileGroups().BuildGroups();
            new Uf1.Uf1MeterPluginTileGroups().BuildGroups();
            new Uf1TestModeGroups().BuildGroups();
            new Uf1.MasterStrip.Uf1MasterStripAssignmentGroups().BuildGroups();
            new ScribbleTextRedirectionGroups().BuildGroups();
            new HuiChannelViewGroups().BuildGroups();
            new SelectionModeGroups().BuildGroups();
            new SendActiveGroups().BuildGroups();
            new Prirora12TileGroups().BuildGroups();
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS)
            {
                new MacVirtualMidiEndpointIdGroups().BuildGroups();
            }
            // This runs only after every builder above has built its groups, so the initial
            // selections are made with all of those groups present.
            GroupSelectionFunction.MakeInitialSelections();
        }

        /// <summary>
        /// Each call pairs a builder's parent control group id with the parent function group id
        /// from the same builder. Only the builders listed here are paired, so the tile, test-mode
        /// and other builders created in BuildGroups get no pairing from this method.
        /// </summary>
        public static void AssignGroups()
        {
            GroupManager.Instance.Assign(HomePageGuiGroups.HomePageGuiControlGroupId, HomePageGuiGroups.HomePageGuiFunctionGroupId);
            GroupManager.Instance.Assign(ControlSetupGuiGroups.ControlSetupGuiControlGroupId, ControlSetupGuiGroups.ControlSetupGuiFunctionGroupId);
            GroupManager.Instance.Assign(PluginMixerGuiGroups.PluginMixerGuiControlGroupId, PluginMixerGuiGroups.PluginMixerGuiFunctionGroupId);
            GroupManager.Instance.Assign(NucleusXGuiConfigGroups.NucleusXGuiControlGroupId, NucleusXGuiConfigGroups.NucleusXGuiFunctionGroupId);
            GroupManager.Instance.Assign(Uf1GuiConfigGroups.Uf1GuiControlGroupId, Uf1GuiConfigGroups.Uf1GuiFunctionGroupId);
            GroupManager.Instance.Assign(Prirora12StaticGuiGroups.StaticPrirora12GuiControlGroupId, Prirora12StaticGuiGroups.StaticPrirora12GuiFunctionGroupId);
            GroupManager.Instance.Assign(SelectionModeGroups.ManagerControlGroupId, SelectionModeGroups.ManagerFunctionGroupId);
            GroupManager.Instance.Assign(ScribbleTextRedirectionGroups.ParentControlGroupId, ScribbleTextRedirectionGroups.ParentFunctionGroupId);
            GroupManager.Instance.Assign(SendActiveGroups.ParentControlGroupId, SendActiveGroups.ParentFunctionGroupId);
            GroupManager.Instance.Assign(HuiChannelViewGroups.StaticControlsParent, HuiChannelViewGroups.StaticFunctionsParent);
            GroupManager.Instance.Assign(Uf1MasterStripAssignmentGroups.ParentControlGroupId, Uf1MasterStripAssignmentGroups.ParentFunctionGroupId);
            // This is the same platform check as in BuildGroups, so the Mac endpoint ids are
            // paired only on the platform where that builder ran.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS)
            {
                GroupManager.Instance.Assign(MacVirtualMidiEndpointIdGroups.ParentControlGroupId, MacVirtualMidiEndpointIdGroups.ParentFunctionGroupId);
            }
        }
    }
}
