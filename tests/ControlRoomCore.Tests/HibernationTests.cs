using System;
using System.Collections.Concurrent;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class HibernationTests
    {
        private static HibernationState Next(BlockingCollection<HibernationState> states, HibernationState expected)
        {
            // Steady states are not sent again, so the next state sent is the next one reached.
            Assert.True(states.TryTake(out var state, TimeSpan.FromSeconds(10)), $"no state after waiting for {expected}");
            return state;
        }

        /// <summary>
        /// Takes the named functions out of the assigner, so the program's own can be made later
        /// in this process.
        /// </summary>
        private static void Deregister(params string[] names)
        {
            foreach (var name in names)
            {
                var function = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(name, AssignerRegularity.PerConsole, 0, 0);
                Assigner.TheAssigner.DeregisterFunction((AssignerFunction)function);
            }
        }

        private sealed class RecordingHibernator : IHibernates
        {
            public BlockingCollection<HibernationState> States { get; } = new BlockingCollection<HibernationState>();

            public void SetHibernation(HibernationState hibernationState) => States.Add(hibernationState);
        }

        [Fact]
        public void TheSurfacesHibernateAfterTheInactivityTimesAsFarAsTheLeastInactiveSourceAllowsWhileTheScreenSaverSettingIsOn()
        {
            _ = TestAssigner.Instance;
            _ = TestMementoFileStorageProvider.Instance;
            // The screen saver times and switch a control room core takes its hibernation from, as
            // TileScreenSaverFunctions makes them, here 2 s with partial hibernation 1 s earlier.
            var screenSaverTime = new InputTimeFunction("ScreenSaverTime", AssignerRegularity.PerConsole, 0, 0, new[] { "ScrT" },
                FileStorageFileId.SystemPlusCentral, new RealValueEventArgs(2000), 0, 10000);
            _ = new ReadonlyRelativeTimeFunction("ScreenSaverPartialHibernationTime", AssignerRegularity.PerConsole, 0, 0,
                screenSaverTime.GenericAssignerFunction.Id, new[] { "SPHT" }, 2000, -1000, 0, 10000);
            var enabled = new InputManagerEnabledFunction("TileScreenSaverEnabled", AssignerRegularity.PerConsole, 0, 0, new[] { "TScr" }, FileStorageFileId.SystemPlusCentral);

            // Monitor and manager joined as the program's InitSurfaceHibernationManager joins them,
            // with a second source that reports for itself, and the surfaces behind the applicator.
            var inactivity = new InputInactivityCounter();
            _ = new HibernationInputMonitor(inactivity, HibernationSource.Touch);
            var manager = new SurfaceHibernationManager();
            manager.RegisterInputMonitor(new FunctionId("InputMonitor.Touch.HibernationState", AssignerRegularity.System), HibernationSource.Touch, AssignerFunctionLocation.Application);
            var tiles = new ReadonlyEnumAssignerFunction<HibernationState>("HibernationTests.TileMonitor", AssignerRegularity.PerConsole, 0, 0, HibernationState.None);
            manager.RegisterInputMonitor(tiles.Id, HibernationSource.Tile, AssignerFunctionLocation.Here);
            tiles.SendEnumValueToDisplays(HibernationState.Full);
            var surface = new RecordingHibernator();
            new HibernationApplicator().RegisterHibernator(surface);
            var states = surface.States;
            inactivity.ResetInactivityCount();
            while (states.TryTake(out _)) { }

            var started = DateTime.UtcNow;
            Assert.Equal(HibernationState.Partial, Next(states, HibernationState.Partial));
            Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 1000, 5000);
            Assert.Equal(HibernationState.Full, Next(states, HibernationState.Full));
            Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 2000, 7000);

            tiles.SendEnumValueToDisplays(HibernationState.Partial);
            Assert.Equal(HibernationState.Partial, Next(states, HibernationState.Partial));
            inactivity.ResetInactivityCount();
            Assert.Equal(HibernationState.None, Next(states, HibernationState.None));

            // The setting off: the surfaces stay awake past both times.
            enabled.SetValue(BoolValueEventArgs.False);
            while (states.TryTake(out var state, TimeSpan.FromSeconds(3)))
            {
                Assert.Equal(HibernationState.Off, state);
            }

            Deregister("ScreenSaverTime", "ScreenSaverPartialHibernationTime", "TileScreenSaverEnabled", "InputMonitor.Touch.HibernationState",
                "InputManager.HibernationState.State", "InputManager.HibernationState.InputMonitorEnabledLed");
        }
    }
}
