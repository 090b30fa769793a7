/*
 * Builds, once at startup, the DAW function blocks for every virtual MIDI port of every DAW layer
 * and keeps them in static lists. Init rejects a second call, then walks each layer's port range
 * and creates a channel block, a combined-switch block and a centre-section block for each port.
 * The keyboard-command block is created once, after all ports are done.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Daw
{
public static class DawLayerFunctionCreator
{
	public static void Init()
	{
		// A second Init would create a duplicate set of blocks for every port, so it is asserted
		// against before anything is built.
		PriroraAssert.Assert(!s_doneInit);
		s_doneInit = true;

		CreateFunctions();
	}

	private static void CreateFunctions()
	{
		foreach (int dawLayerIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawLayer))
		{
			var virtualMidiPortRange = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(dawLayerIndex);

			foreach (int portRegular in virtualMidiPortRange.AllPortsInRange)
			{
				// Only the first port of a layer's range gets true. For example, a range of ports
				// 4 to 6 gives true for 4 and false for 5 and 6.
				CreateFunctionsForPort(portRegular, portRegular == virtualMidiPortRange.First);
			}
		}

		s_keyboardCommands = new KeyboardCommandDawFunctionBlock();
	}

	private static void CreateFunctionsForPort(int portIndex, bool isFirstPortOfDaw)
	{
		s_channelDawFunctions.Add(new ChannelsDawFunctionBlock(portIndex));

		s_combinedFunctionSwitches.Add(new CombinedFunctionSwitchesBlock(portIndex));

		s_centreSections.Add(new CentreSectionDawFunctionBlock(portIndex, isFirstPortOfDaw));
	}

	private static bool s_doneInit;

	/// <summary>
	/// These lists hold the only references this class keeps to the created blocks, so the blocks
	/// stay reachable for the life of the process.
	/// </summary>
	private static readonly List<ChannelsDawFunctionBlock> s_channelDawFunctions = new List<ChannelsDawFunctionBlock>();
	private static readonly List<CombinedFunctionSwitchesBlock> s_combinedFunctionSwitches = new List<CombinedFunctionSwitchesBlock>();
	private static readonly List<CentreSectionDawFunctionBlock> s_centreSections = new List<CentreSectionDawFunctionBlock>();


	private static KeyboardCommandDawFunctionBlock s_keyboardCommands;
}
}
