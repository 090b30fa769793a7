/*
 * Tests how the assigner joins surface controls to functions. A function registers itself under
 * its id when it is constructed. AssignById joins a control to a function by that id, and from
 * then on each value the control sends reaches the function's callback. Every test shares the one
 * assigner that TestAssigner hands out, so registrations outlive a test. That is why each test
 * gives its functions and controls their own "AssignerTests." names; a reused function id throws.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The process's one assigner, a LocalAssigner as the program's own assigner is.
    /// </summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        /// <summary>
        /// Guards Instance so that tests running in parallel cannot both see no assigner and each
        /// build one.
        /// </summary>
        private static readonly object s_lock = new object();

        /// <summary>
        /// Private, so Instance is the only way to get this assigner.
        /// </summary>
        private TestAssigner() : base(64, 64)
        {
        }

        public static Assigner Instance
        {
            get
            {
                lock (s_lock)
                {
                    // When the process already has an assigner, that one is returned instead of a
                    // second being built.
                    return Assigner.TheAssigner ?? new TestAssigner();
                }
            }
        }
    }

    public class AssignerTests
    {
        [Fact]
        public void AssignById_JoinsTheControlToTheFunction_AndAControlValueReachesTheFunctionWithinItsRange()
        {
            var assigner = TestAssigner.Instance;
            int? received = null;
            new EventIntAssignerFunction("AssignerTests.Gain", AssignerRegularity.PerConsole, 1, 0, value => received = value,
                                         minValue: 0, maxValue: 10);
            var control = new EventAssignerControl(new ControlId("AssignerTests.GainKnob", AssignerRegularity.PerConsole, 1, 0));
            PrepareEventArgs prepared = null;
            control.PrepareChanged += (sender, e) => prepared = e;

            // A FunctionId built from the same name, regularity and regulars finds the function,
            // so joining needs no reference to the function object.
            assigner.AssignById(control, new FunctionId("AssignerTests.Gain", AssignerRegularity.PerConsole, 1, 0));
            control.Send(new IntValueEventArgs(7));
            Assert.Equal(7, received);

            // 15 lies past maxValue, so the function receives 10, the top of its 0–10 range.
            control.Send(new IntValueEventArgs(15));
            Assert.Equal(10, received);

            // The prepare event the control received carries the function's travel, with 10 as its
            // top from maxValue.
            var intPrepared = Assert.IsType<IntPrepareEventArgs>(prepared);
            Assert.Equal(10, intPrepared.TravelMax);
        }

        [Fact]
        public void AScrollOfThreeStepsWithNoRateLimitPressesTheUpSwitchThreeTimes()
        {
            var assigner = TestAssigner.Instance;
            int presses = 0;
            var up = new EventSwitchAssignerFunction("AssignerTests.ScrollUp", AssignerRegularity.PerConsole, 1, 0, null,
                                                     e => { if (e.SwitchValue == SwitchEventType.OnModeToggle) presses++; });
            var scroll = new SwitchesToScroll(up.Id, null, "AssignerTests.Scroll", new[] { "SCRL" });
            var knob = new EventAssignerControl(new ControlId("AssignerTests.ScrollKnob", AssignerRegularity.PerConsole, 1, 0));
            assigner.AssignById(knob, scroll.ScrollFunctionId);

            // A scroll of 3 steps turns into three toggles of the up switch.
            knob.Send(new ScrollValueEventArgs(3));

            Assert.Equal(3, presses);
        }

        [Fact]
        public void ADisabledFunctionDropsControlInputUntilEnabledAgain()
        {
            var assigner = TestAssigner.Instance;
            int? received = null;
            var function = new EventIntAssignerFunction("AssignerTests.Enableable", AssignerRegularity.PerConsole, 1, 0, value => received = value);
            var control = new EventAssignerControl(new ControlId("AssignerTests.EnableableKnob", AssignerRegularity.PerConsole, 1, 0));
            assigner.AssignById(control, function.Id);

            // While the function is disabled, the value 3 must not reach the callback, so received
            // stays null.
            function.SetEnable(FunctionEnableState.Disabled);
            control.Send(new IntValueEventArgs(3));
            Assert.Null(received);

            function.SetEnable(FunctionEnableState.Enabled);
            control.Send(new IntValueEventArgs(4));
            Assert.Equal(4, received);
        }

        [Fact]
        public void ADisableableSwitchControlTakesItsInputDisabledStateFromTheLedOfItsDisableInputFunction()
        {
            // Only makes sure the shared assigner exists before the functions below register with
            // it.
            _ = TestAssigner.Instance;
            var disableInput = new EventSwitchAssignerFunction("AssignerTests.DisableInput", AssignerRegularity.PerConsole, 1, 0, null, e => { });
            var adaptor = new DisableableSwitchControl("AssignerTests.Disableable", AssignerRegularity.PerConsole, 1, 0, disableInputFunctionId: disableInput.Id);

            // The disable-input function's LED going off is what sets the adaptor's InputDisabled.
            disableInput.SendToDisplays(LedValueEventArgs.Off);

            Assert.True(adaptor.InputDisabled);
        }

        [Fact]
        public void APressReleaseSwitchGivesItsTargetOneReleaseWhenTheButtonIsPressedAndReleased()
        {
            var assigner = TestAssigner.Instance;
            var received = new List<SwitchEventType>();
            var target = new EventSwitchAssignerFunction("AssignerTests.Momentary", AssignerRegularity.PerConsole, 1, 0, null,
                                                         e => received.Add(e.SwitchValue));
            new PressReleaseSwitch(target.Id, "AssignerTests.PressRelease");
            var button = new EventAssignerControl(new ControlId("AssignerTests.PressReleaseButton", AssignerRegularity.PerConsole, 1, 0));
            assigner.AssignById(button, new FunctionId("AssignerTests.PressRelease", AssignerRegularity.PerConsole, 1, 0));

            button.Send(SwitchValueEventArgs.Press);
            button.Send(SwitchValueEventArgs.Release);

            Assert.Equal(new[] { SwitchEventType.Press, SwitchEventType.Release }, received);
        }

        [Fact]
        public void ASecondFunctionWithTheSameIdIsRefused()
        {
            var assigner = TestAssigner.Instance;
            new EventIntAssignerFunction("AssignerTests.Twice", AssignerRegularity.PerConsole, 1, 0, value => { });

            Assert.Throws<InvalidOperationException>(() =>
                new EventIntAssignerFunction("AssignerTests.Twice", AssignerRegularity.PerConsole, 1, 0, value => { }));
            // Even though the second construction throws, the first registration stays findable
            // under that id.
            Assert.NotNull(((IAssignerInternals)assigner).FindFunctionLocally(new FunctionId("AssignerTests.Twice", AssignerRegularity.PerConsole, 1)));
        }
    }
}
