/*
 * Wires up the plugin editor for one DAW layer, using the first virtual MIDI port of that layer's
 * range. The controllers are built first because later objects take them as arguments. The
 * scribble router's events then feed the param-page LEDs and the slot-access functions.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
public class PerDawLayerPluginEditorFunctions
{
	public PerDawLayerPluginEditorFunctions(int dawLayerRegular)
	{
		int port = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(dawLayerRegular).First;

		var altWindowController = new PluginEditorAltWindowController(port);
		new PluginEditorActivator(dawLayerRegular, altWindowController);

		var editAssignModeController = new EditAssignModeController(port);

		// This is the LED function for "HuiPluginIsShowingSpecialMessages". The scribble functions
		// receive it as a constructor argument.
		var pageInfoLedFunction = new ReadonlyLedAssignerFunction("HuiPluginIsShowingSpecialMessages", AssignerRegularity.DawControlMidiPort, port, 0);

		var scribbleFunctions = new PluginEditorScribbleFunctions(port, pageInfoLedFunction);

		var scribbles = new ScribbleTextRouter(port, editAssignModeController, scribbleFunctions);

		var paramFunctions = new PluginEditorSlotAccessFunctions(port, altWindowController, editAssignModeController);

		var paramPageFunctions = new PluginEditorParamPageFunctions(port);

		// These subscriptions connect the router's page and insert-slot changes to the objects
		// that react to them. None of these objects is kept in a field here.
		scribbles.ParamPageInformationChanged += paramPageFunctions.OnParamPageInformationChanged;
		scribbles.CurrentActiveInsertSlotChanged += paramFunctions.OnActiveInsertSlotChanged;
		scribbles.CurrentInsertsPageChanged += paramFunctions.OnCurrentInsertsPageChanged;
	}
}
}
