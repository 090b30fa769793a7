/*
 * Builds, for one DAW control MIDI port, the per-channel switch function groups and the mode
 * groups that combine them. Each per-port builder walks the channel regulars returned for the port
 * and adds one function per channel to every group it creates, so those groups line up entry by
 * entry. The selection manager builders then assemble mode groups from three children each. They
 * name those children by FunctionGroupId with the same name, RouterMidiNode regularity and port,
 * so the strings must match the names used by the per-port builders. A static, lazily built group
 * of LCD test entries is shared by every parent it is added to.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Creates five groups for the port that can fill the selection slot of a mode group:
        /// normal selection, channel-mode selection, record arm, zero fader and a blank. All five
        /// are filled in one loop, so index i in every group refers to the same channel regular.
        /// </summary>
        private void BuildPerPortCommonSelectionSwitchFunctionGroups(int portRegular)
        {
            var normalSelectionFunctionGroup = new FunctionGroup("NormalSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var normalChannelModeSelectionFunctionGroup = new FunctionGroup("NormalChannelModeSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var recordArmFunctionGroup = new FunctionGroup("RecordArmFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            var zeroFaderAllFunctionGroup = new FunctionGroup("ZeroFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var blankSelectionFunctionGroup = new FunctionGroup("BlankSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            // The channel regulars come from the port; if the sequence is empty, the groups are
            // created with no entries.
            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                // Each switch is given by its function id, the Switch regularity, the channel
                // regular and a trailing 0; every four-argument AddFunction call in this file
                // passes 0 there.
                normalSelectionFunctionGroup.AddFunction("DawSel", AssignerRegularity.Switch, regular, 0);
                normalChannelModeSelectionFunctionGroup.AddFunction("Channel.DawSel.DblPressRejectSwitch",
                    AssignerRegularity.Switch, regular, 0);
                recordArmFunctionGroup.AddFunction("RecReady", AssignerRegularity.Switch, regular, 0);
                zeroFaderAllFunctionGroup.AddFunction("SingleOrSelFaderToZeroSwitch", AssignerRegularity.Switch,
                    regular, 0);
                // The blank group gets NoFunctionId once per channel rather than staying empty, so
                // it keeps the same length as the other selection groups built in this loop.
                blankSelectionFunctionGroup.AddFunction(NoFunctionId);
            }
        }

        /// <summary>
        /// Creates six groups for the port, most of which the "Hui." mode groups below refer to by
        /// name; like the common builder, each gets one switch per channel in a single loop.
        /// </summary>
        private void BuildPerPortHuiSelectionSwitchFunctionGroups(int portRegular)
        {
            var autoSelectionFunctionGroup = new FunctionGroup("AutoSelectionFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            var selectAllFunctionGroup = new FunctionGroup("SelectAllFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            var recArmAllFunctionGroup = new FunctionGroup("RecArmAllFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            // The "Hui." prefix keeps this name apart from the common ZeroFaderFunctions group,
            // though both hold SingleOrSelFaderToZeroSwitch per channel; Hui.ZeroModeFunctions
            // refers to this one.
            var zeroAllFaderFunctionGroup = new FunctionGroup("Hui.ZeroFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            // The group name is ZeroAllFaderFunctions even though the variable is called
            // clearAllFaderFunctionGroup; Hui.RecAutoModeFunctions refers to it by that name, so a
            // rename must change both places.
            var clearAllFaderFunctionGroup = new FunctionGroup("ZeroAllFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var pluginInsertFunctionGroup = new FunctionGroup("PluginInsertFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                autoSelectionFunctionGroup.AddFunction("SetAutoStateSwitch", AssignerRegularity.Switch,
                    regular, 0);
                selectAllFunctionGroup.AddFunction("SelectAllSwitch", AssignerRegularity.Switch, regular, 0);
                recArmAllFunctionGroup.AddFunction("RecReadyAllSwitch", AssignerRegularity.Switch, regular, 0);
                zeroAllFaderFunctionGroup.AddFunction("SingleOrSelFaderToZeroSwitch", AssignerRegularity.Switch,
                    regular, 0);
                clearAllFaderFunctionGroup.AddFunction("AllFaderToZeroSwitch", AssignerRegularity.Switch, regular, 0);
                pluginInsertFunctionGroup.AddFunction("Insert.SinglePressSwitch", AssignerRegularity.Switch, regular,
                    0);
            }
        }

        /// <summary>
        /// Creates four groups for the port, three of which the "Mcu." mode groups refer to by
        /// name, again with one entry per channel.
        /// </summary>
        private void BuildPerPortMcuSelectionSwitchFunctionGroups(int portRegular)
        {
            var blankAutoSelectionFunctionGroup = new FunctionGroup("BlankAutoSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var clearOverloadsFunctionGroup = new FunctionGroup("ClearAllOverloadsFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            var disarmAllTracksFunctionGroup = new FunctionGroup("DisarmAllTracksFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            // Named with the "Mcu." prefix so it differs from ZeroFaderFunctions and
            // Hui.ZeroFaderFunctions on the same port; Mcu.ZeroModeFunctions refers to it by this
            // name.
            var zeroAllFaderFunctionGroup = new FunctionGroup("Mcu.ZeroFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                // Filled with NoFunctionId per channel so it matches the other groups from this
                // loop in length.
                blankAutoSelectionFunctionGroup.AddFunction(NoFunctionId);
                clearOverloadsFunctionGroup.AddFunction("ClearAllMeterOverloadsSwitch", AssignerRegularity.Switch,
                    regular, 0);
                disarmAllTracksFunctionGroup.AddFunction("DisarmAllTracksSwitch", AssignerRegularity.Switch,
                    regular, 0);
                zeroAllFaderFunctionGroup.AddFunction("DawSel", AssignerRegularity.Switch,
                    regular, 0);
            }
        }

        /// <summary>
        /// Builds a normal group and a clear group, each with one switch per channel. The normal
        /// group fills the second slot of most mode groups, and the "Hui." and "Mcu." Clear mode
        /// groups use the clear one.
        /// </summary>
        private void BuildPerPortMuteSwitchFunctionGroups(int portRegular)
        {
            var normalMuteFunctionGroup = new FunctionGroup("NormalMuteFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            var clearMuteFunctionGroup = new FunctionGroup("ClearMuteFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                normalMuteFunctionGroup.AddFunction("Mute", AssignerRegularity.Switch, regular, 0);
                clearMuteFunctionGroup.AddFunction("MuteClearSwitch", AssignerRegularity.Switch, regular, 0);
            }
        }

        /// <summary>
        /// Same shape as the mute builder, producing NormalSoloFunctions and ClearSoloFunctions for
        /// the port; these fill the third slot of the mode groups.
        /// </summary>
        private void BuildPerPortSoloSwitchFunctionGroups(int portRegular)
        {
            var normalSoloFunctionGroup = new FunctionGroup("NormalSoloFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            var clearSoloFunctionGroup = new FunctionGroup("ClearSoloFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                normalSoloFunctionGroup.AddFunction("Solo", AssignerRegularity.Switch, regular, 0);
                clearSoloFunctionGroup.AddFunction("SoloClearSwitch", AssignerRegularity.Switch, regular, 0);
            }
        }

        /// <summary>
        /// Builds nine "Hui." mode groups, each with three children in the same order: a
        /// selection-slot group, a mute group and a solo group. Most modes differ only in the first
        /// child. Hui.ClearModeFunctions also swaps mute and solo for their clear groups. For
        /// example, Hui.RecModeFunctions pairs RecordArmFunctions with NormalMuteFunctions and
        /// NormalSoloFunctions, each resolved by name for this same port.
        /// </summary>
        private void BuildProToolsHuiSelectionManagerFunctionGroups(int portRegular)
        {
            var normalModeFunctionGroup = new FunctionGroup("Hui.NormalModeFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var recModeFunctionGroup =
                new FunctionGroup("Hui.RecModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("RecordArmFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var autoModeFunctionGroup =
                new FunctionGroup("Hui.AutoModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            autoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("AutoSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            autoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            autoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var recAutoModeFunctionGroup =
                new FunctionGroup("Hui.RecAutoModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            // Rec-auto mode takes the group named ZeroAllFaderFunctions, whose entries are
            // AllFaderToZeroSwitch, not the SingleOrSelFaderToZeroSwitch groups used by the zero
            // modes.
            recAutoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ZeroAllFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recAutoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recAutoModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var clearModeFunctionGroup =
                new FunctionGroup("Hui.ClearModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("SelectAllFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ClearMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ClearSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var allModeFunctionGroup =
                new FunctionGroup("Hui.AllModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("RecArmAllFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var zeroModeFunctionGroup =
                new FunctionGroup("Hui.ZeroModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("Hui.ZeroFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var pluginModeFunctionGroup =
                new FunctionGroup("Hui.PluginModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            // Plugin mode has no selection group for its first slot, so a blank group named
            // SelKeyFunctions is added in its place. This keeps mute and solo in the second and
            // third positions, as in every other mode here.
            pluginModeFunctionGroup.AddBlankFunctionGroup("SelKeyFunctions");

            pluginModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            pluginModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var channelModeFunctionGroup = new FunctionGroup("Hui.ChannelModeFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            // Channel mode uses the channel-mode selection group, whose entries are
            // Channel.DawSel.DblPressRejectSwitch rather than the plain DawSel of normal mode.
            channelModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalChannelModeSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            channelModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            channelModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));
        }

        /// <summary>
        /// Builds five "Mcu." mode groups with the same three-slot layout as the "Hui." ones.
        /// Normal and Rec modes reuse the common selection and record-arm groups. Clear, All and
        /// Zero modes take their first child from the groups built by
        /// BuildPerPortMcuSelectionSwitchFunctionGroups.
        /// </summary>
        private void BuildLogicProMcuSelectionManagerFunctionGroups(int portRegular)
        {
            var normalModeFunctionGroup = new FunctionGroup("Mcu.NormalModeFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSelectionFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            normalModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var recModeFunctionGroup =
                new FunctionGroup("Mcu.RecModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("RecordArmFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            recModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var clearModeFunctionGroup = new FunctionGroup("Mcu.ClearModeFunctions", AssignerRegularity.RouterMidiNode,
                portRegular);

            // Clear mode pairs ClearAllOverloadsFunctions with the clear mute and clear solo
            // groups, so every slot in this mode uses a clear switch.
            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ClearAllOverloadsFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ClearMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            clearModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("ClearSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var allModeFunctionGroup =
                new FunctionGroup("Mcu.AllModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            // All mode uses DisarmAllTracksFunctions here, whereas the "Hui." All mode uses
            // RecArmAllFunctions in the same slot.
            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("DisarmAllTracksFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            allModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            var zeroModeFunctionGroup =
                new FunctionGroup("Mcu.ZeroModeFunctions", AssignerRegularity.RouterMidiNode, portRegular);

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("Mcu.ZeroFaderFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalMuteFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));

            zeroModeFunctionGroup.AddFunctionGroup(new FunctionGroupId("NormalSoloFunctions",
                AssignerRegularity.RouterMidiNode, portRegular));
        }

        /// <summary>
        /// Builds a group for the port out of three child groups, each taken from
        /// GetNoFunctionGroup(8). This matches the three-slot layout of the mode groups with no
        /// functions in any slot.
        /// </summary>
        private void BuildBlankStripSwitchFunctions(int portRegular)
        {
            var blankStripSwitchFunctionGroup = new FunctionGroup("BlankStripSwitchFunctions",
                AssignerRegularity.RouterMidiNode, portRegular);

            blankStripSwitchFunctionGroup.AddFunctionGroup(GetNoFunctionGroup(8));

            blankStripSwitchFunctionGroup.AddFunctionGroup(GetNoFunctionGroup(8));

            blankStripSwitchFunctionGroup.AddFunctionGroup(GetNoFunctionGroup(8));
        }

        /// <summary>
        /// Adds the shared non-test-mode LCD group to the given parent and builds it on the first
        /// call. The group is held in a static field, so every parent, across all instances,
        /// receives the same object, and a change made to it through one parent is seen by all of
        /// them.
        /// </summary>
        private void BuildNonTestModeTileTestLcdFunctionGroups(FunctionGroup parentFuncGroup)
        {
            if (s_nonTestModeTileTestLcdFunctionGroup == null)
            {
                // Uses DiscreteInfo regularity with both trailing arguments set to 0, so the group
                // is not tied to any port.
                s_nonTestModeTileTestLcdFunctionGroup = new FunctionGroup("TileLcdTestModeFunctions.NonTestMode",
                    AssignerRegularity.DiscreteInfo, 0, 0);
                s_nonTestModeTileTestLcdFunctionGroup.AddFunction(LedOffId);
                // One leading LedOffId, then eight blocks of one LedOffId followed by six
                // NoFunctionId entries, giving 1 + 8 × 7 = 57 entries in all.
                for (var i = 0; i < 8; i++)
                {
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(LedOffId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                    s_nonTestModeTileTestLcdFunctionGroup.AddFunction(NoFunctionId);
                }
            }

            // Runs on every call, including the first, so a parent passed in on a later call gets
            // the cached group without it being rebuilt.
            parentFuncGroup.AddFunctionGroup(s_nonTestModeTileTestLcdFunctionGroup);
        }
    }
}
