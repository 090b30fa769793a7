using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 019's TileInfo as the program's start uses it: it listens to the "Tile Information"
    /// function, configures each tile it has not seen through the callback registered for the
    /// tile's type, and the TEST commands put every configured tile into test mode.
    /// </summary>
    public class SurfaceInfoTests
    {
        private static readonly TimeSpan s_timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Stands where the device manager's tile information function stands in the program.
        /// </summary>
        private sealed class TileInformationFunction : AssignerFunction
        {
            public TileInformationFunction()
                : base("Tile Information", AssignerRegularity.NotSet, 0, 0, DisplayAs.DisplayAsTileList)
            {
            }

            protected internal override void Input(ValueEventArgs e)
            {
            }
        }

        private sealed class RecordingTileAssignment : TileAssignment
        {
            public readonly ConcurrentQueue<bool> Assignments = new ConcurrentQueue<bool>();

            public RecordingTileAssignment(int tileId) : base(tileId)
            {
            }

            protected override void DoAssignment()
            {
                Assignments.Enqueue(InTestMode);
            }
        }

        private static TileListValueEventArgs TileList(params (int id, TileType type)[] tiles)
        {
            var list = new TileListValueEventArgs();
            list.TileList.AddRange(tiles.Select(t => new TileValueEventArgs { TileId = t.id, TileType = t.type, IsConnected = true }));
            return list;
        }

        [Fact]
        public void NewTilesAreConfiguredOnce_ReturningTilesReportTheControlRoom_AndTestModeReassignsThem()
        {
            _ = TestAssigner.Instance;
            var tileInformation = new TileInformationFunction();
            var configured = new ConcurrentQueue<TileAssignment>();
            var returning = new ConcurrentQueue<ServerLocation>();
            var tileInfo = new TileInfo(location => returning.Enqueue(location));
            tileInfo.RegisterTileAddedCallback(TileType.LiveChannel, tile =>
            {
                var assignment = new RecordingTileAssignment(tile.TileId);
                configured.Enqueue(assignment);
                return assignment;
            });
            tileInfo.MonitorControlSurfaceTiles();

            // A tile of a type nobody registered for is left alone.
            tileInformation.SendToDisplays(TileList((0x101, TileType.LiveChannel), (0x102, TileType.LiveControl)));
            Assert.True(SpinWait.SpinUntil(() => configured.Count == 1, s_timeout));

            tileInformation.SendToDisplays(TileList((0x101, TileType.LiveChannel)));
            Assert.True(SpinWait.SpinUntil(() => returning.Count == 1, s_timeout));
            Assert.Single(configured);
            Assert.Equal(ServerLocation.LocalServer, returning.Single());

            var tile = (RecordingTileAssignment)configured.Single();
            Interp.Instance.Execute("/");
            Interp.Instance.Execute("TileConfig TEST Test");
            Assert.True(SpinWait.SpinUntil(() => tile.Assignments.Count == 1, s_timeout));
            // Soak is test mode too, so going from Test to Soak does not reassign.
            Interp.Instance.Execute("TileConfig TEST Soak");
            Interp.Instance.Execute("TileConfig TEST Off");
            Assert.True(SpinWait.SpinUntil(() => tile.Assignments.Count == 2, s_timeout));
            Interp.Instance.Execute("/");
            Assert.Equal(new[] { true, false }, tile.Assignments.ToArray());
        }
    }
}
