using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui;
using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.ViewModels.PluginMixer;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 041's assigner configuration as the program uses it: the plugin mixer GUI's channel strip
    /// slot groups join the slot's view model controls to the plugin in that slot, and the MIDI CC
    /// layer's functions speak plain MIDI on their DAW port.
    /// </summary>
    public class AssignerConfigTests
    {
        private static readonly TimeSpan s_timeout = TimeSpan.FromSeconds(5);
        private const AssignerRegularity NativeChannelStrip = AssignerRegularity.PerNativeChannelStripPlugin;

        /// <summary>
        /// What the program's plugin mixer GUI manager (040) keeps: the channel strip groups, made
        /// once per process (they add their terminal commands).
        /// </summary>
        private static readonly Lazy<ChannelStripAssignerGroups> s_channelStripGroups = new Lazy<ChannelStripAssignerGroups>(() =>
        {
            _ = TestAssigner.Instance;
            Singleton<NotificationManager>.Instance.SetViewModelVersion(1);
            return new ChannelStripAssignerGroups();
        });

        private static readonly object s_slotsLock = new object();
        private static readonly Dictionary<int, ChannelStripPluginViewModel> s_slotViewModels = new Dictionary<int, ChannelStripPluginViewModel>();

        /// <summary>
        /// The view model of a channel strip slot, made under the plugin mixer's path and scope as
        /// 024's ChannelStripSlotViewModels makes it when a slot order arrives.
        /// </summary>
        private static ChannelStripPluginViewModel SlotViewModel(int slot)
        {
            lock (s_slotsLock)
            {
                if (!s_slotViewModels.TryGetValue(slot, out var viewModel))
                {
                    var slotViewModel = new ChannelStripSlotViewModel("ChannelStripSlot", new VmPath("DataRoot.PluginMixer"), slot,
                        PRIRORA.ControlRoomCore.Constants.ControlRoomConstants.ValidChannelStripPluginRegularities);
                    slotViewModel.BuildPluginViewModels(new PRIRORA.AssignerLib.Helpers.ControlIdBuilder("DataRoot.PluginMixer", AssignerRegularity.PerPluginMixerChannelStripSlot));
                    viewModel = (ChannelStripPluginViewModel)slotViewModel.GetAllPluginViewModels().Single();
                    s_slotViewModels.Add(slot, viewModel);
                }
                return viewModel;
            }
        }

        [Fact]
        public void APluginMixerSlotsViewModelControls_AreJoinedToThePluginInThatSlot()
        {
            var groups = s_channelStripGroups.Value;
            // Two native channel strip plugins of the DAW, as the plugin part (016) makes their
            // functions: the bypass of instances 21 and 22.
            var bypass21 = new ToggleSwitchFunction("Bypass", NativeChannelStrip, 21, 0);
            var bypass22 = new ToggleSwitchFunction("Bypass", NativeChannelStrip, 22, 0);
            var slot1 = SlotViewModel(1);
            var slot2 = SlotViewModel(2);

            // The DAW host's slot order: instance 22 in the first slot, 21 in the second.
            groups.HandlePluginSlotOrderChanged(new List<RegularAndRegularity>
            {
                new RegularAndRegularity(NativeChannelStrip, 22),
                new RegularAndRegularity(NativeChannelStrip, 21),
            });

            // Pressing the first slot's bypass on the GUI toggles instance 22's bypass, whose LED
            // the slot then shows; the second slot still shows instance 21, which is not bypassed.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                slot1.Bypass.SendPressRelease();
                return slot1.Bypass.BoolLedState.GetValue();
            }, s_timeout));
            Assert.Equal(LedValueEventArgs.On, bypass22.LastDisplayedValue);
            Assert.NotEqual(LedValueEventArgs.On, bypass21.LastDisplayedValue);
            Assert.False(slot2.Bypass.BoolLedState.GetValue());
        }

        [Fact]
        public void MidiCcFunctions_SendTheirValueAsACcOnTheLayersPort_AndShowTheDawsValue()
        {
            DawTestRig rig = DawTestRig.Instance;
            _ = TestMementoFileStorageProvider.Instance;
            // A port of a layer set to MIDI CC runs no DAW protocol: it carries plain MIDI.
            const int port = 3;
            rig.SetPortDawType(port, DawType.None, false);
            new MidiCcFunctions("AssignerConfigTests.MidiCc7.MidiChannel2", port, 7, 2);
            var fader = new EventAssignerControl(new ControlId("AssignerConfigTests.Fader", AssignerRegularity.Midi, port));
            Assigner.TheAssigner.AssignById(fader, new FunctionId("AssignerConfigTests.MidiCc7.MidiChannel2.Real", AssignerRegularity.Midi, port));
            var shown = new List<ValueEventArgs>();
            fader.DisplayChanged += (sender, e) => { lock (shown) shown.Add(e); };
            rig.TakeSent(port);

            // CC 7 on MIDI channel 2 (status 0xB1) with the fader's value.
            fader.Send(new RealValueEventArgs(100));
            Assert.Equal(new byte[] { 0xB1, 7, 100 }, rig.TakeSent(port));

            // The DAW moving CC 7 of channel 2 moves the fader's function; channel 1's CC 7 does not.
            lock (shown) shown.Clear();
            rig.FromDaw(port, 0xB0, 7, 50);
            rig.FromDaw(port, 0xB1, 7, 32);
            lock (shown)
            {
                Assert.Equal(32, Assert.IsType<RealValueEventArgs>(Assert.Single(shown)).RealValueAsInt);
            }
        }

        [Fact]
        public void AProgramChangePatchSwitch_SendsItsBankSubBankAndProgramOnTheLayersPort()
        {
            DawTestRig rig = DawTestRig.Instance;
            _ = TestMementoFileStorageProvider.Instance;
            const int port = 4;
            rig.SetPortDawType(port, DawType.None, false);
            new ProgramChangeFunctions(900, port, 1, 0, 0, 0);
            var setBank = new EventAssignerControl(new ControlId("AssignerConfigTests.PatchBank", AssignerRegularity.Midi, port));
            var setProgram = new EventAssignerControl(new ControlId("AssignerConfigTests.PatchProgram", AssignerRegularity.Midi, port));
            var patchKey = new EventAssignerControl(new ControlId("AssignerConfigTests.PatchKey", AssignerRegularity.Midi, port));
            Assigner.TheAssigner.AssignById(setBank, new FunctionId("ProgramChange900.Bank", AssignerRegularity.Midi, port));
            Assigner.TheAssigner.AssignById(setProgram, new FunctionId("ProgramChange900.ProgramChangeValue", AssignerRegularity.Midi, port));
            Assigner.TheAssigner.AssignById(patchKey, new FunctionId("ProgramChange900.Switch", AssignerRegularity.Midi, port));

            // Editing the patch stores it; the patch key sends it.
            setBank.Send(new IntValueEventArgs(2));
            setProgram.Send(new IntValueEventArgs(200));
            rig.TakeSent(port);
            patchKey.Send(SwitchValueEventArgs.Press);

            // Bank select MSB (CC 0) 2, LSB (CC 32) 0, then program 127, the top of its list.
            Assert.Equal(new byte[] { 0xB0, 0, 2, 0xB0, 32, 0, 0xC0, 127 }, rig.TakeSent(port));
        }

        [Fact]
        public void AShorterSlotOrder_LeavesTheSlotsPastItsEndBlank()
        {
            var groups = s_channelStripGroups.Value;
            var bypass31 = new ToggleSwitchFunction("Bypass", NativeChannelStrip, 31, 0);
            var bypass32 = new ToggleSwitchFunction("Bypass", NativeChannelStrip, 32, 0);
            var slot1 = SlotViewModel(1);
            var slot2 = SlotViewModel(2);
            groups.HandlePluginSlotOrderChanged(new List<RegularAndRegularity>
            {
                new RegularAndRegularity(NativeChannelStrip, 31),
                new RegularAndRegularity(NativeChannelStrip, 32),
            });
            Assert.True(SpinWait.SpinUntil(() => { slot2.Bypass.SendPressRelease(); return slot2.Bypass.BoolLedState.GetValue(); }, s_timeout));

            // Instance 32 goes: the second slot is blanked, so its bypass no longer reaches it.
            groups.HandlePluginSlotOrderChanged(new List<RegularAndRegularity> { new RegularAndRegularity(NativeChannelStrip, 31) });
            Assert.True(SpinWait.SpinUntil(() => !slot2.Bypass.BoolLedState.GetValue(), s_timeout));
            // Presses the first wait sent before its LED answered may still be on their way.
            Thread.Sleep(100);
            var bypass32Shown = bypass32.LastDisplayedValue;
            slot2.Bypass.SendPressRelease();
            Thread.Sleep(100);
            Assert.Equal(bypass32Shown, bypass32.LastDisplayedValue);
        }

        [Fact]
        public void TheActivePresetStaysConfirmedWhenThePresetListChanges()
        {
            var browser = new PresetDirectoryTreeBrowser(HostedPluginType.ChannelStrip, 3, 20);
            bool confirmed = false;
            browser.CurrentBrowseStateChanged += (sender, e) => confirmed = e.ConfirmFlag;

            browser.SetNewXmlDirectoryTreeData("<PRESET_LIST SelectedPresetFile=\"a.xps\"><PRIRORA_PRESET PresetName=\"A\" PresetFile=\"a.xps\"/></PRESET_LIST>");
            Assert.True(confirmed);

            // A preset is added; the active one is still a.xps.
            browser.SetNewXmlDirectoryTreeData("<PRESET_LIST SelectedPresetFile=\"a.xps\"><PRIRORA_PRESET PresetName=\"A\" PresetFile=\"a.xps\"/><PRIRORA_PRESET PresetName=\"B\" PresetFile=\"b.xps\"/></PRESET_LIST>");
            Assert.True(confirmed);
        }

        [Fact]
        public void ASelectedPluginScrollerTakesMoveFunctionsBeforeItsFirstPrepare()
        {
            _ = TestAssigner.Instance;
            var scroller = new SelectedPluginScroller("AssignerConfigTests.ScrollSelected", "AssignerConfigTests.SelectionList", 3,
                AssignerRegularity.PerConsole, 4, HostedPluginType.ChannelStrip, "AssignerConfigTests.SelectedPlugin");

            scroller.AddSelectedPluginMoveFunctions("AssignerConfigTests.MoveUp", "AssignerConfigTests.MoveDown");
        }

        [Fact]
        public void AnOrSwitchUsingTheLastInput_SendsPressesToItsLastSwitchOnly()
        {
            _ = TestAssigner.Instance;
            // As the plugin controller's In key: lit while the strip is out (bypass on) or its EQ
            // is out; a press switches the EQ.
            var bypass = new ToggleSwitchFunction("AssignerConfigTests.Bypass", AssignerRegularity.PerConsole, 3, 0);
            var eqIn = new ToggleSwitchFunction("AssignerConfigTests.EqIn", AssignerRegularity.PerConsole, 3, 0, null, true);
            var inKey = new OrSwitchFunction("AssignerConfigTests.OutOrEqOut", AssignerRegularity.PerConsole, 3, 0, new[] { "In" },
                new[] { bypass.Id, eqIn.Id }, OrSwitchFunction.SwitchInputBehaviour.UseLast, desiredStates: new[] { true, false });
            var key = new EventAssignerControl(new ControlId("AssignerConfigTests.InKey", AssignerRegularity.PerConsole, 3));
            Assigner.TheAssigner.AssignById(key, inKey.Id);

            key.Send(SwitchValueEventArgs.Press);

            Assert.True(SpinWait.SpinUntil(() => Equals(LedValueEventArgs.Off, eqIn.LastDisplayedValue), s_timeout));
            Assert.Equal(LedValueEventArgs.Off, bypass.LastDisplayedValue);
            Assert.Equal(LedValueEventArgs.On, inKey.LastDisplayedValue);
        }

        [Fact]
        public void TheUf1MasterStripScroller_KeepsItsSelectionInsideItsRange()
        {
            _ = TestAssigner.Instance;
            var scroller = new Uf1MasterStripScrollerFunction("AssignerConfigTests.MasterStripScroller", 2, new[] { "Scr" }, 3, 6, 8, AssignerRegularity.PerDawChan);
            var selection = new EventAssignerControl(new ControlId("AssignerConfigTests.MasterStripSelection", AssignerRegularity.MasterStripChannel, 2));
            Assigner.TheAssigner.AssignById(selection, scroller.Id);

            selection.Send(new ScrollValueEventArgs(2));
            Assert.Equal(5, scroller.LastSelectedRegular);
            selection.Send(new ScrollValueEventArgs(7));
            Assert.Equal(6, scroller.LastSelectedRegular);
            selection.Send(new ScrollValueEventArgs(-20));
            Assert.Equal(3, scroller.LastSelectedRegular);
        }

        [Fact]
        public void TheUf1DawMessageReceiverKeepsTheDawsSelectionMadeWhileNoMessageIsPending()
        {
            _ = TestAssigner.Instance;
            var dawSelection = new ReadonlyIntListAssignerFunction("PerDawSelectedDawChannels", AssignerRegularity.Daw, 3, 0, null);
            using (var receiver = new PendingDawMessageReceiver(3, new DawSelectedChannelsListPublisher(3, null)))
            {
                Assert.True(SpinWait.SpinUntil(() => dawSelection.NumControls > 0, s_timeout));
                dawSelection.SendValue(new List<int> { 4 });

                Assert.Equal(new[] { 4 }, receiver.CurrentDawSelections);
            }
        }

        /// <summary>
        /// 041's UF1 meter plugin screen helpers, built once: they stay in the test process.
        /// </summary>
        private sealed class MeterPluginHelpers : Uf1MeterPluginTileGroups
        {
            private static readonly Lazy<MeterPluginHelpers> s_built = new Lazy<MeterPluginHelpers>(() =>
            {
                var helpers = new MeterPluginHelpers();
                helpers.BuildHelperFunctions();
                return helpers;
            });

            public static void BuildOnce() => _ = s_built.Value;
        }

        [Fact]
        public void TheUf1MeterBackOrFineKeyIsFineAdjustWhileThePresetsAreClosed()
        {
            _ = TestAssigner.Instance;
            int tile = Uf1MeterPluginTileGroups.Uf1TileRegular;
            var fine = new List<SwitchEventType>();
            new EventSwitchAssignerFunction("Momentary.EncoderFineAdjust", AssignerRegularity.CpUf1Tile, tile, 0, (f, e) => fine.Add(e.SwitchValue));
            MeterPluginHelpers.BuildOnce();
            var key = new EventAssignerControl(new ControlId("AssignerConfigTests.MeterBackOrFineKey", AssignerRegularity.CpUf1Tile, tile));
            Assigner.TheAssigner.AssignById(key, new FunctionId("PresetsMenuBackOrFine", AssignerRegularity.CpUf1Tile, tile));

            Assert.True(SpinWait.SpinUntil(() => { key.Send(SwitchValueEventArgs.Press); return fine.Contains(SwitchEventType.Press); }, s_timeout));
        }
    }
}
