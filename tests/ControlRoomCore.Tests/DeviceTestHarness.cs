using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.ValdaRio;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// Stands where the FTDI device of a tile stands: it answers the handshake requests the way the
    /// program's fake tile connection (001 TestFakeTileConnection) does, keeps every frame the
    /// host sends, and passes on frames the test sends as the tile.
    /// </summary>
    internal sealed class FakeTileDevice : PriroraDeviceCommunication
    {
        private readonly ushort m_tileTypeId;
        private readonly ConcurrentQueue<byte> m_toHost = new ConcurrentQueue<byte>();
        private readonly ConcurrentQueue<byte[]> m_sentFrames = new ConcurrentQueue<byte[]>();
        private AutoResetEvent m_dataAvailable;
        private volatile bool m_isOpen;

        public FakeTileDevice(string identifier, ushort tileTypeId)
        {
            Identifier = identifier;
            m_tileTypeId = tileTypeId;
        }

        public override string Identifier { get; }
        public override string Description => "Fake tile";
        public override bool IsOpen => m_isOpen;

        /// <summary>
        /// The frames the host sent, each from its 0xFF start byte to its checksum.
        /// </summary>
        public IReadOnlyList<byte[]> SentFrames => m_sentFrames.ToArray();

        public static byte[] Frame(byte code, params byte[] payload)
        {
            var frame = new List<byte> { 0xFF, code, (byte)payload.Length };
            frame.AddRange(payload);
            frame.Add((byte)(code + payload.Length + payload.Sum(b => b)));
            return frame.ToArray();
        }

        /// <summary>
        /// Sends a frame to the host as the tile would.
        /// </summary>
        public void SendFromTile(byte[] frame)
        {
            foreach (byte b in frame)
            {
                m_toHost.Enqueue(b);
            }
            m_dataAvailable?.Set();
        }

        public bool WaitForSentFrame(Func<byte[], bool> match, int timeoutMs = 5000)
        {
            return SpinWait.SpinUntil(() => SentFrames.Any(match), timeoutMs);
        }

        private byte[] Reply(byte code)
        {
            switch (code)
            {
                case MessageCodes.USB_GET_IS_TILE:
                    return Frame(code, 0x34, 0x12);
                case MessageCodes.USB_GET_TILE_ID:
                    return Frame(code, (byte)m_tileTypeId, (byte)(m_tileTypeId >> 8));
                case MessageCodes.USB_INIT_TILE:
                    return Frame(code);
                default:
                    return null;
            }
        }

        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            numBytesSent = numBytes;
            int i = 0;
            while (i < numBytes)
            {
                if (buffer[i] != 0xFF || i + 2 >= numBytes)
                {
                    i++;
                    continue;
                }
                int length = 3 + buffer[i + 2] + 1;
                byte[] frame = buffer.Skip(i).Take(length).ToArray();
                m_sentFrames.Enqueue(frame);
                byte[] reply = Reply(frame[1]);
                if (reply != null)
                {
                    SendFromTile(reply);
                }
                i += length;
            }
            return true;
        }

        public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            readBuffer = new byte[numBytesToRead];
            numBytesRead = 0;
            while (numBytesRead < numBytesToRead && m_toHost.TryDequeue(out byte b))
            {
                readBuffer[numBytesRead++] = b;
            }
            return true;
        }

        public override bool GetNumRxBytes(out uint numRxBytes)
        {
            numRxBytes = (uint)m_toHost.Count;
            return true;
        }

        public override bool GetNumTxBytes(out uint numTxBytes)
        {
            numTxBytes = 0;
            return true;
        }

        public override bool OpenDevice() => m_isOpen = true;
        public override bool CloseDevice() => !(m_isOpen = false);
        public override bool SetBaudRate(uint baudRate) => true;
        public override string GetDebugString(string preamble) => preamble + "Fake tile";
        public override void ClearIOQueue() { }
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics) => true;
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl) => true;
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs) => true;
        public override bool SetLatencyTimer(byte defaultLatencyMs) => true;
        public override bool Purge() => true;

        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent)
        {
            m_dataAvailable = receivedDataEvent;
            return true;
        }
    }

    /// <summary>
    /// The tile managers the tests make live side by side in one process, but each registers the
    /// same global functions ("Tile Information" and the firmware functions) and the hibernation
    /// state control, which the assigner holds once. A manager's functions are in the assigner
    /// only while a test uses it, so tests that stand in for them can run too.
    /// </summary>
    internal static class TileManagerSlot
    {
        private static readonly object s_lock = new object();
        private static readonly string[] s_functionNames = { "Tile Information", "TileFirmwareVersionData", "TileFirmwareUpdate" };
        private static readonly Dictionary<PriroraDeviceManager, AssignerFunction[]> s_functions = new Dictionary<PriroraDeviceManager, AssignerFunction[]>();

        /// <summary>
        /// The manager's hibernation applicator listens through a control of a fixed name, as the
        /// hibernation tests' own applicators do; whichever was made last stands aside for the
        /// next.
        /// </summary>
        private static void DeregisterHibernationStateControl()
        {
            var controls = (Dictionary<ulong, AssignerControl>)typeof(Assigner)
                .GetField("m_allControls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assigner.TheAssigner);
            AssignerControl control = controls.Values.FirstOrDefault(c => c.Name == "HibernationStateCtrl");
            if (control != null)
            {
                Assigner.TheAssigner.DeregisterControl(control);
            }
        }

        private static AssignerFunction Find(string name) =>
            (AssignerFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(name, AssignerRegularity.NotSet, 0, 0);

        /// <summary>
        /// The manager (made and initialised by create the first time), with its functions in the
        /// assigner until the returned scope ends.
        /// </summary>
        public static IDisposable Use<T>(ref T manager, Func<T> create) where T : PriroraDeviceManager
        {
            _ = TestAssigner.Instance;
            lock (s_lock)
            {
                foreach (string name in s_functionNames)
                {
                    AssignerFunction standIn = Find(name);
                    if (standIn != null)
                    {
                        Assigner.TheAssigner.DeregisterFunction(standIn);
                    }
                }

                if (manager == null)
                {
                    DeregisterHibernationStateControl();
                    manager = create();
                    DeregisterHibernationStateControl();
                    s_functions[manager] = s_functionNames.Select(Find).ToArray();
                }
                else
                {
                    foreach (AssignerFunction function in s_functions[manager])
                    {
                        ((IAssignerInternals)Assigner.TheAssigner).RegisterFunction(function);
                    }
                }
                return new Scope(s_functions[manager]);
            }
        }

        private sealed class Scope : IDisposable
        {
            private readonly AssignerFunction[] m_functions;

            public Scope(AssignerFunction[] functions)
            {
                m_functions = functions;
            }

            public void Dispose()
            {
                lock (s_lock)
                {
                    foreach (AssignerFunction function in m_functions)
                    {
                        Assigner.TheAssigner.DeregisterFunction(function);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A tile manager made for these tests: it is told of devices only by the tests.
    /// </summary>
    internal sealed class DeviceTestManager : PriroraDeviceManager
    {
        private static DeviceTestManager s_instance;

        private DeviceTestManager() : base(30, false)
        {
        }

        protected override void RegisterForDevices()
        {
        }

        public void Add(PriroraDevice device) => AddDevice(device);

        public List<PriroraDevice> AllDevices => Devices();

        /// <summary>
        /// The manager, with its functions in the assigner until the returned scope ends.
        /// </summary>
        public static IDisposable Use(out DeviceTestManager manager)
        {
            IDisposable scope = TileManagerSlot.Use(ref s_instance, () =>
            {
                var made = new DeviceTestManager();
                made.Initialise();
                return made;
            });
            manager = s_instance;
            return scope;
        }
    }

    /// <summary>
    /// The smallest tile: the inputs and outputs a test asks for, and no firmware of its own. The
    /// firmware file, when a test gives one, holds the version after "SVN_Version:".
    /// </summary>
    internal sealed class DeviceTestTile : PriroraDevice
    {
        public string FirmwareFile { get; set; }
        public uint RunningVersion { get; set; }

        public DeviceTestTile(int tileId, PriroraDeviceManager manager) : base(tileId, manager)
        {
        }

        public FaderController Fader(int index) => m_faderControllers[index];
        public MonoLed MonoLed(int index) => m_monoLeds[index];
        public TileInput AbsoluteEncoder(int index) => m_absoluteEncoders[index];
        public TileInput Switch(int index) => m_pushSwitches[index];

        public override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
        }

        protected override List<byte> FirmwareModuleIndexes => new List<byte> { 0 };
        protected override string FirmwareVersionSearchKey => "SVN_Version:";
        protected override string GetTileFirmwareFilename(byte moduleIndex) => FirmwareFile;

        protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection) =>
            new SortedDictionary<byte, uint> { { 0, RunningVersion } };

        protected override uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection) => 1;

        protected override SortedDictionary<byte, uint> GetFirmwareVersions() =>
            new SortedDictionary<byte, uint> { { 0, ReadRequiredVersion(FirmwareFile) } };

        protected override bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex) => false;

        protected override void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData)
        {
        }
    }

    /// <summary>
    /// Keeps what a tile input handler is given.
    /// </summary>
    internal sealed class RecordingTileInputHandler : IHandlesTileInput
    {
        public readonly ConcurrentQueue<int> Events = new ConcurrentQueue<int>();

        public void HandleEvent(int i) => Events.Enqueue(i);
    }

    /// <summary>
    /// A real parameter of 0 to 100 that keeps the values its controls send.
    /// </summary>
    internal sealed class DeviceLevelFunction : RealAssignerFunction
    {
        public readonly ConcurrentQueue<ValueEventArgs> Received = new ConcurrentQueue<ValueEventArgs>();

        public DeviceLevelFunction(string name, AssignerRegularity regularity, int regular)
            : base(name, regularity, regular, 0, DisplayAs.DisplayAsReal, 0, 0, 100)
        {
        }

        protected internal override void Input(ValueEventArgs e) => Received.Enqueue(e);
    }

    internal static class DeviceTestSteps
    {
        /// <summary>
        /// What the tile manager does with a device it is told of (001 EvratixTileManager.OpenTile
        /// and CreateTile, as its FakeATile command runs them): open and flush the connection, check
        /// it is a tile, read its id, initialise it, then make the tile, connect it and start its
        /// threads, send its outputs and list it.
        /// </summary>
        public static DeviceTestTile OpenAndCreate(FakeTileDevice device, DeviceTestManager manager, Action<DeviceTestTile> addControls,
            bool startThreads = true)
        {
            var connection = new PriroraDeviceProtocol(device);
            if (!connection.Open() || !connection.Flush() || !PriroraDevice.GetIsTile(connection))
            {
                return null;
            }
            int tileId = PriroraDevice.ReadTileId(connection);
            TileInitFlags initFlags = default;
            if (tileId == 0 || !PriroraDevice.InitTile(connection, ref initFlags))
            {
                return null;
            }

            var tile = new DeviceTestTile(tileId, manager);
            addControls(tile);
            tile.SetTileInitFlags(initFlags);
            tile.Connect(connection);
            if (startThreads)
            {
                tile.StartCommunicationThreads();
                tile.Resend();
            }
            manager.Add(tile);
            return tile;
        }
    }
}
