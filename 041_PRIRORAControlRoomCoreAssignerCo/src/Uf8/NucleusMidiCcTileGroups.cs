/*
 * Builds the assigner layout for MIDI CC mode on each Tile1 tile. Control groups name the physical
 * display, encoder, fader, soft-key and navigation controls. Function groups say what those
 * controls do for each layer, bank and flip state. Helper objects shorten strip legends and drive
 * select-key colours, and swappers exchange function groups at run time. Each control list and the
 * function list built for it are kept at the same count and in the same order. Groups, functions
 * and swappers refer to each other only through name strings built from the same pieces, so those
 * names must agree across all four build methods.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf8
{
	/// <summary>
	/// Overrides the four GroupBuilder build steps and keeps no instance state. Every link between
	/// the steps is a name string; only the static trace source is shared.
	/// </summary>
	public class NucleusMidiCcTileGroups : GroupBuilder
	{
		#region Overrides of GroupBuilder

		/// <summary>
		/// Builds a tree for each Tile1 regular: LogitonixTile.MidiCc.Controls, then one .Layer
		/// child holding a .NonFaderArea branch and a .FaderArea branch. On the control side there
		/// is one .Layer group per tile, whereas BuildFunctionGroups makes one function group per
		/// MidiCcLayerAssign1 layer.
		/// </summary>
		protected override void BuildControlGroups()
		{
			BuildOneToOneAssignmentControlGroups();
			foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Tile1))
			{
				var midiCcControlGroup = new ControlGroup(
					"LogitonixTile.MidiCc.Controls",
					AssignerRegularity.Tile1,
					tile);
				// The name is derived from the parent, so the strip controls end up in
				// LogitonixTile.MidiCc.Controls.Layer.FaderArea.Bank.Flip.
				var midiCcLayerGroup = new ControlGroup(
					midiCcControlGroup.Id.Name + ".Layer",
					AssignerRegularity.Tile1,
					tile);
				midiCcControlGroup.AddControlGroup(midiCcLayerGroup);
				BuildNonCentralAreaControlGroup(midiCcLayerGroup, tile);
				BuildCentralAreaControlGroup(midiCcLayerGroup, tile);
			}
		}

		/// <summary>
		/// For each Tile1 specifier from GetControlGroupSpecifiers, builds a group with one child
		/// per strip of that tile. Each strip child lists three controls: track name display, low
		/// string display and select switch. BuildOneToOneAssignmentFunctionGroups adds three
		/// functions per strip in the same order: track name adapter, label squisher and select
		/// colour.
		/// </summary>
		private void BuildOneToOneAssignmentControlGroups()
		{
			var midiCcTileIds = GetControlGroupSpecifiers(AssignerRegularity.Tile1);

			foreach (var midiCcTileId in midiCcTileIds)
			{
				var midiCcTileControlGroup = new ControlGroup(
					midiCcTileId.ToControlGroupId("LogitonixTile.MidiCc.OneToOne.Controls"));
				foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(midiCcTileId.Regular))
				{
					var stripControlGroup = new ControlGroup(
						"LogitonixTile.MidiCc.OneToOne.StripControls", 
						AssignerRegularity.PerTileStripRegularity, 
						stripRegular);
					midiCcTileControlGroup.AddControlGroup(stripControlGroup);

					stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TrackName");
					stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowString");
					stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.SelectSwitch");
				}
			}
		}

		/// <summary>
		/// Fills .NonFaderArea with fifteen controls and a nested .Bank group with ten switches.
		/// BuildNonCentralAreaFunctionGroups adds fifteen functions and ten-entry ProgramChangeBank
		/// groups in matching order. For example, SoftKey1 to SoftKey5 sit at the positions of the
		/// five bank-select functions, and Ok, Up, Down, Left and Right sit at the positions of
		/// Rec, Play, Stop, Rw and Fw.
		/// </summary>
		private void BuildNonCentralAreaControlGroup(ControlGroup parentGroup,
			int tileRegular)
		{
			var nonCentralAreaControlGroup = new ControlGroup(
				parentGroup.Id.Name + ".NonFaderArea",
				AssignerRegularity.Tile1,
				tileRegular);
			parentGroup.AddControlGroup(nonCentralAreaControlGroup);

			nonCentralAreaControlGroup.AddControl("Logitonix.DisplayTile.Display.TopMode");
			nonCentralAreaControlGroup.AddControl("Logitonix.LeftTile.Flip.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Encoder.Position");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Nav.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.VPot.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.SoftKey1.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.SoftKey2.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.SoftKey3.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.SoftKey4.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.SoftKey5.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Ok.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Up.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Down.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Left.Switch");
			nonCentralAreaControlGroup.AddControl("Logitonix.RightTile.Right.Switch");

			// The eight plugin switches come first, then PageLeft and PageRight. These ten entries
			// line up with the eight placeholders plus the previous-bank and next-bank entries of
			// each ProgramChangeBank function group.
			var localBankGroup = new ControlGroup(
				nonCentralAreaControlGroup.Id.Name + ".Bank",
				AssignerRegularity.Tile1,
				tileRegular);
			nonCentralAreaControlGroup.AddControlGroup(localBankGroup);

			localBankGroup.AddControl("Logitonix.LeftTile.Plugin1.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin2.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin3.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin4.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin5.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin6.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin7.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.Plugin8.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.PageLeft.Switch");
			localBankGroup.AddControl("Logitonix.LeftTile.PageRight.Switch");
		}

		/// <summary>
		/// Nests .FaderArea, .Bank and .Flip so the strip controls sit three levels below the layer
		/// group. On the function side, FaderArea holds a BankSwap slot and each Bank holds a
		/// FlipSwap slot, which mirrors this nesting.
		/// </summary>
		private void BuildCentralAreaControlGroup(ControlGroup parentGroup,
			int tileRegular)
		{
			var centralAreaControlGroup = new ControlGroup(
				parentGroup.Id.Name + ".FaderArea",
				AssignerRegularity.Tile1,
				tileRegular);
			parentGroup.AddControlGroup(centralAreaControlGroup);

			var localBankGroup = new ControlGroup(
				centralAreaControlGroup.Id.Name + ".Bank",
				AssignerRegularity.Tile1,
				tileRegular);
			centralAreaControlGroup.AddControlGroup(localBankGroup);

			var localFlipGroup = new ControlGroup(
							localBankGroup.Id.Name + ".Flip",
							AssignerRegularity.Tile1,
							tileRegular);
			localBankGroup.AddControlGroup(localFlipGroup);

			foreach (var stripRegular in RegularityUtils
	.GetPerStripRegularsForNucleusXTile(tileRegular))
			{
				// Maps a per-tile strip regular to its column 1 to 8, because the helper names
				// built in BuildHelperFunctions exist only for Strip1 to Strip8. For example, 5
				// gives 5, 9 gives 1, and 16 gives 16 % 8 = 0, which is turned into 8.
				int stripColumn = (stripRegular % 8 == 0) ? 8 : (stripRegular % 8);
				
				// Each strip gets fifteen controls, or sixteen when HasBackstopPfl is set. Their
				// order is the order of the per-strip entries in the NotFlipped and Flipped
				// function groups, so adding or moving one here shifts its position against both
				// of those lists.
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.TopSwitch",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopString",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopZoneOn",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Switch",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Position",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Touch",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowBarValue",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				// The squisher, select-colour and track-name adapter controls are named per column
				// and use Tile1 regularity with the tile regular, not the strip regular. This
				// matches how BuildHelperFunctions creates the squisher and adapter control for
				// each tile and strip 1 to 8.
				localFlipGroup.AddControl("Uf8MidiCcChannelLabelSquisher.Strip" +
				                          stripColumn + ".TopMidiCcFunction", AssignerRegularity.Tile1, tileRegular);
				localFlipGroup.AddControl("Uf8MidiCcChannelLabelSquisher.Strip" +
				                          stripColumn + ".BottomMidiCcFunction", AssignerRegularity.Tile1, tileRegular);				
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowZoneMode",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Uf8MidiCcSelColour.Strip" +
				                          stripColumn + "RealToLedControl", AssignerRegularity.Tile1, tileRegular);	
				
				localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Touch",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Position",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				localFlipGroup.AddControl("MidiCcTrackNameStringAdapter.Strip" + stripColumn, AssignerRegularity.Tile1,
					tileRegular);
				localFlipGroup.AddControl("Logitonix.DisplayTile.Strip.Display.FaderGainString",
					AssignerRegularity.PerTileStripRegularity, stripRegular);
				// The backstop control is optional. Both function variants add a NoFunction entry
				// under the same option, so the control and function lists stay the same length
				// either way.
				if (Options.Options.HasBackstopPfl)
				{
					localFlipGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Backstop",
						AssignerRegularity.PerTileStripRegularity, stripRegular);
				}
			}

			// The two foot switches are added once per tile, after all strips. They match the two
			// FootSwitch placeholders that end each NotFlipped and Flipped group.
			localFlipGroup.AddControl("Logitonix.EncoderTile.FootSwitchA", AssignerRegularity.Tile1,
				tileRegular);
			localFlipGroup.AddControl("Logitonix.EncoderTile.FootSwitchB", AssignerRegularity.Tile1,
				tileRegular);
		}
		
		
		/// <summary>
		/// For each tile, creates LogitonixTile.MidiCc.Functions with a blank LayerSwap slot, then
		/// one LayerN function group per MidiCcLayerAssign1 regular. The layer groups are not added
		/// to the root group here; they are reached by name through the layer swapper in
		/// BuildSelectionFunctions.
		/// </summary>
		protected override void BuildFunctionGroups()
		{
			BuildOneToOneAssignmentFunctionGroups();
			foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Tile1))
			{
				// Build function groups
				var layerSwapFunctionGroup = new FunctionGroup(
					"LogitonixTile.MidiCc.Functions",
					AssignerRegularity.Tile1,
					tile);
				layerSwapFunctionGroup.AddBlankFunctionGroup("LayerSwap");

				// Produces names such as LogitonixTile.MidiCc.Functions.Layer1, the names the
				// layer swapper selects between. The NonFaderArea and FaderArea children take the
				// same prefix.
				foreach (var midiCcLayer in AssignerRegularityHelper
					.AllRegulars(AssignerRegularity.MidiCcLayerAssign1))
				{
					var midiCcLayerFunctionGroup = new FunctionGroup(
						"LogitonixTile.MidiCc.Functions.Layer" +
						midiCcLayer,
						AssignerRegularity.Tile1,
						tile);
					BuildNonCentralAreaFunctionGroups(midiCcLayerFunctionGroup, tile, midiCcLayer);
					BuildCentralAreaFunctionGroups(midiCcLayerFunctionGroup, tile, midiCcLayer);
				}
			}
		}

		/// <summary>
		/// Mirrors BuildOneToOneAssignmentControlGroups. Each function group specifier gets eight
		/// strip groups with Strip regularity. Each strip group lists the track-name adapter,
		/// channel label squisher and select-colour functions created in BuildHelperFunctions,
		/// bound to the specifier's regularity and regular.
		/// </summary>
		private void BuildOneToOneAssignmentFunctionGroups()
		{
			var controlGroupSpecifiers = GetFunctionGroupSpecifiers(AssignerRegularity.Tile1);
			foreach (var controlGroupSpecifier in controlGroupSpecifiers)
			{
				var midiCcFunctionGroup = new FunctionGroup(
					controlGroupSpecifier.ToFunctionGroupId("LogitonixTile.MidiCc.OneToOne.Functions"));
				// Strips are fixed at 1 to 8 here, whereas the control side enumerates them from
				// RegularityUtils, so the two counts have to agree. The strip group name includes
				// the tile regular, which keeps the names of different tiles distinct.
				for (var stripRegular = 1; stripRegular <= 8; ++stripRegular)
				{
					var stripFunctionGroup = new FunctionGroup(
						"LogitonixTile.MidiCc.OneToOne.StripFunctions.Tile" + controlGroupSpecifier.Regular, 
						AssignerRegularity.Strip, 
						stripRegular);
					midiCcFunctionGroup.AddFunctionGroup(stripFunctionGroup);
					stripFunctionGroup.AddFunction(
						"MidiCcTrackNameAdapter.Strip" + stripRegular,
						controlGroupSpecifier.Regularity, 
						controlGroupSpecifier.Regular);
					stripFunctionGroup.AddFunction(
						"Uf8MidiCcChannelLabelSquisher.Strip" + stripRegular,
						controlGroupSpecifier.Regularity,
						controlGroupSpecifier.Regular);
					stripFunctionGroup.AddFunction(
						"Uf8MidiCcSelColour.Strip" + stripRegular,
						controlGroupSpecifier.Regularity, 
						controlGroupSpecifier.Regular);
				}
			}
		}

		/// <summary>
		/// Builds the layer's .NonFaderArea function list for one tile, then five ProgramChangeBank
		/// soft-key groups. Only the flip and bank-select functions are bound to the layer. The
		/// mode, scrub and transport functions use UNIT1 with regular 0, so every layer and tile
		/// names the same function.
		/// </summary>
		private void BuildNonCentralAreaFunctionGroups(FunctionGroup parentGroup,
			int tileRegular, int layerRegular)
		{
			var nonCentralAreaFunctionGroup = new FunctionGroup(
				parentGroup.Id.Name + ".NonFaderArea",
				AssignerRegularity.Tile1,
				tileRegular);
			parentGroup.AddFunctionGroup(nonCentralAreaFunctionGroup);

			nonCentralAreaFunctionGroup.AddFunction(
				"LCDTopModeTextMode", 
				AssignerRegularity.UNIT1, 
				0);
			// The flip function is per layer. The ToggleSwitchFunction with this name is created
			// in BuildSelectionFunctions, and its id also selects between the Flipped and
			// NotFlipped groups.
			nonCentralAreaFunctionGroup.AddFunction("Uf8FlipMidiCc",
				AssignerRegularity.MidiCcLayerAssign1,
				layerRegular);
			nonCentralAreaFunctionGroup.AddFunction(
				"MidiCc.JogWheelOrNavMode", 
				AssignerRegularity.UNIT1,
				0);
			nonCentralAreaFunctionGroup.AddFunction("MidiCc.TcScrub", AssignerRegularity.UNIT1,
				0);
			// NoFunction occupies the VPot switch position, which keeps the five bank selects
			// aligned with SoftKey1 to SoftKey5.
			nonCentralAreaFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);

			// These SelectUf8MidiCcKey names are the ones BuildSelectionFunctions passes to
			// RadioGroupSelectionFunctions and to the bank swappers.
			for (var bank = 1;
				bank <= 5;
				++bank)
			{
				nonCentralAreaFunctionGroup.AddFunction(
					"SelectUf8MidiCcKey.Layer" + layerRegular + ".Bank" + bank,
					AssignerRegularity.MidiCcLayerAssign1,
					layerRegular);
			}

			nonCentralAreaFunctionGroup.AddFunction("MidiCc.Rec",
				AssignerRegularity.UNIT1, 0);
			nonCentralAreaFunctionGroup.AddFunction("MidiCc.Play",
				AssignerRegularity.UNIT1, 0);
			nonCentralAreaFunctionGroup.AddFunction("MidiCc.Stop",
				AssignerRegularity.UNIT1, 0);
			nonCentralAreaFunctionGroup.AddFunction("MidiCc.Rw",
				AssignerRegularity.UNIT1, 0);
			nonCentralAreaFunctionGroup.AddFunction("MidiCc.Fw",
				AssignerRegularity.UNIT1, 0);
			
			// BankSwap is the slot named by this layer's NonFaderArea bank swappers, which choose
			// among the ProgramChangeBank groups built below.
			nonCentralAreaFunctionGroup.AddBlankFunctionGroup("BankSwap");

			for (var programChangeBank = 1; programChangeBank <= 5; ++programChangeBank)
			{
				// Program Change
				var programChangeControlAdapterGroup = new SoftKeyFunctionGroup(
					nonCentralAreaFunctionGroup.Id.Name + ".ProgramChangeBank" +
					programChangeBank, AssignerRegularity.Tile1, tileRegular);

				// Eight placeholders, indexed 1 to 8, sit at the positions of Plugin1 to Plugin8.
				// The group is handed to the program change set through RegisterFunctionReplacer.
				for (var softKey = 1; softKey <= 8; ++softKey)
				{
					programChangeControlAdapterGroup.AddPlaceholderFunction(softKey);
				}

				// The last two entries sit at the PageLeft and PageRight positions and select the
				// neighbouring bank, with NoFunction at the ends instead of wrapping round. For
				// example, bank 1 gives NoFunction then Bank2, bank 3 gives Bank2 then Bank4, and
				// bank 5 gives Bank4 then NoFunction.
				if (programChangeBank == 1)
				{
					programChangeControlAdapterGroup.AddFunction(GroupBuilder.NoFunctionId);
				}
				else
				{
					programChangeControlAdapterGroup.AddFunction(
						"SelectUf8MidiCcKey.Layer" + layerRegular + ".Bank" +
						(programChangeBank - 1),
						AssignerRegularity.MidiCcLayerAssign1,
						layerRegular);
				}

				if (programChangeBank == 5)
				{
					programChangeControlAdapterGroup.AddFunction(GroupBuilder.NoFunctionId);
				}
				else
				{
					programChangeControlAdapterGroup.AddFunction(
						"SelectUf8MidiCcKey.Layer" + layerRegular + ".Bank" + (programChangeBank + 1),
						AssignerRegularity.MidiCcLayerAssign1,
						layerRegular);
				}
				
				// The set name combines device, layer, bank and tile, so each bank of each layer
				// on each tile looks up its own ProgramChangeSet. The fader area uses the same
				// name scheme against MidiCcSetStore instead.
				var setName = MidiCcInformation.GenerateTileSetName("UF8", layerRegular, programChangeBank, tileRegular);
				var midiCcSet = Singleton<ProgramChangeSetStore>.Instance.GetProgramChangeSet(setName);
				// A missing set is logged as an error and the group is never registered, so its
				// placeholders stay as they are. The loop then moves on to the next bank.
				if (midiCcSet == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, "Failed to find ProgramChangeSet for Uf8 '" + setName + "'");
					continue;
				}
				midiCcSet.RegisterFunctionReplacer(programChangeControlAdapterGroup);
			}
		}

		/// <summary>
		/// Builds .FaderArea with a BankSwap slot. For banks 1 to 5 it adds a Bank group with a
		/// FlipSwap slot plus NotFlipped and Flipped variants. Both variants are registered with
		/// the MidiCcSet found under one name built from layer, bank and tile.
		/// </summary>
		private void BuildCentralAreaFunctionGroups(FunctionGroup parentGroup,
			int tileRegular, int layerRegular)
		{
			var centralAreaFunctionGroup = new FunctionGroup(
				parentGroup.Id.Name + ".FaderArea",
				AssignerRegularity.Tile1,
				tileRegular);
			parentGroup.AddFunctionGroup(centralAreaFunctionGroup);
			centralAreaFunctionGroup.AddBlankFunctionGroup("BankSwap");

			for (var bankNum = 1; bankNum <= 5; ++bankNum)
			{
				var bankFunctionGroup = new SoftKeyFunctionGroup(
					centralAreaFunctionGroup.Id.Name + ".Bank" + bankNum,
					AssignerRegularity.Tile1,
					tileRegular);
				
				bankFunctionGroup.AddBlankFunctionGroup("FlipSwap");
				// Per strip, NotFlipped follows the order of the .Flip control group: three
				// Switch, VPotSwitch, Encoder, NoFunction at encoder touch, Encoder, VPotSwitch,
				// Encoder, the low zone mode function, Fader, NoFunction at fader touch, then
				// three Fader.
				var nonFlippedGroup = new SoftKeyFunctionGroup(
					bankFunctionGroup.Id.Name + ".NotFlipped",
					AssignerRegularity.Tile1,
					tileRegular);
				for (var regInTile = 1; regInTile <= 8;
					++regInTile)
				{
					// Each placeholder index is the dictionary value for the control type combined
					// with regInTile, so the index depends on both the control kind and the strip
					// number 1 to 8.
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					nonFlippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					nonFlippedGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.UNIT1, 0);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					nonFlippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					nonFlippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					if (Options.Options.HasBackstopPfl)
					{
						nonFlippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					}
				}

				// The foot switch placeholders use the FootSwitch entry combined with 1 and 2.
				// They sit at the positions of FootSwitchA and FootSwitchB.
				nonFlippedGroup.AddPlaceholderFunction(
					MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1);
				nonFlippedGroup.AddPlaceholderFunction(
					MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2);
				var setName = MidiCcInformation.GenerateTileSetName("UF8", layerRegular, bankNum, tileRegular);
				var midiCcSet = Singleton<MidiCcSetStore>.Instance.GetMidiCcSet(setName);
				// A missing set is only logged here; the method still goes on to build the Flipped
				// group, which then repeats the same lookup.
				if (midiCcSet == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, "Failed to find MidiCcSet for Uf8 '" + setName + "'");
				}
				else
				{
					midiCcSet.RegisterFunctionReplacer(nonFlippedGroup);
				}

				// Uses the same layout as NotFlipped except that Encoder and Fader placeholders
				// trade places. For example, the fifth entry of each strip is Fader here and
				// Encoder in NotFlipped, and the fader-position entry becomes Encoder.
				var flippedGroup = new SoftKeyFunctionGroup(
					bankFunctionGroup.Id.Name + ".Flipped",
					AssignerRegularity.Tile1,
					tileRegular);
				for (var regInTile = 1; regInTile <= 8;
					++regInTile)
				{
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					flippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + regInTile);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + regInTile);
					flippedGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.UNIT1, 0);
					flippedGroup.AddPlaceholderFunction(
						MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					flippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					flippedGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					flippedGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					flippedGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + regInTile);
					if(Options.Options.HasBackstopPfl)
					{
						flippedGroup.AddFunction(GroupBuilder.NoFunctionId);
					}
				}
				flippedGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1);
				flippedGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2);
				setName = MidiCcInformation.GenerateTileSetName("UF8", layerRegular, bankNum, tileRegular);
				midiCcSet = Singleton<MidiCcSetStore>.Instance.GetMidiCcSet(setName);
				if (midiCcSet == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, "Failed to find MidiCcSet for Uf8 '" + setName + "'");
					// Registration is the last step of the loop body, so continue only ends the
					// current bank.
					continue;
				}
				midiCcSet.RegisterFunctionReplacer(flippedGroup);
			}
		}

		#endregion Overrides of GroupBuilder

		#region Overrides of GroupBuilder

		/// <summary>
		/// For each tile and strip 1 to 8, creates the named helpers that the groups refer to: a
		/// label squisher, a track-name adapter control and its read-only string function. It then
		/// makes one select-colour value per tile feeding eight RealToLed helpers. None of these
		/// objects is kept in a field here; the groups use them through the names given.
		/// </summary>
		protected override void BuildHelperFunctions()
		{
			// The same limit goes to the squisher and to GetBestLegend, so both legend paths use
			// one length cap.
			const int legendMaxLength = 8;
			foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Tile1))
			{
				for (var strip = 1; strip <= 8; ++strip)
				{
					// New Midi Cc Label
					new MidiCcLabelSquisher("Uf8MidiCcChannelLabelSquisher." + "Strip" +
					                        strip,
						AssignerRegularity.Tile1, tile, 0, legendMaxLength);
					var midiCcTrackStringAdapter =
						new EventAssignerControl(
							"MidiCcTrackNameStringAdapter." + "Strip" + strip,
							AssignerRegularity.Tile1,
							tile);
					var trackFaderStringFunction = new ReadonlyStringAssignerFunction(
						"MidiCcTrackNameAdapter.Strip" + strip,
						AssignerRegularity.Tile1, tile);
					// Each PrepareChanged on the adapter control is passed through GetBestLegend
					// with legendMaxLength and sent to displays through the matching
					// MidiCcTrackNameAdapter function. The handler captures locals declared inside
					// the loop body, so each strip's handler uses its own function.
					midiCcTrackStringAdapter.PrepareChanged += (_, e) =>
					{
						trackFaderStringFunction.SendToDisplays(new TextValueEventArgs(
							TileControlAdaptors.MidiCcLabelSquisher.GetBestLegend(e,
								legendMaxLength)));
					};
				}
				// One select-colour value per tile, fixed at 0 and shown as cyan, is the source
				// for every strip's RealToLed.
				var midiCcSelColour =
					new ReadonlyRealAssignerFunction(
						"DefaultMidiCcSelKeyColourFunction",
						AssignerRegularity.Tile1, tile, 0, DisplayAs.DA_CYAN, 0d, 0d, 0d);
				for (var strip = 1; strip <= 8; ++strip)
				{
					// The only mapped value, 0.0, and the last argument both give
					// LedValueEventArgs.On.
					new RealToLed(midiCcSelColour.Id, 
						"Uf8MidiCcSelColour.Strip" +
						strip, new[] {"MSCl", "MidiCc Select Colour"},
						new SortedDictionary<double, LedValueEventArgs>
						{
							{0.0, LedValueEventArgs.On},
						}, LedValueEventArgs.On);
				}
			}
		}

		#endregion Overrides of GroupBuilder

		#region Overrides of GroupBuilder

		/// <summary>
		/// Creates the run-time swappers. Each tile gets a layer swapper. Each layer gets a flip
		/// swapper for every tile and bank, plus bank swappers for the NonFaderArea and FaderArea
		/// of every tile. Every group name used here must match a name built in
		/// BuildFunctionGroups.
		/// </summary>
		protected override void BuildSelectionFunctions()
		{
			// Layer Select functions
			foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Tile1))
			{
				// Fills the LayerSwap slot of the tile's LogitonixTile.MidiCc.Functions group with
				// Layer1, Layer2 or Layer3 according to the SelectLayer functions. Exactly three
				// layers are listed, independent of the MidiCcLayerAssign1 range used to build the
				// layer groups.
				new LedDrivenGroupSwapper(
					"Uf8MidiCcLayerSelected.Tile" + tile,
					"LogitonixTile.MidiCc.Functions",
					"LayerSwap",
					new[]
					{
						new FunctionGroupSpecifier(AssignerRegularity.Tile1, tile),
					},
					new[]
					{
						new LedDrivenGroupSwapper.FunctionDetails(
							new FunctionId("SelectLayer1",
								AssignerRegularity.UNIT1, 0),
							"LogitonixTile.MidiCc.Functions.Layer1", null),
						new LedDrivenGroupSwapper.FunctionDetails(
							new FunctionId("SelectLayer2",
								AssignerRegularity.UNIT1, 0),
							"LogitonixTile.MidiCc.Functions.Layer2", null),
						new LedDrivenGroupSwapper.FunctionDetails(
							new FunctionId("SelectLayer3",
								AssignerRegularity.UNIT1, 0),
							"LogitonixTile.MidiCc.Functions.Layer3", null)
					});
			}

			// Flip builder
			foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MidiCcLayerAssign1))
			{
				// The variable tile here runs over MidiCcLayerAssign1 regulars, so it is the layer
				// number in every name below. The flip toggle is created once per layer and used
				// for all tiles.
				var flipFunction = new ToggleSwitchFunction(
					"Uf8FlipMidiCc",
					AssignerRegularity.MidiCcLayerAssign1,
					tile);
				foreach (var tileIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Tile1))
				{
					for (int bank = 1; bank <= 5; ++bank)
					{
						// The first detail has no function and names NotFlipped; the second is
						// tied to the flip toggle and names Flipped. For example, layer 2, tile 1,
						// bank 3 gives swapper Uf8MidiCcFlip.Tile1.Layer2.Bank3 over
						// LogitonixTile.MidiCc.Functions.Layer2.FaderArea.Bank3.
						var functionDetails = new[]
						{
							new LedDrivenGroupSwapper.FunctionDetails(
								null, 
								$"LogitonixTile.MidiCc.Functions.Layer{tile}.FaderArea.Bank{bank}.NotFlipped", 
								null),
							new LedDrivenGroupSwapper.FunctionDetails(
								flipFunction.Id,
								$"LogitonixTile.MidiCc.Functions.Layer{tile}.FaderArea.Bank{bank}.Flipped",
								null),
						};
						new LedDrivenGroupSwapper(
							"Uf8MidiCcFlip.Tile" + tileIndex + ".Layer" + tile + ".Bank" + bank,
							new[] { $"LogitonixTile.MidiCc.Functions.Layer{tile}.FaderArea.Bank{bank}" },
							new[] { "FlipSwap" },
							new[]
							{
								new FunctionGroupSpecifier(
									AssignerRegularity.Tile1, 
									tileIndex),
							},
							functionDetails);
					}
				}

				// Three parallel lists with one entry per bank 1 to 5. The first holds radio
				// details for the first tile's NonFaderArea. The other two hold swapper details
				// keyed by the same SelectUf8MidiCcKey ids: one for the other tiles' NonFaderArea,
				// one for every tile's FaderArea.
				var functionDetail = new List<RadioGroupSelectionFunctions.FunctionDetails>();
				var funcDetails = new List<LedDrivenGroupSwapper.FunctionDetails>();
				var funcDetails2 = new List<LedDrivenGroupSwapper.FunctionDetails>();
				for (int bank = 1;
					bank <= 5;
					++bank)
				{
					functionDetail.Add(new RadioGroupSelectionFunctions.FunctionDetails(
						"SelectUf8MidiCcKey.Layer" + tile + ".Bank" + bank,
						new[] { "Uf8S" },
						"LogitonixTile.MidiCc.Functions.Layer" + tile + ".NonFaderArea.ProgramChangeBank" + bank));
					funcDetails.Add(new LedDrivenGroupSwapper.FunctionDetails(
						new FunctionId("SelectUf8MidiCcKey.Layer" + tile + ".Bank" + bank,
							AssignerRegularity.MidiCcLayerAssign1, tile), // Change hard key press function based on Layers
						"LogitonixTile.MidiCc.Functions.Layer" + tile + ".NonFaderArea.ProgramChangeBank" + bank, null));
					funcDetails2.Add(new LedDrivenGroupSwapper.FunctionDetails(
						new FunctionId("SelectUf8MidiCcKey.Layer" + tile + ".Bank" + bank,
							AssignerRegularity.MidiCcLayerAssign1, tile), // Change hard key press function based on Layers
						"LogitonixTile.MidiCc.Functions.Layer" + tile + ".FaderArea.Bank" + bank, null));
				}
				// Build functions to swap all tiles in layer -> has to be tiles due to both controls groups
				foreach (var tileIndex in AssignerRegularityHelper
					.AllRegulars(AssignerRegularity.Tile1))
				{
					// Only the lowest Tile1 regular gets RadioGroupSelectionFunctions, which
					// receives the select names and the Uf8S label. The other tiles get
					// LedDrivenGroupSwapper keyed by FunctionIds with those same names, so every
					// tile follows the same SelectUf8MidiCcKey functions.
					if (tileIndex == AssignerRegularityHelper.Min(AssignerRegularity.Tile1))
					{
						new RadioGroupSelectionFunctions(AssignerRegularity.MidiCcLayerAssign1, tile, 0,
								"LogitonixTile.MidiCc.Functions.Layer" + tile + ".NonFaderArea", "BankSwap",
								new[]
								{
									new FunctionGroupSpecifier(
										AssignerRegularity.Tile1,
										tileIndex)
								},
								functionDetail.ToArray());
					}
					else
					{
						new LedDrivenGroupSwapper("NucleusXMidiCcNonCentralAreaBankSwapper.Layer" + tile + ".Tile" +
						                          tileIndex,
						"LogitonixTile.MidiCc.Functions.Layer" + tile + ".NonFaderArea",
						"BankSwap",
						new[]
						{
							new FunctionGroupSpecifier(
								AssignerRegularity.Tile1,
								tileIndex)
						},
							funcDetails.ToArray());
					}
					// Every tile, the first included, gets a FaderArea bank swapper driven by the
					// same select functions as the program change banks.
					new LedDrivenGroupSwapper("NucleusXMidiCcCentralAreaBankSwapper.Layer" + tile + ".Tile" +
					                          tileIndex,
							"LogitonixTile.MidiCc.Functions.Layer" + tile + ".FaderArea",
							"BankSwap",
							new[]
							{
								new FunctionGroupSpecifier(
									AssignerRegularity.Tile1,
									tileIndex)
							},
							funcDetails2.ToArray());
				}

				// The swappers received copies made by ToArray, so clearing these lists leaves
				// them unchanged; fresh lists are declared at the start of the next layer.
				funcDetails.Clear();
				funcDetails2.Clear();
				functionDetail.Clear();
			}
		}

		#endregion Overrides of GroupBuilder

		/// <summary>
		/// Reports missing ProgramChangeSet and MidiCcSet lookups; with SourceLevels.Information it
		/// passes Information and more severe events.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = 
			new SeverityTraceSource(nameof(NucleusMidiCcTileGroups), SourceLevels.Information);
	}
}
