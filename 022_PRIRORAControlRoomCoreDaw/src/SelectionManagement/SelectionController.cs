/*
 * Init may run only once, and it builds the selection handling for every DAW layer. For each
 * layer, it creates a selection mode manager, an aggregate function for the selected DAW channels,
 * and a fader-zero mode object. Each port in the layer's range gets a selection state monitor and
 * an automation switch sync. No references are kept here.
 */
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.McuLogicPro;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
public class SelectionController
{
	private SelectionController(int dawLayerIndex)
	{
		new SelectionModeManager(dawLayerIndex);
		new AggregateSelectedDawChannelsFunction("LayerSelectedDawChannels", dawLayerIndex);

		foreach (int portIndex in LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(dawLayerIndex).AllPortsInRange)
		{
			new MidiPortSelectionStatesMonitor("PortSelectedChannels", "SelectionStateListener", portIndex);
			new AutomationSwitchStateSync(portIndex);
		}

		new McuLogicProFaderZeroMode(dawLayerIndex);
	}


	public static void Init()
	{
		PriroraAssert.Assert(!s_doneInit);

		foreach (int dawLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawLayer))
		{
			new SelectionController(dawLayer);
		}

		s_doneInit = true;
	}

	private static bool s_doneInit;
}
}
