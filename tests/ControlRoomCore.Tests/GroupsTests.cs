/*
 * Exercises group assignment end to end. Each test makes EventIntAssignerFunction functions and
 * EventAssignerControl controls at PerConsole regular 2, gathers them into groups by name, hands
 * the groups to GroupManager and then drives the controls to see which callback fires. The manager
 * assigns from its own thread, so the tests poll with SpinWait until the expected value arrives or
 * five seconds pass. They send again on every spin, so no single send made before the assignment
 * lands is relied on. Every name carries a GroupsTests prefix and differs between tests, because
 * the TestAssigner and GroupManager instances are shared by all of them.
 */
using System;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 023's groups as the tile assignments use them: a ControlGroup of a tile's controls, a
    /// FunctionGroup of the functions for them, joined through the GroupManager, which hands each
    /// control-function pair to the Assigner from its own thread.
    /// </summary>
    public class GroupsTests
    {
        /// <summary>
        /// Upper bound for each poll that waits on the manager's thread.
        /// </summary>
        private static readonly TimeSpan s_timeout = TimeSpan.FromSeconds(5);

        private static EventAssignerControl MakeControl(string name)
        {
            // Every control sits at PerConsole regular 2, index 0, the regularity and regular the
            // groups use, so the groups can find their members by name.
            return new EventAssignerControl(new ControlId(name, AssignerRegularity.PerConsole, 2, 0));
        }

        [Fact]
        public void AssigningAFunctionGroupJoinsEachFunctionToTheControlAtTheSamePlace()
        {
            _ = TestAssigner.Instance;
            int? gainA = null, gainB = null;
            // The functions are made only to register them. Each callback stores the last value it
            // received.
            new EventIntAssignerFunction("GroupsTests.GainA", AssignerRegularity.PerConsole, 2, 0, v => gainA = v);
            new EventIntAssignerFunction("GroupsTests.GainB", AssignerRegularity.PerConsole, 2, 0, v => gainB = v);
            var fader1 = MakeControl("GroupsTests.Fader1");
            var fader2 = MakeControl("GroupsTests.Fader2");

            // The short forms the tile group builders use: index 0, and the contents take the
            // group's regularity and regular.
            var controls = new ControlGroup("GroupsTests.Faders", AssignerRegularity.PerConsole, 2)
                .AddControl("GroupsTests.Fader1")
                .AddControl("GroupsTests.Fader2");
            // The functions are added in the order GainB, GainA. Pairing therefore goes by
            // position: the first control pairs with GainB.
            var functions = new FunctionGroup("GroupsTests.Gains", AssignerRegularity.PerConsole, 2)
                .AddFunction("GroupsTests.GainB")
                .AddFunction("GroupsTests.GainA");

            GroupManager.Instance.Assign(new ControlGroupId("GroupsTests.Faders", AssignerRegularity.PerConsole, 2),
                                         new FunctionGroupId("GroupsTests.Gains", AssignerRegularity.PerConsole, 2));

            // Fader1 is first in the control group and GainB is first in the function group, so 3
            // sent on fader1 reaches gainB.
            Assert.True(SpinWait.SpinUntil(() => { fader1.Send(new IntValueEventArgs(3)); return gainB == 3; }, s_timeout));
            Assert.True(SpinWait.SpinUntil(() => { fader2.Send(new IntValueEventArgs(5)); return gainA == 5; }, s_timeout));
            // gainB still holds 3 after fader2's sends, which shows that fader2 reached only
            // GainA.
            Assert.Equal(3, gainB);
            Assert.Same(functions, controls.GetAssignedFunctionGroup());
            // The link is recorded both ways. The control group knows its function group, and the
            // function group lists this control group.
            Assert.Equal(new[] { controls.Id }, functions.GetControlGroups().Select(c => c.Id));
        }

        [Fact]
        public void SwappingANestedGroupReassignsTheNestedControlGroup()
        {
            _ = TestAssigner.Instance;
            int? mute = null, solo = null;
            new EventIntAssignerFunction("GroupsTests.Mute", AssignerRegularity.PerConsole, 2, 0, v => mute = v);
            new EventIntAssignerFunction("GroupsTests.Solo", AssignerRegularity.PerConsole, 2, 0, v => solo = v);
            var key = MakeControl("GroupsTests.Key");

            var keys = new ControlGroup("GroupsTests.Keys", AssignerRegularity.PerConsole, 2).AddControl("GroupsTests.Key");
            // Keys is nested inside Top, so the control reaches its function only through the
            // nested assignment.
            var top = new ControlGroup("GroupsTests.Top", AssignerRegularity.PerConsole, 2).AddControlGroup(keys);
            new FunctionGroup("GroupsTests.MuteKeys", AssignerRegularity.PerConsole, 2).AddFunction("GroupsTests.Mute");
            var soloKeys = new FunctionGroup("GroupsTests.SoloKeys", AssignerRegularity.PerConsole, 2).AddFunction("GroupsTests.Solo");
            // The nested group is named by id and found when the parent is first applied.
            var topFunctions = new FunctionGroup("GroupsTests.TopFunctions", AssignerRegularity.PerConsole, 2)
                .AddFunctionGroup("GroupsTests.MuteKeys", swapPoint: "KeyMode");

            GroupManager.Instance.Assign(top, topFunctions);
            Assert.True(SpinWait.SpinUntil(() => { key.Send(new IntValueEventArgs(1)); return mute == 1; }, s_timeout));

            // Swapping at KeyMode puts SoloKeys in place of MuteKeys inside TopFunctions. The
            // nested keys group is expected to follow.
            topFunctions.Swap("KeyMode", soloKeys);
            Assert.True(SpinWait.SpinUntil(() => { key.Send(new IntValueEventArgs(2)); return solo == 2; }, s_timeout));
            // Clearing mute and then sending 4 checks that the key no longer reaches Mute after
            // the swap.
            mute = null;
            key.Send(new IntValueEventArgs(4));
            Assert.Null(mute);
            // The nested control group itself, not only Top, records SoloKeys as its assigned
            // group.
            Assert.Same(soloKeys, keys.GetAssignedFunctionGroup());
        }

        [Fact]
        public void AFunctionGroupOfTheWrongSizeIsNotApplied()
        {
            _ = TestAssigner.Instance;
            int? pan = null;
            new EventIntAssignerFunction("GroupsTests.Pan", AssignerRegularity.PerConsole, 2, 0, v => pan = v);
            var encoder1 = MakeControl("GroupsTests.Encoder1");
            // Encoder2 is made so that both members of the two-control group exist. The
            // one-function group cannot cover both of them.
            MakeControl("GroupsTests.Encoder2");
            var encoders = new ControlGroup("GroupsTests.Encoders", AssignerRegularity.PerConsole, 2)
                .AddControl("GroupsTests.Encoder1")
                .AddControl("GroupsTests.Encoder2");
            var oneFunction = new FunctionGroup("GroupsTests.OnePan", AssignerRegularity.PerConsole, 2).AddFunction("GroupsTests.Pan");

            GroupManager.Instance.Assign(encoders, oneFunction);

            // There is no positive event to poll for here, so the test waits a fixed time for the
            // manager's thread and then checks that nothing was assigned.
            Thread.Sleep(200);
            encoder1.Send(new IntValueEventArgs(6));
            Assert.Null(pan);
            // The mismatched group leaves encoder1 with no function at all, not only without Pan.
            Assert.False(encoder1.FunctionAssigned);
        }

        [Fact]
        public void ADefaultOnSelectionFunctionMadeAfterTheInitialSelectionsIsMadeWithoutASelection()
        {
            _ = TestAssigner.Instance;
            // Makes the initial selections first, so the default-on function below is built after
            // them.
            GroupSelectionFunction.MakeInitialSelections();

            // The test expects only that building with defaultOn true and a null intercancel set
            // throws nothing.
            Assert.Null(Record.Exception(() =>
                new GroupSelectionFunction("GroupsTests.LateSelect", AssignerRegularity.PerConsole, 2, 0, new[] { "Late" }, null, defaultOn: true)));
        }

        [Fact]
        public void PressingASelectedFunctionThatAllowsSwitchOffLeavesTheSwitchOffGroupSwappedIn()
        {
            _ = TestAssigner.Instance;
            var modeOffId = new FunctionGroupId("GroupsTests.ModeOff", AssignerRegularity.PerConsole, 2);
            new FunctionGroup(modeOffId);
            new FunctionGroup("GroupsTests.ModeA", AssignerRegularity.PerConsole, 2);
            var modes = new FunctionGroup("GroupsTests.Modes", AssignerRegularity.PerConsole, 2)
                .AddFunctionGroup("GroupsTests.ModeA", swapPoint: "Mode");
            // selectOff is the set's switch-off target. Both swappers act on the Mode swap point
            // of Modes: A puts ModeA there, and Off puts ModeOff there.
            var intercancelSet = new GroupSelectionFunctionIntercancelSet();
            var selectA = new GroupSelectionFunction("GroupsTests.SelectModeA", AssignerRegularity.PerConsole, 2, 0, new[] { "A" }, intercancelSet, allowSwitchOff: true);
            var selectOff = new GroupSelectionFunction("GroupsTests.SelectModeOff", AssignerRegularity.PerConsole, 2, 0, new[] { "Off" }, intercancelSet);
            intercancelSet.SelectOnSwitchOffFunction = selectOff;
            selectA.FunctionGroupSwapper.AddGroup("Mode", modes.Id, new FunctionGroupId("GroupsTests.ModeA", AssignerRegularity.PerConsole, 2));
            selectOff.FunctionGroupSwapper.AddGroup("Mode", modes.Id, modeOffId);

            // The first press and release selects A, the second switches it off.
            for (var i = 0; i < 2; i++)
            {
                // A switch-off selection needs the release as well as the press, so each round
                // sends both.
                selectA.Input(SwitchValueEventArgs.Press);
                selectA.Input(SwitchValueEventArgs.Release);
            }

            // After the second round switches A off, the swap point holds ModeOff, the group of
            // the set's switch-off function.
            Assert.Equal(new[] { modeOffId }, modes.GetContainedFunctionGroupIds());
        }

        [Fact]
        public void AssignNoFunctionsHandsTheControlsToTheAssignersNoFunction()
        {
            _ = TestAssigner.Instance;
            int? level = null;
            new EventIntAssignerFunction("GroupsTests.Level", AssignerRegularity.PerConsole, 2, 0, v => level = v);
            var meterKnob = MakeControl("GroupsTests.MeterKnob");
            var meters = new ControlGroup("GroupsTests.Meters", AssignerRegularity.PerConsole, 2).AddControl("GroupsTests.MeterKnob");
            var levels = new FunctionGroup("GroupsTests.Levels", AssignerRegularity.PerConsole, 2).AddFunction("GroupsTests.Level");
            GroupManager.Instance.Assign(meters, levels);
            Assert.True(SpinWait.SpinUntil(() => { meterKnob.Send(new IntValueEventArgs(7)); return level == 7; }, s_timeout));

            // The control group is passed by id here, while the later test passes the group
            // object.
            GroupManager.Instance.AssignNoFunctions(meters.Id);

            // The group's "No Function" id is the one the Assigner made its NoFunction under.
            Assert.True(SpinWait.SpinUntil(
                () => meterKnob.GetFunctionAsString().Contains(Assigner.TheAssigner.NoFunction.ToString()), s_timeout));
            // Clearing level and then sending 8 checks that the knob no longer reaches Level.
            level = null;
            meterKnob.Send(new IntValueEventArgs(8));
            Assert.Null(level);
            // Assigning no functions also removes the group's record of an assigned function
            // group.
            Assert.Null(meters.GetAssignedFunctionGroup());
        }

        [Fact]
        public void AssignNoFunctionsPassesOverANestedGroupIdThatWasNeverMadeAndReachesTheNextNestedGroup()
        {
            _ = TestAssigner.Instance;
            var padKey = MakeControl("GroupsTests.PadKey");
            var pads = new ControlGroup("GroupsTests.Pads", AssignerRegularity.PerConsole, 2).AddControl("GroupsTests.PadKey");
            var parent = new ControlGroup("GroupsTests.PadsParent", AssignerRegularity.PerConsole, 2)
                .AddControlGroup("GroupsTests.NeverMade")
                .AddControlGroup(pads);

            // The parent lists an id under which no group was made, placed before pads. The walk
            // is expected to pass over it and still reach pads.
            GroupManager.Instance.AssignNoFunctions(parent);

            Assert.True(SpinWait.SpinUntil(
                () => padKey.GetFunctionAsString().Contains(Assigner.TheAssigner.NoFunction.ToString()), s_timeout));
        }

        [Fact]
        public void ListingResolvedNestedGroupIdsGivesNullForANestedGroupIdThatWasNeverMade()
        {
            var drums = new ControlGroup("GroupsTests.Drums", AssignerRegularity.PerConsole, 2);
            var parent = new ControlGroup("GroupsTests.DrumsParent", AssignerRegularity.PerConsole, 2)
                .AddControlGroup("GroupsTests.DrumsNeverMade")
                .AddControlGroup(drums);
            // Resolves the nested groups first. The id list read afterwards keeps one entry for
            // each position.
            parent.GetContainedControlGroups();

            // The id that named no group reads as null in its place, and drums keeps its second
            // position.
            Assert.Equal(new[] { null, drums.Id }, parent.GetContainedControlGroupIds());
        }
    }
}
