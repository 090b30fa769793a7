/*
 * Builds the tile-level assigner layout for a Uf1 large-screen setup page as two parallel trees,
 * control groups and function groups, plus the helper and swapper functions those groups rely on.
 * Controls and functions appear to pair by position: each function list has the same length as the
 * control list it mirrors, so the order of AddControl and AddFunction calls carries meaning. Some
 * function groups are not attached to a parent. LedDrivenGroupSwapper instances in
 * BuildSelectionFunctions find them by name and drop them into the blank slots left in the tree.
 * Every group name used in a swapper must therefore match, character for character, the name it
 * was built under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
	public class Uf1LayerSetupTileGroups : GroupBuilder
	{
		/// <summary>
		/// Root control group for the Uf1 tile regular, with three children appended in a fixed
		/// order: layer setup, static and unused. BuildFunctionGroups appends its three children in
		/// the same order.
		/// </summary>
		protected override void BuildControlGroups()
		{
			var tileRegular = Uf1TileGroups.Uf1TileRegular;
			var parentGroup = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls", AssignerRegularity.Tile, tileRegular);
			BuildLayerSetupControlGroups(parentGroup, tileRegular);
			BuildStaticAssignmentsControlGroups(parentGroup, tileRegular);
			BuildUnusedControlsControlGroup(parentGroup, tileRegular);
		}

		/// <summary>
		/// Mirrors BuildControlGroups. The three function children follow the same order as the
		/// control children, so the unused control group lines up with a blank function group.
		/// </summary>
		protected override void BuildFunctionGroups()
		{
			var tileRegular = Uf1TileGroups.Uf1TileRegular;
			var parentGroup = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions", AssignerRegularity.Tile, tileRegular);
			BuildLayerSetupFunctionGroups(parentGroup, tileRegular);
			BuildStaticAssignmentsFunctionGroups(parentGroup, tileRegular);
			BuildUnusedControlsFunctionGroup(parentGroup, tileRegular);
		}

		/// <summary>
		/// Leaves a blank "SetupOrModeSwap" slot under the parent, then builds the ModeSetup and
		/// LayerSetup groups without attaching them. The "SetupOrModeSwapperCtrl" swapper later
		/// fills that slot with one of them by name.
		/// </summary>
		private void BuildLayerSetupFunctionGroups(FunctionGroup parentGroup, int tileRegular)
		{
			parentGroup.AddBlankFunctionGroup("SetupOrModeSwap");
			BuildModeSetupFunctionGroups(tileRegular);
			BuildLayerSetupFunctionGroups(tileRegular);
		}

		/// <summary>
		/// Three nested levels hold nine controls: four screen key switches, four key legends
		/// addressed by String regular 1 to 4, and one string array. Each nine-function group
		/// (LayerSetup, Hui, Mcu) is laid out to match these positions.
		/// </summary>
		private void BuildLayerSetupControlGroups(ControlGroup parentGroup, int tileRegular)
		{
			var lvl1 = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls.SubGroup", AssignerRegularity.Tile, tileRegular);
			parentGroup.AddControlGroup(lvl1);

			var lvl2 = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls.SubGroup.SubGroup", AssignerRegularity.Tile, tileRegular);
			lvl1.AddControlGroup(lvl2);

			var lvl3 = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls.SubGroup.SubGroup.SubGroup", AssignerRegularity.Tile, tileRegular);
			lvl2.AddControlGroup(lvl3);

			lvl3.AddControl("Evratix.Uf1.Screen.ScreenKey1Switch");
			lvl3.AddControl("Evratix.Uf1.Screen.ScreenKey2Switch");
			lvl3.AddControl("Evratix.Uf1.Screen.ScreenKey3Switch");
			lvl3.AddControl("Evratix.Uf1.Screen.ScreenKey4Switch");
			// Uses the same name as the string the per-String UfTileLegendSplitter in
			// BuildHelperFunctions splits into its first and second lines.
			lvl3.AddControl("Uf1SetupPageMenuKeyString", AssignerRegularity.String, 1);
			lvl3.AddControl("Uf1SetupPageMenuKeyString", AssignerRegularity.String, 2);
			lvl3.AddControl("Uf1SetupPageMenuKeyString", AssignerRegularity.String, 3);
			lvl3.AddControl("Uf1SetupPageMenuKeyString", AssignerRegularity.String, 4);
			lvl3.AddControl("Evratix.Uf1.LargeDisplay.StringArray1");
		}

		/// <summary>
		/// Twenty-two controls, which match by order the 22 functions in
		/// BuildStaticAssignmentsFunctionGroups. For example, position 3 (LayerSelect) pairs with
		/// LedOnId, and positions 6 to 9 (TopZoneOn for Strings 1 to 4) pair with four LedOnId
		/// entries.
		/// </summary>
		private void BuildStaticAssignmentsControlGroups(ControlGroup parentGroup, int tileRegular)
		{
			var parentControlGroup = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls.Static", AssignerRegularity.Tile, tileRegular);
			parentGroup.AddControlGroup(parentControlGroup);

			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TopMode");
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.MidZoneMode");
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.LayerSelect");
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.MeterPluginMode");
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.ConvertTopStringsUpperCase");
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.String, 1);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.String, 2);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.String, 3);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.String, 4);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.String, 1);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.String, 2);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.String, 3);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.String, 4);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.String, 1);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.String, 2);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.String, 3);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.String, 4);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.String, 1);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.String, 2);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.String, 3);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.String, 4);
			parentControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected1");
		}

		/// <summary>
		/// Collects 42 controls (16 encoder and bar controls, 2 page switches, 24 from the loop).
		/// The function side gives this group a blank function group with a null name.
		/// </summary>
		private void BuildUnusedControlsControlGroup(ControlGroup parent, int tileRegular)
		{
			var unusedControlGroup = new ControlGroup("Uf1Tile.LayerSetup.LargeScreen.Controls.Unused", AssignerRegularity.Tile, tileRegular);
			parent.AddControlGroup(unusedControlGroup);

			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Switch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Position");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Touch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Switch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Position");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Touch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Switch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Position");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Touch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Switch");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Position");
			unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Touch");
			unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.String, 1);
			unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.String, 2);
			unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.String, 3);
			unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.String, 4);

			unusedControlGroup.AddControl("Evratix.Uf1.General.PrevPageSwitch");
			unusedControlGroup.AddControl("Evratix.Uf1.General.NextPageSwitch");

			// Eight passes at three names each add 24 controls. For example, i = 3 adds
			// StringArray3, StringArraySelected3 and StringArrayActive3.
			for (var i = 1; i <= 8; ++i)
			{
				unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray" + i);
				unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected" + i);
				unusedControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive" + i);
			}
		}

		/// <summary>
		/// Creates the ModeSetup group with a blank "LayerSwap" slot. It is not attached to a
		/// parent, and the SetupOrModeSwap swapper refers to it by name. It then builds one
		/// per-layer subtree for each UfLayer regular.
		/// </summary>
		private void BuildModeSetupFunctionGroups(int tileRegular)
		{
			new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup", AssignerRegularity.Tile, tileRegular)
				.AddBlankFunctionGroup("LayerSwap");
			foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.UfLayer))
			{
				BuildModeSetupFunctionPerLayerGroups(layerRegular, tileRegular);
			}
		}

		/// <summary>
		/// The per-layer group name is the ModeSetup name plus LayerString(layerRegular). Its blank
		/// "DawOrBlankSwap" slot is filled by that layer's ModeSetupSwapperCtrl with either the
		/// blank group or the Hui or Mcu group built next.
		/// </summary>
		private void BuildModeSetupFunctionPerLayerGroups(int layerRegular, int tileRegular)
		{
			new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup" + UfUtils.LayerString(layerRegular),
				AssignerRegularity.Tile, tileRegular).AddBlankFunctionGroup("DawOrBlankSwap");
			BuildDawAndPluginModeSetupFunctionGroups(layerRegular, tileRegular);
		}

		/// <summary>
		/// Each group holds nine functions that pair with the nine layer-setup controls. Positions
		/// 1 to 4 drive the key switches, and positions 5 to 8 repeat the same functions for the
		/// String 1 to 4 key legends. The ninth supplies the "Mode Setup" text for the string
		/// array.
		/// </summary>
		private void BuildDawAndPluginModeSetupFunctionGroups(int layerRegular, int tileRegular)
		{
			// The suffix from LayerString must match the one BuildSelectionFunctions appends when
			// it names this group as a swap target.
			var huiModeGroup = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup.Hui" + UfUtils.LayerString(layerRegular), AssignerRegularity.Tile, tileRegular);
			huiModeGroup.AddFunction("HuiNormalMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiFadersOnVPotsMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiPluginMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiMeterPluginMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiNormalMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiFadersOnVPotsMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiPluginMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("HuiMeterPluginMode", AssignerRegularity.UfLayer, layerRegular);
			huiModeGroup.AddFunction("Uf1ModeSetupText");
			var mcuModeGroup =
				new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup.Mcu" + UfUtils.LayerString(layerRegular), AssignerRegularity.Tile, tileRegular);
			mcuModeGroup.AddFunction("McuNormalMode", AssignerRegularity.UfLayer, layerRegular);
			mcuModeGroup.AddFunction("McuFadersOnVPotsMode", AssignerRegularity.UfLayer, layerRegular);
			mcuModeGroup.AddFunction("McuMeterPluginMode", AssignerRegularity.UfLayer, layerRegular);
			// Only three MCU modes are assigned, so the fourth key and its legend (position 8) get
			// NoFunctionId. This keeps the group at nine positions.
			mcuModeGroup.AddFunction(NoFunctionId);
			mcuModeGroup.AddFunction("McuNormalMode", AssignerRegularity.UfLayer, layerRegular);
			mcuModeGroup.AddFunction("McuFadersOnVPotsMode", AssignerRegularity.UfLayer, layerRegular);
			mcuModeGroup.AddFunction("McuMeterPluginMode", AssignerRegularity.UfLayer, layerRegular);
			mcuModeGroup.AddFunction(NoFunctionId);
			mcuModeGroup.AddFunction("Uf1ModeSetupText");
		}

		/// <summary>
		/// All three groups are fixed to Tile regular 1, which matches
		/// GetFunctionGroupSpecifiers(AssignerRegularity.Tile, 1) in BuildSelectionFunctions. The
		/// tileRegular argument is used only for KeyboardIdDismiss.
		/// </summary>
		private void BuildLayerSetupFunctionGroups(int tileRegular)
		{
			var tileLayer1 = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.LayerSetup", AssignerRegularity.Tile, 1);
			var groupLayer1 = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.LayerSetup.SubGroup", AssignerRegularity.Tile, 1);
			tileLayer1.AddFunctionGroup(groupLayer1);

			// This name is the target the SetupOrModeSwap swapper looks up. Any change here must
			// be matched in BuildSelectionFunctions.
			var parentGroup = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.LayerSetup.Subgroup.SubGroup", AssignerRegularity.Tile, 1);
			groupLayer1.AddFunctionGroup(parentGroup);

			parentGroup.AddFunction("Uf1SelectLayer1IfValid"); // Trigger to select Layer 1, if it's a valid layer.
			parentGroup.AddFunction("Uf1SelectLayer2IfValid"); // Trigger to select Layer 2, if it's a valid layer.
			parentGroup.AddFunction("Uf1SelectLayer3IfValid"); // Trigger to select  Layer 3, if it's a valid layer.
			// Takes the fourth key slot. The same function fills the fourth legend slot at
			// position 8, so three layer keys plus the dismisser cover all four keys.
			parentGroup.AddFunction("KeyboardIdDismiss", AssignerRegularity.Tile, tileRegular); // Keyboard ID Dismisser
			parentGroup.AddFunction("Uf1SelectLayer1IfValid.Info"); // Info to LED control Layer 1, if it's a valid layer.
			parentGroup.AddFunction("Uf1SelectLayer2IfValid.Info"); // Info to LED control Layer 2, if it's a valid layer.
			parentGroup.AddFunction("Uf1SelectLayer3IfValid.Info"); // Info to LED control  Layer 3, if it's a valid layer.
			parentGroup.AddFunction("KeyboardIdDismiss", AssignerRegularity.Tile, tileRegular); // Keyboard ID Dismisser
			parentGroup.AddFunction("Uf1LayerSetupText"); // 'Layer Setup'
		}

		/// <summary>
		/// Twenty-two functions line up by position with BuildStaticAssignmentsControlGroups.
		/// Positions 10 to 13 send the low-zone mode text to LowZoneMode for Strings 1 to 4.
		/// </summary>
		private void BuildStaticAssignmentsFunctionGroups(FunctionGroup parentGroup, int tileRegular)
		{
			var staticGroup = new FunctionGroup("Uf1Tile.LayerSetup.LargeScreen.Functions.Static", AssignerRegularity.Tile, tileRegular);
			parentGroup.AddFunctionGroup(staticGroup);

			staticGroup.AddFunction("LCDTopModeTextMode");			// Top Mode Text		--> Control
			staticGroup.AddFunction("MidZoneModeSelect");			// Mid Zone Mode Text	--> Control
			staticGroup.AddFunction(LedOnId);			            // Layer Select			--> Control
			staticGroup.AddFunction(LedOffId);			            // Meter Plugin Mode	--> Control
			staticGroup.AddFunction(LedOffId);			            // ConvertToUpperCase	--> Control
			staticGroup.AddFunction(LedOnId);			            // handle top Zone On	--> Control
			staticGroup.AddFunction(LedOnId);			            // handle top Zone On	--> Control
			staticGroup.AddFunction(LedOnId);			            // handle top Zone On	--> Control
			staticGroup.AddFunction(LedOnId);			            // handle top Zone On	--> Control
			staticGroup.AddFunction("LCDLowZoneModeText");			// handle low Zone mode String	--> Control
			staticGroup.AddFunction("LCDLowZoneModeText");			// handle low Zone mode String 	--> Control
			staticGroup.AddFunction("LCDLowZoneModeText");			// handle low Zone mode String 	--> Control
			staticGroup.AddFunction("LCDLowZoneModeText");			// handle low Zone mode String 	--> Control
			// Positions 14 to 17 feed the first legend line to TopString for Strings 1 to 4.
			// Positions 18 to 21 feed the second line to LowString. Both lines come from the
			// UfTileLegendSplitter outputs created in BuildHelperFunctions.
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.FirstLine",		// UF1 Setup Page Key Label1 
				AssignerRegularity.String, 1);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.FirstLine",		// UF1 Setup Page Key Label1 
				AssignerRegularity.String, 2);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.FirstLine",		// UF1 Setup Page Key Label1 
				AssignerRegularity.String, 3);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.FirstLine",		// UF1 Setup Page Key Label1 
				AssignerRegularity.String, 4);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.SecondLine",		// UF1 Setup Page Key Label2 
				AssignerRegularity.String, 1);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.SecondLine",		// UF1 Setup Page Key Label2 
				AssignerRegularity.String, 2);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.SecondLine",		// UF1 Setup Page Key Label2 
				AssignerRegularity.String, 3);
			staticGroup.AddFunction("Uf1SetupPageMenuKeyString.SecondLine",		// UF1 Setup Page Key Label2 
				AssignerRegularity.String, 4);
			// Position 22, paired with StringArraySelected1.
			staticGroup.AddFunction(LedOffId);
		} // BuildStaticAssignmentsFunctionGroups

		/// <summary>
		/// A blank group with a null name, so none of the 42 unused controls receives a function.
		/// </summary>
		private void BuildUnusedControlsFunctionGroup(FunctionGroup parent, int tileRegular)
		{
			parent.AddBlankFunctionGroup(null);
		}

		protected override void BuildHelperFunctions()
		{
			// Combines Uf1LayerSelectModeActive with Tile-1 VPotModeSetupActive under a global id.
			// InputToFirstFunction sends incoming input to the first listed function,
			// Uf1LayerSelectModeActive.
			new OrSwitchFunction("Uf1LayerSetupOrModeSetupActive", AssignerRegularity.Global, 0, 0,
				new[] { "LMSU", "LAYER OR MODE SETUP" },
				new[] {new FunctionId("Uf1LayerSelectModeActive"), new FunctionId("VPotModeSetupActive", AssignerRegularity.Tile, 1)},
				OrSwitchFunction.SwitchInputBehaviour.InputToFirstFunction);

			// One splitter for each String regular. Each reads Uf1SetupPageMenuKeyString at that
			// index and produces the FirstLine and SecondLine functions that the static group
			// assigns at positions 14 to 21.
			foreach (var index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.String))
				new UfTileLegendSplitter("Uf1SetupPageMenuKeyString", "Uf1SetupPageMenuKeyString.FirstLine", "Uf1SetupPageMenuKeyString.SecondLine",
					AssignerRegularity.String, index, 0, 9, 13);

			// Global read-only texts used as the ninth function in the LayerSetup group (Layer
			// Setup) and in the Hui and Mcu groups (Mode Setup).
			new ReadonlyStringAssignerFunction("Uf1LayerSetupText", AssignerRegularity.Global, 0, 0, "Layer Setup");
			new ReadonlyStringAssignerFunction("Uf1ModeSetupText", AssignerRegularity.Global, 0, 0, "Mode Setup");
		}

		protected override void BuildSelectionFunctions()
		{
			// Specifiers for Tile regular 1 only. They are reused by every swapper below and match
			// the Tile 1 regular the LayerSetup groups were built with.
			var allTileSpecifiers = GetFunctionGroupSpecifiers(AssignerRegularity.Tile, 1);
			// The ModeSetup entry carries no FunctionId. The LayerSetup entry is tied to
			// Uf1LayerSelectModeActive, the same function the OR switch in BuildHelperFunctions
			// forwards input to.
			var setupOrModeSwapperGroups = new List<LedDrivenGroupSwapper.FunctionDetails>
			{
				new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup"),
				new LedDrivenGroupSwapper.FunctionDetails
					(new FunctionId("Uf1LayerSelectModeActive"), "Uf1Tile.LayerSetup.LargeScreen.Functions.LayerSetup"),
			};
			// Fills the "SetupOrModeSwap" blank slot that BuildLayerSetupFunctionGroups left under
			// the Functions root. Both names must match exactly.
			new LedDrivenGroupSwapper("SetupOrModeSwapperCtrl", "Uf1Tile.LayerSetup.LargeScreen.Functions", "SetupOrModeSwap",
				allTileSpecifiers.ToArray(), setupOrModeSwapperGroups.ToArray());

			// Builds one swapper per UfLayer regular, iterated in the same way as
			// BuildModeSetupFunctionGroups. Every target name built here therefore has a group
			// created for the same layer.
			foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.UfLayer))
			{
				var layerString = UfUtils.LayerString(layerRegular);
				// Three candidates for the layer's slot: the blank function group with no driving
				// function, the Hui group driven by LayerOptionIsHui, and the Mcu group driven by
				// LayerOptionIsMcu, each for this layer.
				var modeSetupSwapperGroups = new List<LedDrivenGroupSwapper.FunctionDetails>
				{
					new LedDrivenGroupSwapper.FunctionDetails(null, FunctionGroup.BlankFunctionGroupId.Name, FunctionGroup.BlankFunctionGroupId.GetFunctionGroupSpecifier()),
					new LedDrivenGroupSwapper.FunctionDetails
						(new FunctionId("LayerOptionIsHui", AssignerRegularity.UfLayer, layerRegular),
						"Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup.Hui" + layerString),
					new LedDrivenGroupSwapper.FunctionDetails
						(new FunctionId("LayerOptionIsMcu", AssignerRegularity.UfLayer, layerRegular),
						"Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup.Mcu" + layerString),
				};
				// Every per-layer swapper shares the name "ModeSetupSwapperCtrl". They differ only
				// by the layer-suffixed group whose "DawOrBlankSwap" slot they fill.
				new LedDrivenGroupSwapper("ModeSetupSwapperCtrl", "Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup" + layerString,
					"DawOrBlankSwap", allTileSpecifiers.ToArray(), modeSetupSwapperGroups.ToArray());
			}
		}
	}
}
