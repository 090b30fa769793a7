using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Tiles;
using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The program's fake tile connection (001 TestFakeTileConnection), answering the host as it
    /// does, that also keeps every frame the host sends and lets a test send frames as the tile.
    /// </summary>
    internal sealed class RecordingFakeTileConnection : TestFakeTileConnection
    {
        private readonly ConcurrentQueue<byte[]> m_sentFrames = new ConcurrentQueue<byte[]>();

        public RecordingFakeTileConnection(string identifier, ushort tileTypeId) : base(identifier, tileTypeId)
        {
        }

        /// <summary>
        /// The frames the host sent, each from its 0xFF start byte to its checksum.
        /// </summary>
        public IReadOnlyList<byte[]> SentFrames => m_sentFrames.ToArray();

        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            int i = 0;
            while (i + 2 < numBytes)
            {
                if (buffer[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                int length = 3 + buffer[i + 2] + 1;
                m_sentFrames.Enqueue(buffer.Skip(i).Take(length).ToArray());
                i += length;
            }
            return base.SendBuffer(buffer, numBytes, out numBytesSent);
        }

        /// <summary>
        /// Sends a frame to the host as the tile would.
        /// </summary>
        public void SendFromTile(byte[] frame) => SendDataViaReturnQueue(frame);

        public bool WaitForSentFrame(Func<byte[], bool> match, int timeoutMs = 5000) =>
            SpinWait.SpinUntil(() => SentFrames.Any(match), timeoutMs);
    }

    /// <summary>
    /// The tile manager the program makes (039 ControlRoomCoreTileManager), whose fake tiles are
    /// the recording kind wherever the program would give the plain fake connection.
    /// </summary>
    internal sealed class TileTestManager : ControlRoomCoreTileManager
    {
        private static TileTestManager s_instance;

        protected override TestFakeTileConnection GetFakeConnection(string tileSerial, ushort tileTypeId)
        {
            TestFakeTileConnection chosen = base.GetFakeConnection(tileSerial, tileTypeId);
            return chosen.GetType() == typeof(TestFakeTileConnection) ? new RecordingFakeTileConnection(tileSerial, tileTypeId) : chosen;
        }

        public List<PriroraDevice> AllDevices => Devices();

        public bool IsKnownNotATile(string deviceIdentifier) => IsKnownNonPriroraDevice(deviceIdentifier);

        /// <summary>
        /// The manager, made and initialised as the program does, with its functions in the
        /// assigner until the returned scope ends. The device tests' manager is made first: the
        /// TILES commands at the prompt are those of the first manager made, and those tests run
        /// their manager's commands from the prompt.
        /// </summary>
        public static IDisposable Use(out TileTestManager manager)
        {
            using (DeviceTestManager.Use(out _))
            {
            }
            IDisposable scope = TileManagerSlot.Use(ref s_instance, () =>
            {
                var made = new TileTestManager();
                made.Initialise();
                made.StartManaging();
                return made;
            });
            manager = s_instance;
            return scope;
        }

        /// <summary>
        /// Types the FakeATile command at the prompt.
        /// </summary>
        public static void FakeATile(string tileSerial, ushort tileTypeId)
        {
            Interp.Instance.Execute("/");
            Interp.Instance.Execute($"TILES FakeATile {tileSerial} {tileTypeId}");
            Interp.Instance.Execute("/");
        }

        /// <summary>
        /// The one UF8 (and the one UF1) the tests fake, made by the first test that asks for it:
        /// every tile takes the next tile regular and its controls stay in the assigner.
        /// </summary>
        public NucleusXTile FakeUf8() => (NucleusXTile)FakeOnce("TileTests.Uf8", NucleusXTile.TypeId);

        public Uf1Tile FakeUf1() => (Uf1Tile)FakeOnce("TileTests.Uf1", Uf1Tile.TypeId);

        private PriroraDevice FakeOnce(string serial, ushort typeId)
        {
            lock (this)
            {
                if (!AllDevices.Any(device => device.Serial == serial))
                {
                    FakeATile(serial, typeId);
                }
            }
            return AllDevices.Single(device => device.Serial == serial);
        }
    }
}
