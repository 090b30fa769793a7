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

        [Fact]
        public void TheHibernationInputMonitorHibernatesAfterTheInactivityTimesAndWakesOnInput()
        {
            _ = TestAssigner.Instance;
            _ = TestMementoFileStorageProvider.Instance;
            // The screen saver times a control room core takes its hibernation timeouts from, as
            // TileScreenSaverFunctions makes them, here 2 s with partial hibernation 1 s earlier.
            var screenSaverTime = new InputTimeFunction("ScreenSaverTime", AssignerRegularity.PerConsole, 0, 0, new[] { "ScrT" },
                FileStorageFileId.SystemPlusCentral, new RealValueEventArgs(2000), 0, 10000);
            _ = new ReadonlyRelativeTimeFunction("ScreenSaverPartialHibernationTime", AssignerRegularity.PerConsole, 0, 0,
                screenSaverTime.GenericAssignerFunction.Id, new[] { "SPHT" }, 2000, -1000, 0, 10000);

            var inactivity = new InputInactivityCounter();
            _ = new HibernationInputMonitor(inactivity, HibernationSource.Touch);

            var states = new BlockingCollection<HibernationState>();
            var stateControl = new EventAssignerControl("HibernationTests.MonitorState", AssignerRegularity.PerConsole);
            stateControl.DisplayChanged += (sender, e) => states.Add(((EnumValueEventArgs<HibernationState>)e).EnumValue);
            Assigner.TheAssigner.AssignByName(stateControl, "InputMonitor.Touch.HibernationState", AssignerRegularity.PerConsole);
            while (states.TryTake(out _)) { }

            var started = DateTime.UtcNow;
            Assert.Equal(HibernationState.Partial, Next(states, HibernationState.Partial));
            Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 1000, 5000);
            Assert.Equal(HibernationState.Full, Next(states, HibernationState.Full));
            Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 2000, 7000);

            inactivity.ResetInactivityCount();
            Assert.Equal(HibernationState.None, Next(states, HibernationState.None));

            Deregister("ScreenSaverTime", "ScreenSaverPartialHibernationTime", "InputMonitor.Touch.HibernationState");
        }

        private sealed class RecordingHibernator : IHibernates
        {
            public HibernationState? Last { get; private set; }

            public void SetHibernation(HibernationState hibernationState) => Last = hibernationState;
        }

        [Fact]
        public void TheSurfacesHibernateOnlyAsFarAsTheLeastInactiveSourceAllows()
        {
            _ = TestAssigner.Instance;
            var tiles = new ReadonlyEnumAssignerFunction<HibernationState>("HibernationTests.TileMonitor", AssignerRegularity.PerConsole, 0, 0, HibernationState.None);
            var touch = new ReadonlyEnumAssignerFunction<HibernationState>("HibernationTests.TouchMonitor", AssignerRegularity.PerConsole, 0, 0, HibernationState.None);

            var manager = new SurfaceHibernationManager();
            manager.RegisterInputMonitor(tiles.Id, HibernationSource.Tile, AssignerFunctionLocation.Here);
            manager.RegisterInputMonitor(touch.Id, HibernationSource.Touch, AssignerFunctionLocation.Here);
            var applicator = new HibernationApplicator();
            var surface = new RecordingHibernator();
            applicator.RegisterHibernator(surface);

            tiles.SendEnumValueToDisplays(HibernationState.Full);
            touch.SendEnumValueToDisplays(HibernationState.Partial);
            Assert.Equal(HibernationState.Partial, surface.Last);

            touch.SendEnumValueToDisplays(HibernationState.Full);
            Assert.Equal(HibernationState.Full, surface.Last);

            tiles.SendEnumValueToDisplays(HibernationState.None);
            Assert.Equal(HibernationState.None, surface.Last);

            Deregister("InputManager.HibernationState.State", "InputManager.HibernationState.InputMonitorEnabledLed");
        }
    }
}
