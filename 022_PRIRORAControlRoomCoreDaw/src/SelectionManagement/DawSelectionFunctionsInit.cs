/*
 * Sets up DAW selection and automation functions for the two device entry points, Uf8Init and
 * Uf1Init. Both first run CommonInit, which works under a lock. CommonInit creates, only once
 * however many entry points are called, the automation-state controls plus each DAW's selection
 * aggregator, selection setter and per-port selection monitors. Each entry point then registers
 * its own device name and adds its own per-layer objects, and these are created again on every
 * call.
 */
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.McuLogicPro;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
  public static class DawSelectionFunctionsInit
  {
    private static bool s_doneInit;
    private static readonly object s_lock = new object();

    private static void CommonInit()
    {
      // The lock and flag keep the shared objects single even when both entry points run,
      // including from different threads.
      lock (s_lock)
      {
        if (!s_doneInit)
        {
          s_doneInit = true;

          Singleton<HuiAutomationStateSetters>.Instance.CreateAndAssignControls();

          foreach (int dawRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegDaw))
          {
            // Create one aggregator per DAW.
            new AggregateSelectedDawChannelsFunction("PerDawSelectedDawChannels", dawRegular);

            var setter = new DawChannelSelectionSetter(dawRegular);
            new DawChannelSelectionSetterFunction("PerDawSelectedDawChannelsSetter", dawRegular, setter);

            foreach (int midiPortRegular in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(dawRegular))
            {
              new MidiPortSelectionStatesMonitor("PortSelectedChannels", "SelectionStateListener", midiPortRegular);
            }
          }
        }
      }
    }

    public static void Uf8Init()
    {
      CommonInit();
      
      Singleton<HuiAutomationStateSetters>.Instance.RegisterDeviceNameForRequests("UF8");

      // Works on master layers. Each port number from GetVirtualMidiPortRangeForLayer is passed to
      // AutomationSwitchStateSync.
      foreach (int layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegLayerMaster))
      {
        new SelectionModeManager(layerRegular);
        foreach (int dawRegular in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layerRegular))
        {
          new AutomationSwitchStateSync(dawRegular);
        }
        new McuLogicProFaderZeroMode(layerRegular);
      }
    }

    public static void Uf1Init()
    {
      CommonInit();

      Singleton<HuiAutomationStateSetters>.Instance.RegisterDeviceNameForRequests("UF1");
      // Uses the RegLayer regularity rather than master layers, with one sync object per layer.
      foreach (int layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegLayer))
      {
        new Uf1AutomationSwitchStateSync(layerRegular);
      }
    }
  }
}
