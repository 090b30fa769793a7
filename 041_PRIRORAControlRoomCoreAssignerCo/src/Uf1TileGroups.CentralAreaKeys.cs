/*
 * Builds the Uf1 tile's central-area, paging, bank, cursor and primary transport key layouts as
 * trees of FunctionGroup objects. Each group or function is tagged with an AssignerRegularity and
 * a key: the tile number for InterfaceRelated, the layer number for P7 and the virtual MIDI port
 * for VirtualMidiPort. Each builder changes its content by LayerOption, mostly splitting Hui-based
 * options from the rest. Functions take slots in insertion order, so NoFunctionId fills the
 * positions a layer option leaves empty. Two instance fields keep state between calls: a
 * Prirora-mode cursor group built once, and a per-port cache of transport groups.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;


namespace PRIRORA.ControlRoomCore.AssignerConfig
{
	public partial class Uf1TileGroups : GroupBuilder
	{
		private FunctionGroup BuildCentralAreaFunctionGroups(LayerOption layerOption, int layerRegular, int tileRegular, int port)
		{
			// The sub-group names below use this suffix, which carries the layer option but not
			// the layer number, so they are the same for every layer that shares an option.
			string layerOptionString = UfUtils.LayerOptionString(layerOption);
			// The top-level group is keyed by tile, while the name suffix from
			// LayerLayerOptionString carries both the layer number and the option.
			FunctionGroup centralAreaFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
				AssignerRegularity.InterfaceRelated,
				tileRegular
				);

			// The encoder mode switch and the later central-area functions are keyed by the layer
			// (UfLayer regularity), while the encoder setup and assign groups are keyed by the virtual
			// MIDI port.
			centralAreaFunctionGroup.AddFunction(LayerOptionEx.IsHuiBased(layerOption) ? "HuiChannelEncoderMode.Switch" : "McuChannelEncoderMode.Switch",
					AssignerRegularity.P7,
					layerRegular,
					0);

			// mcu channel encoder setup
			centralAreaFunctionGroup.AddBlankFunctionGroup("ChannelEncoderSetupOrAssign");
			// The setup group and its sub group are both keyed by the virtual MIDI port, not by
			// the layer.
			FunctionGroup channelEncoderSetupAreaFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.CentralArea.ChannelEncoderSetup" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
					AssignerRegularity.VirtualMidiPort,
					port);
			FunctionGroup subChannelEncoderSetupAreaFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.CentralArea.ChannelEncoderSetup.SubGroup" + layerOptionString,
					AssignerRegularity.VirtualMidiPort,
					port);
			channelEncoderSetupAreaFunctionGroup.AddFunctionGroup(subChannelEncoderSetupAreaFunctionGroup);

			// The list scroller gets the first slot and NoFunctionId the second, so the sub group
			// always holds two entries.
			subChannelEncoderSetupAreaFunctionGroup.AddFunction(LayerOptionEx.IsHuiBased(layerOption) ? "HuiChannelEncoderMode.ListScroller" : "McuChannelEncoderMode.ListScroller",
					AssignerRegularity.P7,
					layerRegular,
					0);
			subChannelEncoderSetupAreaFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);

			// mcu channel encoder assign
			FunctionGroup channelEncoderAssignBaseFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
				AssignerRegularity.VirtualMidiPort,
				port);
			// A named blank group is reserved inside the assign base before the per-mode groups
			// are built.
			channelEncoderAssignBaseFunctionGroup.AddBlankFunctionGroup("ChannelEncoderAssignMode");

			// Each assign-mode group below holds one function followed by NoFunctionId, which
			// gives every mode the same two-slot shape.
			FunctionGroup channelEncoderAssignChanFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Chan" + layerOptionString,
				AssignerRegularity.VirtualMidiPort,
				port);
			channelEncoderAssignChanFunctionGroup.AddFunction("EncoderChanScroll");
			channelEncoderAssignChanFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);

			FunctionGroup channelEncoderAssignChanSelectFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.ChanSelect" + layerOptionString,
				AssignerRegularity.VirtualMidiPort,
				port
				);
			// This scroller is keyed by DawPhysical with the DAW that the mapper derives from the
			// port, not by the port itself.
			channelEncoderAssignChanSelectFunctionGroup.AddFunction("Uf1MasterStripSelectedChannel.Scroller", AssignerRegularity.DawPhysical, Daw.LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(port), 0);
			channelEncoderAssignChanSelectFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);

			FunctionGroup channelEncoderAssignNavFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Nav" + layerOptionString,
					AssignerRegularity.VirtualMidiPort,
					port);
			channelEncoderAssignNavFunctionGroup.AddFunction("NavModeEncoder");
			channelEncoderAssignNavFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
			if (LayerOptionEx.IsHuiBased(layerOption))
			{
				// Only Hui-based options build a Nudge mode group; other options have no timeline
				// nudge entry.
				FunctionGroup channelEncoderAssignNudgeFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Nudge" + layerOptionString,
					AssignerRegularity.VirtualMidiPort,
					port);

				channelEncoderAssignNudgeFunctionGroup.AddFunction("EncoderTimelineNudgeScroll");
				channelEncoderAssignNudgeFunctionGroup.AddFunction(NoFunctionId);
			}

			FunctionGroup channelEncoderAssignFocusFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Focus" + layerOptionString,
				AssignerRegularity.VirtualMidiPort,
				port);
			// Focus and Volume use KeyListener regularity with key 0, so they are bound to neither
			// the port nor the layer.
			channelEncoderAssignFocusFunctionGroup.AddFunction("MouseScrollAssignerFunction", AssignerRegularity.KeyListener, 0, 0);
			channelEncoderAssignFocusFunctionGroup.AddFunction(NoFunctionId);

			FunctionGroup channelEncoderAssignVolumeFunctionGroup = new FunctionGroup(
				"Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Volume" + layerOptionString,
				AssignerRegularity.VirtualMidiPort,
				port);
			channelEncoderAssignVolumeFunctionGroup.AddFunction("MediaKeyVolumeAssignerFunction", AssignerRegularity.KeyListener, 0, 0);
			channelEncoderAssignVolumeFunctionGroup.AddFunction(NoFunctionId);

			if (LayerOptionEx.IsHuiBased(layerOption))
			{
				// Both branches add exactly two entries in the same order, so the cycle-modes slot
				// and the config-page slot keep the same positions for Hui and MCU options.
				centralAreaFunctionGroup.AddFunction("HuiCycleModes", AssignerRegularity.P7, layerRegular, 0);
				centralAreaFunctionGroup.AddFunction("ShowVPotModeConfigPage", AssignerRegularity.P7, layerRegular, 0);
			}
			else
			{
				centralAreaFunctionGroup.AddFunction("McuCycleModes", AssignerRegularity.P7, layerRegular, 0);
				centralAreaFunctionGroup.AddFunction("ShowVPotModeConfigPage", AssignerRegularity.P7, layerRegular, 0);
			}

			centralAreaFunctionGroup.AddFunction("FiveToEightSwitch", AssignerRegularity.P7, layerRegular, 0);
			// Bank down and up are keyed by the port, unlike the layer-keyed P7 entries before
			// them.
			centralAreaFunctionGroup.AddFunction("BankDown", AssignerRegularity.VirtualMidiPort, port, 0);
			centralAreaFunctionGroup.AddFunction("BankUp", AssignerRegularity.VirtualMidiPort, port, 0);

			// Both branches add exactly two entries. Hc, Hui, TcMix, A and B fill the first slot
			// with TcScrub, and every other option leaves it empty, so JogWheel lands in the same
			// second slot that NavModeEncoderOrJogWheel uses.
			if ((layerOption == LayerOption.Hc) || (layerOption == LayerOption.Hui) || (layerOption == LayerOption.TcMix) || (layerOption == LayerOption.A) || (layerOption == LayerOption.B))
			{
				centralAreaFunctionGroup.AddFunction("TcScrub", AssignerRegularity.VirtualMidiPort, port, 0);
				centralAreaFunctionGroup.AddFunction("NavModeEncoderOrJogWheel", AssignerRegularity.VirtualMidiPort, port, 0);
			}
			else
			{
				centralAreaFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
				centralAreaFunctionGroup.AddFunction("JogWheel", AssignerRegularity.VirtualMidiPort, port, 0);
			}

			return centralAreaFunctionGroup;
		}

		/// <summary>
		/// Returns nothing; its result is what it attaches to parentGroup.
		/// </summary>
		private void BuildPageKeysFunctionGroups(FunctionGroup parentGroup, LayerOption layerOption, int layerRegular, int tileRegular, int port)
		{
			FunctionGroup pagingKeysFunctionGroup = new FunctionGroup(
				"Uf1Tile.LargeScreen.Functions.PagingKeys" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
				AssignerRegularity.InterfaceRelated,
				tileRegular);

			// For Hui-based options the parent gets a blank placeholder named
			// HuiPagingKeysOrPlugin; only the else branch attaches pagingKeysFunctionGroup to the
			// parent.
			if (LayerOptionEx.IsHuiBased(layerOption))
			{
				parentGroup.AddBlankFunctionGroup("HuiPagingKeysOrPlugin");
				FunctionGroup pluginPagingKeysFunctionGroup = new FunctionGroup(
					"Uf1Tile.LargeScreen.Functions.PluginPagingKeys" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
					AssignerRegularity.InterfaceRelated,
					tileRegular);

				FunctionGroup subPluginPagingKeysFunctionGroup = new FunctionGroup(
					"Uf1Tile.LargeScreen.Functions.PluginPagingKeys.SubGroup" + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
					AssignerRegularity.InterfaceRelated,
					tileRegular);

				pluginPagingKeysFunctionGroup.AddFunctionGroup(subPluginPagingKeysFunctionGroup);
				// Scroll down is added before scroll up, so down takes the first slot.
				subPluginPagingKeysFunctionGroup.AddFunction("HuiPluginEditorScrollDown", AssignerRegularity.VirtualMidiPort, port);
				subPluginPagingKeysFunctionGroup.AddFunction("HuiPluginEditorScrollUp", AssignerRegularity.VirtualMidiPort, port);
			}
			else
			{
				parentGroup.AddFunctionGroup(pagingKeysFunctionGroup);
			}

			// The blank soft-key swap group is added to pagingKeysFunctionGroup on both branches.
			pagingKeysFunctionGroup.AddBlankFunctionGroup("SoftKeyPagingSwap");

			// bank keys
			for (int i = 1; i <= 10; ++i)
			{
				// Each of banks 1 to 10 gets a group whose two slots select its neighbours. For
				// example, i = 5 yields Bank4 then Bank6, while i = 1 yields NoFunctionId then
				// Bank2.
				FunctionGroup selectForBankKeyFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.CentralArea.Bank" + i.ToString() + UfUtils.LayerLayerOptionString(layerRegular, layerOption),
					AssignerRegularity.InterfaceRelated,
					tileRegular);

				int bankPrevious = i - 1;
				int bankNext = i + 1;

				// the first bank has no previous bank and the last has no next one, an empty function keeps the packing
				if (i == 1)
					selectForBankKeyFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
				else
					selectForBankKeyFunctionGroup.AddFunction("SelectUf1SoftKey.Bank" + bankPrevious.ToString() + UfUtils.LayerLayerOptionString(layerRegular, layerOption));

				if (i == 10)
					selectForBankKeyFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
				else
					selectForBankKeyFunctionGroup.AddFunction("SelectUf1SoftKey.Bank" + bankNext.ToString() + UfUtils.LayerLayerOptionString(layerRegular, layerOption));
			}
		}

		/// <summary>
		/// Returns a port-keyed navigation group. Its first entry and its cursor layout depend on
		/// whether the option is plain Hui.
		/// </summary>
		private FunctionGroup BuildCursorKeysFunctionGroup(LayerOption layerOption, int layerRegular, int tileRegular, int port)
		{
			FunctionGroup navFunctionGroup = new FunctionGroup(
					"Uf1Tile.Functions.Cursor" + UfUtils.LayerOptionString(layerOption),
					AssignerRegularity.VirtualMidiPort,
					port);

			// Only plain Hui gets Prirora-mode navigation; other Hui-based options take the
			// generic branch.
			if (layerOption == LayerOption.Hui)
			{
				// The Prirora-mode switch is keyed by the layer, while the rest of the navigation
				// is keyed by the port.
				navFunctionGroup.AddFunction("HuiNavPriroraMode", AssignerRegularity.P7, layerRegular, 0);
				// In this branch the nav group receives a blank NavCursorArrow placeholder rather
				// than cursorKeysNormalFunctionGroup itself.
				navFunctionGroup.AddBlankFunctionGroup("NavCursorArrow");
				FunctionGroup cursorKeysNormalFunctionGroup = new FunctionGroup(
						"Uf1NavCursorArrowFunctions.Normal" + UfUtils.LayerOptionString(layerOption) + ".HuiMode",
						AssignerRegularity.VirtualMidiPort,
						port);
				cursorKeysNormalFunctionGroup.AddFunction("CursorUp");
				cursorKeysNormalFunctionGroup.AddFunction("CursorDown");
				cursorKeysNormalFunctionGroup.AddFunction("CursorLeft");
				cursorKeysNormalFunctionGroup.AddFunction("CursorRight");

				// prirora mode special group
				if (m_priroraModeHuiNavigationCursorArrowFunctionGroup == null)
				{
					// This group is created only on the first Hui call and stored in the field;
					// later Hui calls reuse it. It is GuiGlobal with key 0, so it does not depend
					// on the port or the layer.
					FunctionGroup priroraModeHuiNavigationCursorArrowFunctionGroup = new FunctionGroup(
							"Uf1NavCursorArrowFunctions.Normal" + UfUtils.LayerOptionString(layerOption) + ".PriroraMode",
							AssignerRegularity.GuiGlobal,
							0);

					priroraModeHuiNavigationCursorArrowFunctionGroup.AddFunction("PRIRORAHuiUp");
					priroraModeHuiNavigationCursorArrowFunctionGroup.AddFunction("PRIRORAHuiDown");
					priroraModeHuiNavigationCursorArrowFunctionGroup.AddFunction("PRIRORAHuiLeft");
					priroraModeHuiNavigationCursorArrowFunctionGroup.AddFunction("PRIRORAHuiRight");
					m_priroraModeHuiNavigationCursorArrowFunctionGroup = priroraModeHuiNavigationCursorArrowFunctionGroup;
				}
			}
			else
			{
				// The Cl option puts LaunchClip into the slot where every other non-Hui option has
				// Zoom.
				if (layerOption != LayerOption.Cl)
					navFunctionGroup.AddFunction("Zoom");
				else
					navFunctionGroup.AddFunction("LaunchClip");

				FunctionGroup cursorKeysNormalFunctionGroup = new FunctionGroup(
						"Uf1NavCursorArrowFunctions" + UfUtils.LayerOptionString(layerOption),
						AssignerRegularity.VirtualMidiPort,
						port);
				// Unlike the Hui branch, this branch nests the cursor group directly under the nav
				// group.
				navFunctionGroup.AddFunctionGroup(cursorKeysNormalFunctionGroup);
				cursorKeysNormalFunctionGroup.AddFunction("CursorUp");
				cursorKeysNormalFunctionGroup.AddFunction("CursorDown");
				cursorKeysNormalFunctionGroup.AddFunction("CursorLeft");
				cursorKeysNormalFunctionGroup.AddFunction("CursorRight");
			}

			return navFunctionGroup;
		}

		/// <summary>
		/// Returns one transport group per port, cached in m_portPrimaryTransportFunctionGroups.
		/// The result depends only on port, so two calls with port 3 but different layers get the
		/// same instance.
		/// </summary>
		private FunctionGroup BuildPrimaryTransportKeysFunctionGroup(LayerOption layerOption, int layerRegular, int tileRegular, int port)
		{
			FunctionGroup primaryTransportFunctionGroups;

			// On a cache miss the group is built and stored. Every port's group has the same name
			// and is told apart only by its VirtualMidiPort key.
			if (!m_portPrimaryTransportFunctionGroups.TryGetValue(port, out primaryTransportFunctionGroups))
			{
				primaryTransportFunctionGroups = new FunctionGroup(
					"Uf1.PrimaryTransportKeys",
					AssignerRegularity.VirtualMidiPort,
					port);

				// The insertion order Rw, Fw, Stop, Play, Rec fixes the slot of each transport
				// key.
				primaryTransportFunctionGroups.AddFunction("Uf1TransportMaster.Rw");
				primaryTransportFunctionGroups.AddFunction("Uf1TransportMaster.Fw");
				primaryTransportFunctionGroups.AddFunction("Uf1TransportMaster.Stop");
				primaryTransportFunctionGroups.AddFunction("Uf1TransportMaster.Play");
				primaryTransportFunctionGroups.AddFunction("Uf1TransportMaster.Rec");
				m_portPrimaryTransportFunctionGroups.Add(port, primaryTransportFunctionGroups);
			}

			return primaryTransportFunctionGroups;
		}
	}
}
