/*
 * Tests that view model trees link GUI property paths and method calls to assigner functions, and
 * link function output back to the properties. Each test builds a TestPageViewModel and adds
 * children with loader lambdas. It then calls RegisterElements with a root path and Load, which
 * runs those loaders under one ControlIdBuilder scope. Next it assigns the built control to a
 * recording or callback function and drives it either through the shared NotificationManager
 * singleton or from the function side. Control ids exist only after Load, so assignment always
 * follows it, and each page is disposed in a finally block. The last test checks that disposing
 * the update downloader returns while its check callback is still running.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.NucleusXViewModel;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;
using SoftwarePlatform = PRIRORA.TalbeVik.SoftwarePlatform;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A page as the program's root view model is one: children added by name, their controls
    /// built under a scope of the same names when the tree is loaded.
    /// </summary>
    internal sealed class TestPageViewModel : PRIRORA.LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Root name for the control ids built in Load, kept apart from the VmPath root given to
        /// RegisterElements; for example "VmTreeScope" as against "vmtree".
        /// </summary>
        private readonly string m_scopeName;
        /// <summary>
        /// Loaders run in the order their children were added.
        /// </summary>
        private readonly List<System.Action<ControlIdBuilder>> m_loaders = new List<System.Action<ControlIdBuilder>>();

        public TestPageViewModel(string scopeName)
        {
            m_scopeName = scopeName;
        }

        /// <param name="loadInScope">Called by Load with the page's scope.</param>
        public void Add(PRIRORA.LgxViewModel.LgxViewModel child, string name, System.Action<ControlIdBuilder> loadInScope)
        {
            // The name becomes the child's path segment, so "AdvancedHUISettings" under root
            // "vmtree" gives "vmtree.AdvancedHUISettings.Pan.BoolLedState".
            AddChildViewModel(child, name);
            // Only stored here; nothing is built until Load runs it.
            m_loaders.Add(loadInScope);
        }

        public override void Load()
        {
            // The base load runs first, and only then are the children's controls built.
            base.Load();
            // A fresh builder is made on each Load, with the same regularity and numbers as
            // ScopedId and the recording functions, so the ids it yields compare equal to theirs.
            // A loader that appends "AdvancedHUISettings" produces
            // "VmTreeScope.AdvancedHUISettings.Pan".
            var scope = new ControlIdBuilder(m_scopeName, AssignerRegularity.PerConsole, 1, 0);
            foreach (var loadInScope in m_loaders)
            {
                loadInScope(scope);
            }
        }
    }

    /// <summary>
    /// A function that keeps every value its controls send.
    /// </summary>
    internal sealed class RecordingFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// The id uses the same regularity and numbers as the page's controls. Input and output
        /// both start valid, so values flow both ways at once.
        /// </summary>
        public RecordingFunction(string name)
            : base(new FunctionId(name, AssignerRegularity.PerConsole, 1, 0), DisplayAs.Switch, null, InputValidity.Valid, OutputValidity.Valid)
        {
        }

        /// <summary>
        /// A plain list that the tests read straight after the call that sends, so they rely on
        /// those inputs arriving before that call returns.
        /// </summary>
        public List<ValueEventArgs> Inputs { get; } = new List<ValueEventArgs>();

        /// <summary>
        /// Every kind of event is kept, and callers filter with OfType or Cast; Cast throws if an
        /// unexpected kind arrived.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            Inputs.Add(e);
        }
    }

    /// <summary>
    /// A real function from 0 to 10 that keeps the values its controls send.
    /// </summary>
    internal sealed class RecordingRealFunction : RealAssignerFunction
    {
        public RecordingRealFunction(string name)
            : base(name, AssignerRegularity.PerConsole, 1, 0, DisplayAs.DisplayAsReal, 0, 0, 10)
        {
        }

        /// <summary>
        /// A blocking collection, because real values come on the view models' send queue and the
        /// tests wait for them with a timeout.
        /// </summary>
        public BlockingCollection<double> Inputs { get; } = new BlockingCollection<double>();

        protected internal override void Input(ValueEventArgs e)
        {
            // Events that carry no real value are dropped.
            if (e is RealValueEventArgs real)
            {
                Inputs.Add(real.RealValue);
            }
        }
    }

    public class ViewModelTests
    {
        /// <summary>
        /// Runs once before the first test, and the guard keeps a platform that was already set.
        /// </summary>
        static ViewModelTests()
        {
            // As the program's start does: the notification manager's version mapper needs it.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.Unset)
            {
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Linux);
            }
        }

        /// <summary>
        /// All tests share this singleton, so each test registers under its own root path and scope
        /// name.
        /// </summary>
        private static NotificationManager Notifications => Singleton<NotificationManager>.Instance;

        /// <summary>
        /// What a connection does with a value a GUI sends for the property at the path.
        /// </summary>
        private static void SetFromGui<T>(string path, T value)
        {
            // The path is hashed to the property id, the same hash the first test finds in a
            // property's Id. The value is then serialized as an LgxProperty of T into the stream
            // that SetPropertyValue reads.
            Notifications.SetPropertyValue(new VmPath(path).GetHash(), new MemoryStream(new LgxProperty<T>(value).SerializeThis()));
        }

        /// <summary>
        /// Matches the regularity and numbers of the page's builder, so Assert.Equal compares like
        /// ids.
        /// </summary>
        private static ControlId ScopedId(string name) => new ControlId(name, AssignerRegularity.PerConsole, 1, 0);

        [Fact]
        public void ATreeRegisteredAndLoadedExposesItsChildrenUnderTheirPaths()
        {
            var assigner = TestAssigner.Instance;
            var page = new TestPageViewModel("VmTreeScope");
            var hui = new AdvancedHUISettingsViewModel();
            // Appending the child name makes the control scope follow the VmPath:
            // "VmTreeScope.AdvancedHUISettings" beside "vmtree.AdvancedHUISettings".
            page.Add(hui, "AdvancedHUISettings", scope => hui.LoadInScope(scope.AppendName("AdvancedHUISettings")));
            var banks = new LgxListSelectionViewModel();
            page.Add(banks, "UserBanks", scope => banks.LoadInScope(scope.AppendName("UserBanks")));

            // Registration gives the paths; Load then builds the controls.
            page.RegisterElements(new VmPath("vmtree"));
            page.Load();

            // Properties carry the hash of their path, two and three levels down.
            Assert.Equal(new VmPath("vmtree.AdvancedHUISettings.Pan.BoolLedState").GetHash(), hui.Pan.BoolLedState.Id);
            Assert.Equal(new VmPath("vmtree.UserBanks.SelectedOption.IntValue").GetHash(), banks.SelectedOption.IntValue.Id);

            // Load built each control under the scope of the same names; a GUI call of an action
            // at its path reaches the function the control is assigned to.
            Assert.Equal(ScopedId("VmTreeScope.AdvancedHUISettings.Pan"), hui.Pan.ControlId);
            var pan = new RecordingFunction("VmTree.Pan");
            // The control id exists only after Load, so assignment comes after it.
            assigner.AssignById(hui.Pan.ControlId, pan.Id);
            Notifications.InvokeMethod("vmtree.AdvancedHUISettings.Pan.SendPressRelease");
            // One call yields a press followed by a release; events of other kinds are filtered
            // out.
            Assert.Equal(new[] { SwitchEventType.Press, SwitchEventType.Release }, pan.Inputs.OfType<SwitchValueEventArgs>().Select(s => s.SwitchValue));

            // Disposing the tree takes its paths away again.
            page.Dispose();
            Notifications.InvokeMethod("vmtree.AdvancedHUISettings.Pan.SendPressRelease");
            // The unregistered path reaches nothing, and the call does not throw; the count stays
            // at the two switch events.
            Assert.Equal(2, pan.Inputs.Count);
        }

        [Fact]
        public void AValueSetFromTheGuiReachesTheBoundFunction_AndAFunctionChangeReachesTheProperty()
        {
            var assigner = TestAssigner.Instance;
            int? received = null;
            // The callback keeps the last value the function received, within the range 0 to 10.
            var gain = new EventIntAssignerFunction("VmSet.Gain", AssignerRegularity.PerConsole, 1, 0, value => received = value,
                                                    minValue: 0, maxValue: 10);
            var page = new TestPageViewModel("VmSetScope");
            var knob = new LgxIntAssignerControlViewModel();
            page.Add(knob, "Gain", scope => knob.BuildAssignerControl(scope, "Gain"));
            page.RegisterElements(new VmPath("vmset"));
            page.Load();
            // Assigning prepares the control, which carries the function's range to the view
            // model.
            assigner.AssignById(knob.ControlId, gain.Id);
            try
            {
                // The function's range arrives with its prepare.
                Assert.Equal(0, knob.MinVal.GetValue());
                Assert.Equal(10, knob.MaxVal.GetValue());

                // GUI to function: the request goes to the function and is clamped there; the
                // property itself waits for the function to show a value.
                SetFromGui("vmset.Gain.IntValue", 7);
                Assert.Equal(7, received);
                SetFromGui("vmset.Gain.IntValue", 15);
                // 15 is above the maximum of 10, so the function receives 10.
                Assert.Equal(10, received);
                // The property keeps 0 because the function has not sent anything to its displays.
                Assert.Equal(0, knob.IntValue.GetValue());

                // Function to GUI.
                gain.SendToDisplays(new IntValueEventArgs(3));
                Assert.Equal(3, knob.IntValue.GetValue());
            }
            finally
            {
                page.Dispose();
            }
        }

        [Fact]
        public void AFunctionHeldByAViewModelIsPressedByTheControlsAssignedToIt()
        {
            var assigner = TestAssigner.Instance;
            var page = new TestPageViewModel("VmFunctionScope");
            var scrollUp = new LgxSwitchLedAssignerFunctionViewModel();
            // As the plugin mixer page does: the function is named apart from the child.
            page.Add(scrollUp, "ScrollUpFunction", scope => scrollUp.BuildAssignerFunction(scope, "ScrollUp", DisplayAs.Switch, new[] { "ScrU, Scroll Up" }));
            var key = new LgxSwitchLedAssignerControlViewModel();
            page.Add(key, "Key", scope => key.BuildAssignerControl(scope, "Key"));
            page.RegisterElements(new VmPath("vmfunction"));
            page.Load();
            // The id is put together by hand from the scope and the function name,
            // "VmFunctionScope" plus "ScrollUp".
            assigner.AssignById(key.ControlId, new FunctionId("VmFunctionScope.ScrollUp", AssignerRegularity.PerConsole, 1, 0));
            try
            {
                Assert.Equal(new VmPath("vmfunction.ScrollUpFunction.BoolLedState").GetHash(), scrollUp.BoolLedState.Id);

                // The key is held: the function's state and the key's LED are lit.
                Notifications.InvokeMethod("vmfunction.Key.SendPressOnly");
                Assert.True(scrollUp.BoolLedState.GetValue());
                Assert.True(key.BoolLedState.GetValue());

                Notifications.InvokeMethod("vmfunction.Key.SendRelease");
                Assert.False(scrollUp.BoolLedState.GetValue());
                Assert.False(key.BoolLedState.GetValue());

                // On and off are not presses.
                Notifications.InvokeMethod("vmfunction.Key.SendOn");
                // The state was already false after the release, and SendOn leaves it false.
                Assert.False(scrollUp.BoolLedState.GetValue());
            }
            finally
            {
                page.Dispose();
            }
        }

        [Fact]
        public void TheSaveLoadPanelSendsItsFileCommandsForItsRegistry()
        {
            var assigner = TestAssigner.Instance;
            var fileCommands = new RecordingFunction("VmSaveLoad.FileCommands");
            var page = new TestPageViewModel("VmSaveLoadScope");
            // The panel roots its control ids at its own name and not at the page scope, as the
            // assignment below shows. The registry name is carried in every request.
            var panel = new SaveLoadPanel("VmSaveLoadRoot", "SaveLoadTestRegistry");
            page.Add(panel, "SaveLoad", scope => panel.LoadInScope(scope.AppendName("SaveLoad")));
            page.RegisterElements(new VmPath("vmsaveload"));
            page.Load();
            assigner.AssignById(new ControlId("VmSaveLoadRoot.SaveLoad.FileCommands", AssignerRegularity.PerConsole), fileCommands.Id);
            try
            {
                // The profile text becomes the file path of a save request.
                panel.CurrentProfile.StringDisplay.SetValue("Mix A");
                Notifications.InvokeMethod("vmsaveload.SaveLoad.PerformSave");
                Notifications.InvokeMethod("vmsaveload.SaveLoad.PerformResetToDefaults");

                // Casts throw if any input is not a settings file request, so the test also checks
                // that nothing else was sent.
                var requests = fileCommands.Inputs.Cast<FileOperationRequestValueEventArgs>().Select(r => (SettingsFileOperationRequest)r.Request).ToList();
                Assert.Equal(new[] { FileOperation.Save, FileOperation.Clear }, requests.Select(r => r.SettingsFileOperation));
                // Reset to defaults is sent as Clear with no path.
                Assert.Equal(new[] { "Mix A", null }, requests.Select(r => r.OperationFilePath));
                Assert.All(requests, r => Assert.Equal("SaveLoadTestRegistry", r.ClientRegistryName));
            }
            finally
            {
                page.Dispose();
            }
        }

        [Fact]
        public void ALabelEditedToBlanksIsSentEmptyWithTheDefaultStatus()
        {
            var assigner = TestAssigner.Instance;
            var name = new RecordingFunction("VmLabel.Name");
            var page = new TestPageViewModel("VmLabelScope");
            var label = new LgxEditableLabelDisplayViewModel(8);
            page.Add(label, "Name", scope => label.BuildAssignerControl(scope, "Name"));
            page.RegisterElements(new VmPath("vmlabel"));
            page.Load();
            assigner.AssignById(label.ControlId, name.Id);
            try
            {
                // Blanks alone go out as an empty name with Default status, while real text goes
                // out with User status.
                SetFromGui("vmlabel.Name.LabelDisplayText", "   ");
                SetFromGui("vmlabel.Name.LabelDisplayText", "Gtr");

                var sent = name.Inputs.Cast<LongNameSetValueEventArgs>().Select(n => (n.LongName, n.LongNameEditStatus));
                // The order matches the two sets above, blanks first.
                Assert.Equal(new[] { ("", NameEditStatus.Default), ("Gtr", NameEditStatus.User) }, sent);
            }
            finally
            {
                page.Dispose();
            }
        }

        [Fact]
        public void AReadOnlyOutputClearsAnIntListAndHoldsBackLaterValues()
        {
            var assigner = TestAssigner.Instance;
            var slots = new RecordingFunction("VmIntList.Slots");
            var page = new TestPageViewModel("VmIntListScope");
            var list = new LgxIntListAssignerControlViewModel();
            page.Add(list, "Slots", scope => list.BuildAssignerControl(scope, "Slots"));
            page.RegisterElements(new VmPath("vmintlist"));
            page.Load();
            assigner.AssignById(list.ControlId, slots.Id);
            try
            {
                slots.SendToDisplays(new IntListValueEventArgs(new List<int> { 1, 2 }));
                Assert.Equal(new[] { 1, 2 }, list.IntList.GetValue());

                slots.SetValidity(outputValidity: OutputValidity.ReadOnly);
                // Turning output read-only empties the list at once.
                Assert.Empty(list.IntList.GetValue());
                slots.SendToDisplays(new IntListValueEventArgs(new List<int> { 3 }));
                // Values sent while read-only are dropped, so { 3 } never shows.
                Assert.Empty(list.IntList.GetValue());

                slots.SetValidity(outputValidity: OutputValidity.Valid);
                slots.SendToDisplays(new IntListValueEventArgs(new List<int> { 4 }));
                // After output is valid again the next value shows; the dropped { 3 } does not
                // come back.
                Assert.Equal(new[] { 4 }, list.IntList.GetValue());
            }
            finally
            {
                page.Dispose();
            }
        }
        [Fact]
        public void ARealValueSetFromTheGuiGoesThroughTheLawToTheFunction_AndTheFunctionValueComesBack()
        {
            var assigner = TestAssigner.Instance;
            var level = new RecordingRealFunction("VmReal.Level");
            var page = new TestPageViewModel("VmRealScope");
            var fader = new LgxRealAssignerControlViewModel();
            page.Add(fader, "Level", scope => fader.BuildAssignerControl(scope, "Level"));
            page.RegisterElements(new VmPath("vmreal"));
            page.Load();
            assigner.AssignById(fader.ControlId, level.Id);
            try
            {
                // The prepare gives the range and a law.
                Assert.Equal(0, fader.Value.Minimum.GetValue());
                Assert.Equal(10, fader.Value.Maximum.GetValue());

                // A value typed at the GUI is mapped to a control position and back, and sent on
                // the view models' send queue.
                SetFromGui("vmreal.Level.Value.InputValue", 4.0);
                // Waits up to five seconds because the value is sent from the send queue and not
                // on this thread.
                Assert.True(level.Inputs.TryTake(out double sent, TimeSpan.FromSeconds(5)), "No value reached the function");
                // Compared to six decimal places, since the value goes through the law to a
                // control position and back.
                Assert.Equal(4.0, sent, 6);

                // A value beyond the range is clamped through the control position; sent at once
                // or after the send interval, whichever applies.
                SetFromGui("vmreal.Level.Value.InputValue", 25.0);
                // 25 is above the maximum of 10 and comes out as 10 after the mapping.
                Assert.True(level.Inputs.TryTake(out sent, TimeSpan.FromSeconds(5)), "No value reached the function");
                Assert.Equal(10.0, sent, 6);

                // The function's value comes back to the view model, with its display string.
                level.SendToDisplays(new RealValueEventArgs(6.5));
                Assert.Equal(6.5, fader.Value.InputValue.GetValue(), 6);
                // Only checks that a display string exists; its format is not asserted.
                Assert.False(string.IsNullOrEmpty(fader.Value.DisplayString.GetValue()));
            }
            finally
            {
                page.Dispose();
            }
        }

        [Fact]
        public void DisposingTheUpdateDownloaderWhileAnUpdateCheckCompletesDoesNotHang()
        {
            var downloader = new PRIRORA.TalbeVik.SoftwareUpdate.SoftwareUpdateDownloader();
            var completing = new System.Threading.ManualResetEventSlim();
            var letComplete = new System.Threading.ManualResetEventSlim();
            // The check of an unknown host fails, and its callback holds the worker while it runs.
            downloader.CheckForUpdateFileAsync(new PRIRORA.TalbeVik.SoftwareUpdate.SoftwareData("os", "product", "1", "guid"), _ => { completing.Set(); letComplete.Wait(10000); });
            // The callback is running before Dispose is called.
            Assert.True(completing.Wait(10000));

            // Dispose runs on another task so this thread stays free to release the callback.
            var disposing = System.Threading.Tasks.Task.Run(() => downloader.Dispose());
            // Gives Dispose time to start while the callback still holds the worker.
            System.Threading.Thread.Sleep(300);
            letComplete.Set();

            // Dispose must return within five seconds of the callback being released.
            Assert.True(disposing.Wait(5000));
        }
    }
}
