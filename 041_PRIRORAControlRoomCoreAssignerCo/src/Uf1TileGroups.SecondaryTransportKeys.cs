/*
 * Builds the secondary transport function group for one Uf1 tile on a given layer and layer
 * option. A tile-scoped group gets a blank "SoftKeysOrAutoKeys" sub-group, then a shift-mode
 * function, then a foot-switch soft-key group. Along the way, a soft-key group of colour adapters
 * and placeholders is registered as a function replacer on a soft key set found by a generated
 * name. An auto-keys group is filled with six automation slots chosen by the layer option. The
 * foot-switch group is registered on a second soft key set the same way. A soft key set that
 * cannot be found is traced as an error, and the tile group is still returned.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControl;
using PRIRORA.ControlRoomCore.Metering;

namespace PRIRORA.ControlRoomCore.AssignerConfig {
    public partial class Uf1TileGroups : GroupBuilder
    {
        private FunctionGroup BuildSecondaryTransportKeysFunctionGroup(LayerOption layerOption, int layerRegular, int tileRegular, int port)
		{
            //------ Default transport assigner functions ------
            const string secondaryTransport = "Uf1Tile.Functions.SecondaryTransport";
			const string secondaryTransportAutoKeys = "Uf1Tile.Functions.SecondaryTransport.AutoKeys";
			const string secondaryTransportFootSwitches = "Uf1Tile.Functions.SecondaryTransport.FootSwitches";
	        FunctionGroup secondaryTransportGroup = new FunctionGroup(secondaryTransport + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.Tile, tileRegular);
	        // The blank sub-group is added first, so it comes before the shift mode and
	        // foot-switch entries added later in the method.
	        secondaryTransportGroup.AddBlankFunctionGroup("SoftKeysOrAutoKeys");
	        // The group itself is scoped to the layer, while each colour adapter below is scoped
	        // to the tile. Every adapter is followed by two numbered placeholders, so six adapters
	        // give 18 entries with placeholders 1 to 12.
	        SoftKeyFunctionGroup secondaryTransportSoftKeys = new SoftKeyFunctionGroup(secondaryTransport + ".SoftKeys" + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.UfLayer, layerRegular);
			secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter1", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(1);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(2);
		    secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter2", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(3);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(4);
		    secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter3", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(5);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(6);
		    secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter4", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(7);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(8);
		    secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter5", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(9);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(10);
		    secondaryTransportSoftKeys.AddFunction("Uf1SecondaryTransportColourAdapter6", AssignerRegularity.Tile, tileRegular);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(11);
		    secondaryTransportSoftKeys.AddPlaceholderFunction(12);

            // The set name combines the layer, layer option, tile and the "SecondaryTransportKey"
            // suffix, and it must match a set already held in the SoftKeySetStore singleton.
            string softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(AssignerRegularity.UfLayer, layerRegular, layerOption, AssignerRegularity.Tile, tileRegular, "SecondaryTransportKey");
            SoftKeySet softKeySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(softKeySetName);
            // A missing set only logs an error, and the method carries on building. In that case
            // the soft-key group is never registered anywhere.
            if (softKeySet == null)
                s_trace.TraceEvent(TraceEventType.Error, "Failed to find Secondary Transport Key Set for Uf1 '" + softKeySetName + "'");
            else
                softKeySet.RegisterFunctionReplacer(secondaryTransportSoftKeys);

		    // Every slot in this group is one function followed by two NoFunction entries, so each
		    // branch below fills six slots, or 18 entries, in the order off, read, write, trim,
		    // latch, touch.
		    FunctionGroup secondaryTransportAutoKeysGroup = new FunctionGroup(secondaryTransportAutoKeys + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.UfLayer, layerRegular);
            // Uf1 gets all six real automation functions, and StandardBusMixEngine gets six
            // NoFunction slots. Every other option is decided slot by slot in the final branch.
            if(layerOption == LayerOption.Uf1)
	        {
		        secondaryTransportAutoKeysGroup.AddFunction("AutoOff", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
		        secondaryTransportAutoKeysGroup.AddFunction("AutoRead", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
		        secondaryTransportAutoKeysGroup.AddFunction("AutoWrite", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
		        secondaryTransportAutoKeysGroup.AddFunction("AutoTrim", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
		        secondaryTransportAutoKeysGroup.AddFunction("AutoLatch", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
		        secondaryTransportAutoKeysGroup.AddFunction("AutoTouch", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
	        } else if(layerOption == LayerOption.StandardBusMixEngine)
	        {
		        //Most normal controls are not available for standard bus mix engine so we just use NoFunction
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
	        } else
            {
                //------ Default transport assigner functions ------
                switch (layerOption)
                {
                    // These four options take VirtualAutoOff in the first slot instead of AutoOff.
                    // For example, Sil1 ends up with VirtualAutoOff, AutoRead, AutoWrite,
                    // NoFunction, AutoLatch, AutoTouch.
                    case LayerOption.Sil1:
                    case LayerOption.Sil2:
                    case LayerOption.UfFxWide:
                    case LayerOption.UfFxMono:
                        secondaryTransportAutoKeysGroup.AddFunction("VirtualAutoOff", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                        break;
                    default:
                        // Fb3 is the only option in the default case that gets the real AutoOff.
                        // Any other option, such as StandardBusFilterAid, gets NoFunction in this
                        // slot.
                        if (layerOption == LayerOption.Fb3)
                        {
                            secondaryTransportAutoKeysGroup.AddFunction("AutoOff", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                        }
                        else
                        {
                            secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                        }
                        break;
                }
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                // AutoRead is added for every option that reaches this branch.
                secondaryTransportAutoKeysGroup.AddFunction("AutoRead", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);

                // For example, UfFxWide gives VirtualAutoOff, AutoRead, NoFunction, AutoTrim,
                // AutoLatch, AutoTouch.
                if (layerOption == LayerOption.UfFxWide)
                {
                    // No Write function is assigned in UfFW mode, so we use NoFunction
                    secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                } else
                {
                    secondaryTransportAutoKeysGroup.AddFunction("AutoWrite", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                }
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                // Only these four options get AutoTrim, so Sil1 and UfFxMono fall to NoFunction in
                // the trim slot.
                switch(layerOption)
                {
                    case LayerOption.Sil2:
                    case LayerOption.UfFxWide:
                    case LayerOption.Fb3:
                    case LayerOption.StandardBusFilterAid:
                        secondaryTransportAutoKeysGroup.AddFunction("AutoTrim", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                        break;
                    default:
                        secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                        break;
                }
                AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                // This switch fills two slots, latch and touch, and each case adds its own
                // padding. An option not listed here, and not handled earlier, ends with
                // NoFunction in off, trim, latch and touch, leaving only AutoRead and AutoWrite.
                switch (layerOption)
                {
                    case LayerOption.Sil1:
                    case LayerOption.Sil2:
                    case LayerOption.UfFxWide:
                    case LayerOption.UfFxMono:
                    case LayerOption.Fb3:
                    case LayerOption.StandardBusFilterAid:
                        secondaryTransportAutoKeysGroup.AddFunction("AutoLatch", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                        AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                        secondaryTransportAutoKeysGroup.AddFunction("AutoTouch", AssignerRegularity.FrontLeftNearSwitch, port, 0);
                        AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                        break;
                    default:
                        secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                        AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                        secondaryTransportAutoKeysGroup.AddFunction(NoFunctionId);
                        AddNoFunctionTwice(secondaryTransportAutoKeysGroup);
                        break;
                }
            }

            // Shift mode is scoped to the layer rather than the tile, even though it sits in the
            // tile group.
            secondaryTransportGroup.AddFunction("Uf1ShiftMode", AssignerRegularity.UfLayer, layerRegular);

		    // The foot-switch group is attached to the tile group before its two placeholders are
		    // added, so it is present in the result even if its key set lookup fails.
		    SoftKeyFunctionGroup secondaryTransportFootSwitchGroup = new SoftKeyFunctionGroup(secondaryTransportFootSwitches + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.UfLayer, layerRegular);
		    secondaryTransportGroup.AddFunctionGroup(secondaryTransportFootSwitchGroup);
		    secondaryTransportFootSwitchGroup.AddPlaceholderFunction(1);
		    secondaryTransportFootSwitchGroup.AddPlaceholderFunction(2);

		    // The same variables are reused for the second lookup, this time with the "FootSwitch"
		    // suffix.
		    softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(AssignerRegularity.UfLayer, layerRegular, layerOption, AssignerRegularity.Tile, tileRegular, "FootSwitch");
		    softKeySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(softKeySetName);
			if (softKeySet == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, "Failed to find FootSwitch Key Set for Uf1 '" + softKeySetName + "'");
				// On this early return, the foot-switch group stays in the tile group holding only
				// its placeholders, with no replacer registered.
				return secondaryTransportGroup;
			}
			softKeySet.RegisterFunctionReplacer(secondaryTransportFootSwitchGroup);
		    return secondaryTransportGroup;
		}

		/// <summary>
		/// Used when "no function" is used twice because we are only using the first half of the key set
		/// </summary>
		private void AddNoFunctionTwice(FunctionGroup funcGroup)
        {
			// Together with the one function a caller adds before this call, these two entries
			// make up a three-entry slot.
			funcGroup.AddFunction(NoFunctionId);
			funcGroup.AddFunction(NoFunctionId);
		}

		private FunctionGroupId GetHelperFunctionGroupId(int tileRegular)
		{
			// A new id is created on each call, and it is built from the fixed "Uf1TileHelpers"
			// name and the tile index.
			return new FunctionGroupId("Uf1TileHelpers", AssignerRegularity.Tile, tileRegular);
		}


        private static int GetFirstPortForLayer(int layer)
        {
            // Takes the first port of the virtual MIDI range mapped to this layer at UfLayer
            // regularity. LINQ First throws InvalidOperationException if the range is empty.
            var port = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layer, AssignerRegularity.UfLayer).First();
            // Port numbers from the range are expected to be positive, and the assert checks only
            // the first one.
            PriroraAssert.Assert(port > 0);
            return port;
        }
    }
}
