/*
 * Checks the control room view model tree from both ends. One end is a GUI-side link client that
 * finds a core connection manager through its UDP announcement and then reads, sets and invokes by
 * path. The other end is a set of assigner functions, joined to the tree's controls, that queue
 * what they receive and push values back with SendToDisplays. The tree, the assigner's assignments
 * and the tile information function live in static lazies, so they and their last values are
 * shared by all tests in the process. Each test opens its own GUI. A control must exist in the
 * tree before AssignById joins a function to it, so the lazies and tests touch DataRoot first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.ViewModels;
using PRIRORA.ControlRoomCore.ViewModels.PluginMixer;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;
using ProtoBuf;
using SoftwarePlatform = PRIRORA.TalbeVik.SoftwarePlatform;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A function that keeps every value its controls send, under the id given.
    /// </summary>
    internal sealed class GuiBoundFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Only passes the id to the base with DisplayAs.Switch. Values queue only when Input is
        /// called for this function.
        /// </summary>
        public GuiBoundFunction(FunctionId id) : base(id, DisplayAs.Switch)
        {
        }

        /// <summary>
        /// A blocking collection lets Next wait for a value added on another thread. Its default
        /// backing queue hands values out in the order they were added.
        /// </summary>
        public BlockingCollection<ValueEventArgs> Inputs { get; } = new BlockingCollection<ValueEventArgs>();

        public T Next<T>() where T : ValueEventArgs
        {
            // Waits up to five seconds and fails the test with this message if nothing arrives.
            // The value is taken out of the queue before its type is checked, so a wrong value is
            // consumed.
            Assert.True(Inputs.TryTake(out var input, TimeSpan.FromSeconds(5)), "No value reached the function");
            // Assert.IsType needs the exact type T, not a derived one.
            return Assert.IsType<T>(input);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Records the value without passing it to the base, so the function only observes.
            Inputs.Add(e);
        }
    }

    /// <summary>
    /// The view model tree as the program creates it (CreateDataRoot), seen from a GUI connected
    /// through a core connection.
    /// </summary>
    public class ViewModelTreeTests
    {
        /// <summary>
        /// Runs once, before the class is first used. A platform already chosen in the process is
        /// left as it is.
        /// </summary>
        static ViewModelTreeTests()
        {
            // As the program's start does: the notification manager's version mapper needs it.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.Unset)
            {
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Linux);
            }
        }

        /// <summary>
        /// Its controls stay with the assigner, so the tree is made once per process, as the
        /// program makes it.
        /// </summary>
        private static readonly Lazy<ControlRoomViewModel> s_dataRoot = new Lazy<ControlRoomViewModel>(() =>
        {
            // Touching the instance first makes sure the assigner exists before the view models
            // create their controls.
            _ = TestAssigner.Instance;
            // Set before the tree is constructed, so its properties are made under version 1.
            Singleton<NotificationManager>.Instance.SetViewModelVersion(1);
            var dataRoot = new ControlRoomViewModel();
            // Registration under the DataRoot path comes before Load; the first test checks the
            // resulting control ids.
            dataRoot.RegisterElements(new VmPath(ControlRootViewModelPropertyNames.DataRoot));
            dataRoot.Load();
            return dataRoot;
        });

        /// <summary>
        /// Lazy's default thread-safe mode builds the tree once, even if tests run in parallel. If
        /// building throws, the same exception is rethrown to every later access.
        /// </summary>
        private static ControlRoomViewModel DataRoot => s_dataRoot.Value;

        /// <summary>
        /// Page controls of the tree are identified with PerConsole regularity and zero indices.
        /// The first test asserts exactly this form.
        /// </summary>
        private static ControlId DataRootControl(string path) => new ControlId(path, AssignerRegularity.PerConsole, 0, 0);

        /// <summary>
        /// The hash of a dotted path is the key that value updates from the GUI are addressed by.
        /// </summary>
        private static long Hash(string path) => new VmPath(path).GetHash();

        /// <summary>
        /// A GUI logged on to a core connection manager, as the GUI's link reaches the core.
        /// </summary>
        private sealed class Gui : IDisposable
        {
            /// <summary>
            /// Bound to a loopback port chosen by the system. The manager is told this port so its
            /// announcements reach this socket.
            /// </summary>
            private readonly UdpClient m_discovery;
            private readonly TestCoreConnectionManager m_manager;
            private readonly TestLinkClient m_client;

            public Gui()
            {
                m_discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                // Five seconds, so Receive throws instead of hanging when no announcement comes.
                m_discovery.Client.ReceiveTimeout = 5000;
                m_manager = new TestCoreConnectionManager((ushort)((IPEndPoint)m_discovery.Client.LocalEndPoint).Port, null);
                m_manager.StartBroadcasting();
                IPEndPoint from = null;
                // Blocks for the first announcement and keeps only the packet payload, the third
                // part returned by ParsePacket.
                var (_, _, payload) = TestLinkClient.ParsePacket(m_discovery.Receive(ref from));
                // The protobuf announcement carries the port the link listens on.
                var announcement = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload));
                m_client = new TestLinkClient(announcement.Port);
                // Logging on must finish before any Watch, Set or Invoke.
                m_client.LogOn();
            }

            public TProperty Watch<TProperty>(string path) where TProperty : BaseLgxProperty => m_client.Watch<TProperty>(path);

            /// <summary>
            /// Waits for the next update at the path. Tests Watch a path before causing a change,
            /// then call Next to see the change.
            /// </summary>
            public TProperty Next<TProperty>(string path) where TProperty : BaseLgxProperty => m_client.Next<TProperty>(path);

            public void Set(string path, BaseLgxProperty value)
            {
                // A value update is addressed by the path's hash and carries the serialized
                // property.
                m_client.Send(EMessageEventType.EMET_ValueUpdate, Hash(path), value.SerializeThis());
            }

            public void Invoke(string methodPath)
            {
                // An invoke is addressed by hash 0; the method is named by its path text inside a
                // string property.
                m_client.Send(EMessageEventType.EMET_CallInvokeFor, 0, new LgxProperty<string>(methodPath).SerializeThis());
            }

            /// <summary>
            /// Closes the client first, then stops the manager's broadcasting and connections, and
            /// frees the discovery socket last.
            /// </summary>
            public void Dispose()
            {
                m_client.Dispose();
                m_manager.StopBroadcastingAndCloseConnections();
                m_manager.Dispose();
                m_discovery.Dispose();
            }
        }

        /// <summary>
        /// Every tile built here is marked connected.
        /// </summary>
        private static TileValueEventArgs Tile(int id, TileType type, string serial) =>
            new TileValueEventArgs { TileId = id, TileType = type, TileSerial = serial, IsConnected = true };

        /// <summary>
        /// Stands where the device manager's tile information function stands: the home page's
        /// tile information control is joined to it.
        /// </summary>
        private static readonly Lazy<GuiBoundFunction> s_tileInformation = new Lazy<GuiBoundFunction>(() =>
        {
            var function = new GuiBoundFunction(new FunctionId("VmTree.TileInformation", AssignerRegularity.NotSet, 0, 0));
            // The tree must exist before its home page tile information control can be joined to
            // the function.
            _ = DataRoot;
            // Uses a bare control name with NotSet regularity, not the DataRoot-scoped form.
            Assigner.TheAssigner.AssignById(new ControlId("HomePageTileInfoHelperCtrl", AssignerRegularity.NotSet, 0, 0), function.Id);
            return function;
        });

        private static void SendTiles(params TileValueEventArgs[] tiles)
        {
            var list = new TileListValueEventArgs();
            list.TileList.AddRange(tiles);
            // Each call sends a whole list, which takes the place of the one before. The first
            // call also builds and joins the tile information function.
            s_tileInformation.Value.SendToDisplays(list);
        }

        private static readonly Lazy<GuiBoundFunction> s_tileSerialNumberOrder = new Lazy<GuiBoundFunction>(() =>
        {
            var function = new GuiBoundFunction(new FunctionId("VmTree.TileSerialNumberOrder", AssignerRegularity.NotSet, 0, 0));
            // Does not touch DataRoot itself, so callers must create the tree before first using
            // this value.
            Assigner.TheAssigner.AssignById(DataRootControl("DataRoot.HomePage.TileSerialNumberOrder"), function.Id);
            return function;
        });

        [Fact]
        public void TheTreeLoadedAfterRegistrationShowsItsPagesUnderTheDataRoot()
        {
            // Forces the shared tree to be built and loaded if no earlier test has done it.
            var dataRoot = DataRoot;

            // The pages' controls are built under the DataRoot scope, where the GUI groups find
            // them by name.
            Assert.Equal(DataRootControl("DataRoot.ControlSetupPage.GlobalBrightnessType"), dataRoot.ControlSetupPage.GlobalBrightnessType.ControlId);
            Assert.Equal(DataRootControl("DataRoot.HomePage.TileScreenSaverEnabled"), dataRoot.HomePage.TileScreenSaverEnabled.ControlId);
            Assert.Equal(DataRootControl("DataRoot.PluginMixer.DragAndDropChannelStrip"), dataRoot.PluginMixer.DragAndDropChannelStrip.ControlId);
            Assert.Equal(DataRootControl("DataRoot.Prirora12Page.IsPrirora12DspConnected"), dataRoot.Prirora12Page.IsPrirora12DspConnected.ControlId);

            // The values read below are the defaults the tree shows before any function sends
            // anything.
            using (var gui = new Gui())
            {
                // Each page answers at its path under the data root.
                Assert.False(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.CoreOutOfDate").GetValue());
                Assert.Equal(GlobalBrightnessType.Normal, gui.Watch<LgxProperty<GlobalBrightnessType>>("DataRoot.ControlSetupPage.GlobalBrightnessType.EnumValue").GetValue());
                Assert.False(gui.Watch<LgxProperty<bool>>("DataRoot.PluginMixer.Transport.Play.BoolLedState").GetValue());
                Assert.False(gui.Watch<LgxProperty<bool>>("DataRoot.Prirora12Page.IsPrirora12DspConnected.BoolValue").GetValue());

                // Both user-function pages: four NucleusX tiles (one to each DAW MIDI port of a
                // layer) of eight soft keys, the one UF1 tile with six secondary transport keys.
                Assert.Equal(0, gui.Watch<LgxProperty<int>>("DataRoot.NucleusXPage.UserKeys[3].CustomKeys[7].CommandIndex.IntValue").GetValue());
                Assert.Equal(0, gui.Watch<LgxProperty<int>>("DataRoot.Uf1Page.SecondaryTransportKeys[0].CustomKeys[5].CommandIndex.IntValue").GetValue());
                Assert.Null(gui.Watch<LgxProperty<string>>("DataRoot.Uf1Page.LayerHeaders[2].LayerName.StringDisplay").GetValue());
            }
        }

        [Fact]
        public void ATileOrderSetAtTheGuiReachesTheOrderFunctionAsSerials_AndTheOrderShownComesBackAsPositions()
        {
            _ = DataRoot;
            var order = s_tileSerialNumberOrder.Value;
            // Two NucleusX tiles, at positions 1 (UF8-A) and 2 (UF8-B), and one UF1 with no
            // position.
            SendTiles(Tile(0x11, TileType.NucleusX, "UF8-A"), Tile(0x12, TileType.NucleusX, "UF8-B"), Tile(0x13, TileType.UF1, "UF1-C"));
            using (var gui = new Gui())
            {
                // Watching first subscribes, so the update at 202 can be read with Next.
                gui.Watch<LgxPropertyIntArray>("DataRoot.HomePage.TileOrder");

                // GUI positions are 1-based among the NucleusX tiles; the UF1 takes no position
                // and a position with no tile is dropped.
                gui.Set("DataRoot.HomePage.TileOrder", IntArray(2, 1, 3));
                // Traced: position 2 gives UF8-B, position 1 gives UF8-A, position 3 has no tile
                // and is dropped.
                Assert.Equal(new[] { "UF8-B", "UF8-A" }, order.Next<StringListValueEventArgs>().StringListValue);

                // The order the function shows comes back to the GUI as positions; serials of tiles
                // not connected are left out.
                order.SendToDisplays(new StringListValueEventArgs(new List<string> { "UF8-B", "UF8-GONE", "UF8-A" }));
                // UF8-B is at position 2 and UF8-A at position 1. UF8-GONE is not in the tile
                // list, so it is left out.
                Assert.Equal(new[] { 2, 1 }, gui.Next<LgxPropertyIntArray>("DataRoot.HomePage.TileOrder").GetValue());

                // A new tile list keeps the shown order, positioned among the tiles now connected.
                SendTiles(Tile(0x12, TileType.NucleusX, "UF8-B"));
                // Only UF8-B is connected now, so the kept order positions it as 1.
                Assert.Equal(new[] { 1 }, gui.Next<LgxPropertyIntArray>("DataRoot.HomePage.TileOrder").GetValue());
            }
        }

        [Fact]
        public void EachTileListListsTheConnectedDevicesAnew_AndADeviceIdentifiesItsTileThroughTheIdentifyFunction()
        {
            _ = DataRoot;
            // A new function and assignment per test; the value it receives must come from this
            // test's invokes.
            var identify = new GuiBoundFunction(new FunctionId("VmTree.TileIdentify", AssignerRegularity.NotSet, 0, 0));
            Assigner.TheAssigner.AssignById(DataRootControl("DataRoot.HomePage.TileIdentifier"), identify.Id);
            using (var gui = new Gui())
            {
                // Five UF1 tiles with ids 0x21 to 0x25 and serials UF1-1 to UF1-5.
                var uf1s = Enumerable.Range(1, 5).Select(i => Tile(0x20 + i, TileType.UF1, $"UF1-{i}"));
                SendTiles(new[] { Tile(0x31, TileType.NucleusX, "UF8-X"), Tile(0x32, TileType.Prirora12, "P12-Y") }.Concat(uf1s).ToArray());

                // Seven tiles sent: one NucleusX, one Prirora12 and five UF1s.
                Assert.Equal(7, gui.Watch<LgxProperty<int>>("DataRoot.HomePage.NumDevices").GetValue());
                Assert.Equal(1, gui.Watch<LgxProperty<int>>("DataRoot.HomePage.NumNucleusXDevices").GetValue());
                // Five UF1s connected, one shown: as many as the UF1 tile regulars.
                Assert.Equal(1, gui.Watch<LgxProperty<int>>("DataRoot.HomePage.NumUf1Devices").GetValue());
                // Six unordered here: the Prirora12 plus the five UF1s. The Prirora12 comes first,
                // at index 0.
                Assert.Equal(6, gui.Watch<LgxProperty<int>>("DataRoot.HomePage.NumUnorderedDevices").GetValue());
                Assert.True(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.IsPrirora12Connected").GetValue());
                Assert.Equal("UF8-X", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.NucleusXDevices[0].SerialNumber").GetValue());
                Assert.Equal("P12-Y", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.UnorderedDevices[0].SerialNumber").GetValue());

                gui.Invoke("DataRoot.HomePage.NucleusXDevices[0].StartIdentifyTile");
                // Starting identification sends the tile id of the device at that path.
                Assert.Equal(0x31, identify.Next<IntValueEventArgs>().IntValue);

                // The next list takes the place of the last: the device taken away ends the
                // identification it started, and the device now at the same path is the new one,
                // which has none to end.
                SendTiles(Tile(0x33, TileType.NucleusX, "UF8-Z"));
                // The 0 comes from ending the removed device's identification, not from any GUI
                // call.
                Assert.Equal(0, identify.Next<IntValueEventArgs>().IntValue);
                // Next works because this path was watched at 226.
                Assert.False(gui.Next<LgxProperty<bool>>("DataRoot.HomePage.IsPrirora12Connected").GetValue());
                Assert.Equal("UF8-Z", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.NucleusXDevices[0].SerialNumber").GetValue());
                // Ending on the new device sends nothing. Otherwise the next value taken would be
                // 0, not 0x33.
                gui.Invoke("DataRoot.HomePage.NucleusXDevices[0].EndIdentifyTile");
                gui.Invoke("DataRoot.HomePage.NucleusXDevices[0].StartIdentifyTile");
                Assert.Equal(0x33, identify.Next<IntValueEventArgs>().IntValue);
            }
        }

        [Fact]
        public void FirmwareVersionsAreReportedForTheConnectedDevicesBySerial_AndReappliedToANewDeviceList()
        {
            // Builds the tree and the tile information function before tiles are sent.
            _ = s_tileInformation.Value;
            var versions = new GuiBoundFunction(new FunctionId("VmTree.TileFirmwareVersionData", AssignerRegularity.NotSet, 0, 0));
            Assigner.TheAssigner.AssignById(new ControlId("HomePageFirmwareVersionHelperCtrl", AssignerRegularity.NotSet, 0, 0), versions.Id);
            using (var gui = new Gui())
            {
                SendTiles(Tile(0x41, TileType.NucleusX, "UF8-F"), Tile(0x42, TileType.UF1, "UF1-G"));
                // Watched before the versions arrive, so the change can be read with Next at 262.
                gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.UnorderedDevices[0].FirmwareUpdateAvailable");

                // Three versions. The UF1 needs an update, the UF8 is up to date, and the last
                // serial matches no connected tile.
                versions.SendToDisplays(new VersionListValueEventArgs(
                    new VersionData("UF1", "1.2", "1.3", VersionData.UpdateRequiredMessage, true, deviceSerial: "UF1-G"),
                    new VersionData("UF8", "2.0", "2.0", VersionData.UpToDateMessage, false, deviceSerial: "UF8-F"),
                    new VersionData("UF8", "1.0", "2.0", VersionData.UpdateRequiredMessage, true, deviceSerial: "UF8-NOT-CONNECTED")));

                // The UF1 is listed among the unordered devices, at index 0.
                Assert.True(gui.Next<LgxProperty<bool>>("DataRoot.HomePage.UnorderedDevices[0].FirmwareUpdateAvailable").GetValue());
                // The text is built from the available version, 1.3.
                Assert.Equal("firmware v1.3", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.UnorderedDevices[0].NextFirmwareVersion").GetValue());
                Assert.False(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.NucleusXDevices[0].FirmwareUpdateAvailable").GetValue());
                // True here because the connected UF1 needs an update.
                Assert.True(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.IsTileFirmwareUpdateRequired").GetValue());

                // Devices are numbered in the order of the version list, only those connected.
                string report = gui.Watch<LgxProperty<string>>("DataRoot.HomePage.SystemLogInformation").GetValue();
                // UF1-G is Device 1 because it comes first in the version list, though it is
                // second in the tile list.
                Assert.Contains("Device 1\nType: PRIRORA UF1\nSerial: UF1-G\nCurrent Firmware: 1.2\nAvailable Firmware: 1.3\n", report);
                Assert.Contains("Device 2\nType: ", report);
                Assert.DoesNotContain("Device 3", report);
                Assert.DoesNotContain("UF8-NOT-CONNECTED", report);

                // A new tile list makes new devices; the last versions are applied to them.
                SendTiles(Tile(0x42, TileType.UF1, "UF1-G"));
                // Only UF1-G remains. It is a new device object, yet it shows the version sent
                // before.
                Assert.Equal("UF1-G", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.UnorderedDevices[0].SerialNumber").GetValue());
                Assert.True(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.UnorderedDevices[0].FirmwareUpdateAvailable").GetValue());
                // With one connected device the report stops at Device 1.
                Assert.DoesNotContain("Device 2", gui.Watch<LgxProperty<string>>("DataRoot.HomePage.SystemLogInformation").GetValue());
            }
        }

        [Fact]
        public void ASoftKeysFunctionTypeIsChosenByTheGuiAndShownUnderItsViewName()
        {
            var functionType = new GuiBoundFunction(new FunctionId("VmTree.SoftKeyFunctionType", AssignerRegularity.NotSet, 0, 0));
            _ = DataRoot;
            // Joined to a key's control under its built name. The GUI invokes methods of the same
            // key.
            Assigner.TheAssigner.AssignById(DataRootControl("DataRoot.NucleusXPage.UserKeys[2].CustomKeys[5].FunctionTypeSelection"), functionType.Id);
            using (var gui = new Gui())
            {
                gui.Invoke("DataRoot.NucleusXPage.UserKeys[2].CustomKeys[5].SetUseKeyCommand");
                // The invoke reaches the function as an enum value of the chosen type.
                Assert.Equal(SoftKeyFunctionType.KeyboardCommand, functionType.Next<EnumValueEventArgs<SoftKeyFunctionType>>().EnumValue);
                gui.Invoke("DataRoot.NucleusXPage.UserKeys[2].CustomKeys[5].SetUseDefault");
                Assert.Equal(SoftKeyFunctionType.NoSelection, functionType.Next<EnumValueEventArgs<SoftKeyFunctionType>>().EnumValue);

                // The control is built as FunctionTypeSelection, the GUI sees it as
                // FunctionalitySelection.
                const string shown = "DataRoot.NucleusXPage.UserKeys[2].CustomKeys[5].FunctionalitySelection.EnumValue";
                // Subscribes before the function sends, so Next at 300 sees the change.
                gui.Watch<LgxProperty<SoftKeyFunctionType>>(shown);
                functionType.SendToDisplays(EnumValueEventArgs<SoftKeyFunctionType>.GetEnumValueEventArgs(SoftKeyFunctionType.DawCommand));
                Assert.Equal(SoftKeyFunctionType.DawCommand, gui.Next<LgxProperty<SoftKeyFunctionType>>(shown).GetValue());
            }
        }

        [Fact]
        public void ThePageSelectionShowsTheSelectedLayerOptionAndBank_AndIgnoresOtherValues()
        {
            var selection = new GuiBoundFunction(new FunctionId("VmTree.Uf1PageSelection", AssignerRegularity.NotSet, 0, 0));
            _ = DataRoot;
            Assigner.TheAssigner.AssignById(DataRootControl("DataRoot.Uf1Page.PageSelection"), selection.Id);
            using (var gui = new Gui())
            {
                gui.Watch<LgxProperty<int>>("DataRoot.Uf1Page.PageSelection.SelectedBank");
                // Traced: layer 2, option CubaseMcu, bank 3, with a soft key bank change.
                selection.SendToDisplays(new NucleusXPageSelectionValueEventArgs(2, LayerOption.CubaseMcu, 3, softKeyBankChange: true));
                Assert.Equal(3, gui.Next<LgxProperty<int>>("DataRoot.Uf1Page.PageSelection.SelectedBank").GetValue());
                Assert.Equal(2, gui.Watch<LgxProperty<int>>("DataRoot.Uf1Page.PageSelection.SelectedLayer").GetValue());
                Assert.Equal(LayerOption.CubaseMcu, gui.Watch<LgxProperty<LayerOption>>("DataRoot.Uf1Page.PageSelection.SelectedLayerOption").GetValue());

                // The NucleusX page's own selection is apart, and a value of another kind changes
                // nothing.
                Assert.Equal(0, gui.Watch<LgxProperty<int>>("DataRoot.NucleusXPage.PageSelection.SelectedBank").GetValue());
                // An int is not a page selection. The next updates read below come from 322, not
                // from this value.
                selection.SendToDisplays(new IntValueEventArgs(9));
                // Leaves softKeyBankChange at its default; layer 1 and bank 4 still reach the GUI.
                selection.SendToDisplays(new NucleusXPageSelectionValueEventArgs(1, LayerOption.CubaseMcu, 4));
                Assert.Equal(1, gui.Next<LgxProperty<int>>("DataRoot.Uf1Page.PageSelection.SelectedLayer").GetValue());
                Assert.Equal(4, gui.Next<LgxProperty<int>>("DataRoot.Uf1Page.PageSelection.SelectedBank").GetValue());
            }
        }

        [Fact]
        public void TheBusCompThumbnailCountFollowsTheSlotOrderUpToItsSlots_AndTheSelectedSlotShowsThePluginType()
        {
            // Only the assigner is needed; these slot view models stand apart from the DataRoot
            // tree under their own prefix.
            _ = TestAssigner.Instance;
            var busComps = new BusCompSlotViewModels("VmTreeBusComp");
            using (var gui = new Gui())
            {
                // Eight slots shown before any slot order is handled.
                Assert.Equal(8, gui.Watch<LgxProperty<int>>("VmTreeBusComp.NumBusCompThumbnailSlots").GetValue());
                busComps.HandlePluginSlotOrderChanged(Enumerable.Repeat(AssignerRegularity.PerNativeBusCompPlugin, 3).ToList());
                // Three slots in the order give a count of 3.
                Assert.Equal(3, gui.Next<LgxProperty<int>>("VmTreeBusComp.NumBusCompThumbnailSlots").GetValue());
                busComps.HandlePluginSlotOrderChanged(Enumerable.Repeat(AssignerRegularity.PerNativeBusCompPlugin, 12).ToList());
                // Twelve slots in the order are capped at the eight thumbnail slots.
                Assert.Equal(8, gui.Next<LgxProperty<int>>("VmTreeBusComp.NumBusCompThumbnailSlots").GetValue());

                const string pluginType = "VmTreeBusComp.BusCompSlot.1.PluginType.EnumValue";
                // Slot 1 shows NotSet until a bus comp is selected.
                Assert.Equal(AssignerRegularity.NotSet, gui.Watch<LgxProperty<AssignerRegularity>>(pluginType).GetValue());
                busComps.HandleSelectedBusCompChanged(AssignerRegularity.PerNativeBusCompPlugin);
                Assert.Equal(AssignerRegularity.PerNativeBusCompPlugin, gui.Next<LgxProperty<AssignerRegularity>>(pluginType).GetValue());
            }
        }

        /// <summary>
        /// Wraps plain ints in the array property that Set sends to the GUI path.
        /// </summary>
        private static LgxPropertyIntArray IntArray(params int[] values)
        {
            var array = new LgxPropertyIntArray();
            array.SetValue(values);
            return array;
        }
    }
}
