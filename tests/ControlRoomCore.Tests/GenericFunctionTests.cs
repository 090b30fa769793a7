/*
 * Checks four behaviours of the generic function library: migrating a memento value saved under an
 * obsolete signature into a renamed switch, leaving that value unmigrated when the file version is
 * outside the scheme's range, ending a function overrider inactive when its restriction is removed
 * while activation is still running, and keeping a regularity selection on its current regular
 * when it is given one it does not accept. The two migration tests share RenamedSwitch. It
 * restarts the shared test storage provider before it makes the function and registers a
 * RenameScheme on the user console storage, so each of these tests starts from a fresh program
 * start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class GenericFunctionTests
    {
        /// <summary>
        /// A function renamed between versions: a value saved under the old name goes to the new.
        /// </summary>
        private sealed class RenameScheme : MigrationScheme
        {
            /// <summary>
            /// The scheme covers memento versions 0 to 1. The test that passes 1 as its first
            /// version number is migrated, and the one that passes 2 is not.
            /// </summary>
            public RenameScheme(string oldSignature, string newSignature)
            {
                ObsoleteMementoDataSignatures = new[] { oldSignature };
                ExpectedNewFunctionSignatures = new[] { newSignature };
                LowestMementoVersion = 0;
                HighestMementoVersion = 1;
            }

            public override string Name => "RenameScheme";

            /// <summary>
            /// Pairs each obsolete signature with the new signature at the same index and carries
            /// the orphan value across under the new one. Indexing the dictionary throws
            /// KeyNotFoundException if the orphan values lack an obsolete signature.
            /// </summary>
            public override List<SignatureAndValue> MigrateData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals, IReadOnlyList<string> unassignedFunctionSignatures)
            {
                return ObsoleteMementoDataSignatures.Zip(ExpectedNewFunctionSignatures,
                    (oldSignature, newSignature) => new SignatureAndValue(newSignature, orphanMementoSignaturesAndVals[oldSignature])).ToList();
            }
        }

        /// <summary>
        /// A layer selection of the GPI kind: only PerLayer regulars are accepted.
        /// </summary>
        private sealed class LayerSelectionFunction : RegularityRegularGenericFunction
        {
            /// <summary>
            /// Starts at PerLayer regular 1 and accepts only PerLayer. SetFunctions attaches the
            /// assigner function under the given name, with no storage and no grouping.
            /// </summary>
            public LayerSelectionFunction(string name)
                : base(new RegularityRegularValueEventArgs(AssignerRegularity.PerLayer, 1), new[] { AssignerRegularity.PerLayer })
            {
                SetFunctions(new RegularityRegularGenericAssignerFunction(name, AssignerRegularity.PerConsole, 0, 0, new[] { "Layer" }, this),
                    GenericFunctionResources.MakeGenericStorage(GenericFunctionStorageClass.NoStorage, this, AssignerRegularity.PerConsole),
                    GenericFunctionResources.MakeGenericGrouping(GenericFunctionGroupingClass.NoGrouping, this));
            }

            /// <summary>
            /// Left empty because the test checks only the held value.
            /// </summary>
            protected override void UpdateHardware()
            {
            }
        }

        /// <summary>
        /// Returns the switch, the storage that holds it and the obsolete signature. The obsolete
        /// signature is the new name plus ".Old", at the same regularity and regulars.
        /// </summary>
        private static (SwitchBoolGenericFunction, MementoFileStorage, string) RenamedSwitch(string name)
        {
            _ = TestAssigner.Instance;
            var provider = TestMementoFileStorageProvider.Instance;
            // A program start: the storage learns its functions' signatures at its first load.
            provider.Restart();
            var function = new SwitchBoolGenericFunction(name, AssignerRegularity.PerConsole, 0, 0, new[] { "Sw" },
                storageClass: GenericFunctionStorageClass.MementoFileStorage);
            // A regularity with no file of its own is kept in the user console file.
            var storage = provider.GetMementoFileStorage(FileStorageFileId.UserConsole, FileStorageCategory.Passive);
            string oldSignature = new FunctionId(name + ".Old", AssignerRegularity.PerConsole, 0, 0).SignatureString();
            storage.RegisterMigrationScheme(new RenameScheme(oldSignature, function.GenericAssignerFunction.Id.SignatureString()));
            return (function, storage, oldSignature);
        }

        [Fact]
        public void AValueSavedUnderAnObsoleteSignatureIsMigratedIntoTheRenamedFunction()
        {
            var (function, storage, oldSignature) = RenamedSwitch("GenericFunctionTests.Migrated");

            storage.ApplyLoadDataFromMemento(new Dictionary<string, ValueEventArgs> { { oldSignature, BoolValueEventArgs.True } }, 1, 2);

            Assert.True(function.LocallyOnWithoutGrouping);
            // A load that migrated a value is expected not to mark the storage as changed.
            Assert.False(storage.ValuesChanged);
        }

        [Fact]
        public void AFileVersionOutsideTheSchemesRangeIsNotMigrated()
        {
            var (function, storage, oldSignature) = RenamedSwitch("GenericFunctionTests.NotMigrated");

            // File version 2 lies above HighestMementoVersion 1, so the scheme is not applied and
            // the switch stays off.
            storage.ApplyLoadDataFromMemento(new Dictionary<string, ValueEventArgs> { { oldSignature, BoolValueEventArgs.True } }, 2, 2);

            Assert.False(function.LocallyOnWithoutGrouping);
        }

        /// <summary>
        /// An overrider whose activation waits at a gate, so another thread can act meanwhile.
        /// </summary>
        private sealed class GatedOverrider : FunctionOverrider
        {
            public readonly ManualResetEventSlim Activating = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
            /// <summary>
            /// Set by activation and cleared by deactivation. The race test reads it as the final
            /// state.
            /// </summary>
            public bool Active;

            public GatedOverrider() : base("GatedOverrider") { }

            protected override void ActivateRestriction()
            {
                Activating.Set();
                // Holds activation open so the test can start a removal meanwhile. The 5 s limit
                // keeps a stuck test from hanging.
                Gate.Wait(5000);
                Active = true;
            }

            protected override void DeactivateRestriction() => Active = false;
        }

        [Fact]
        public void ARestrictionRemovedWhileItsFirstSourceIsBeingAppliedEndsInactive()
        {
            var overrider = new GatedOverrider();
            var source = new object();
            var apply = Task.Run(() => overrider.ApplyRestriction(source));
            Assert.True(overrider.Activating.Wait(5000));

            var remove = Task.Run(() => overrider.RemoveRestriction(source));
            // Gives the removal up to 500 ms to run or to block while activation is held at the
            // gate. Either way, the gate opens next.
            remove.Wait(500);
            overrider.Gate.Set();
            Task.WaitAll(apply, remove);

            // The removal was started after the apply, so the final state must be inactive even
            // though activation finished last.
            Assert.False(overrider.Active);
        }

        [Fact]
        public void ARegularOutOfRangeLeavesTheRegularitySelectionOnItsCurrentValueRatherThanItsInitialOne()
        {
            _ = TestAssigner.Instance;
            var layer = new LayerSelectionFunction("GenericFunctionTests.LayerSelection");
            layer.SetValue(new RegularityRegularValueEventArgs(AssignerRegularity.PerLayer, 3));

            // Regular 9 is expected to be refused for PerLayer. The selection must stay on 3 and
            // not fall back to its initial 1.
            layer.SetValue(new RegularityRegularValueEventArgs(AssignerRegularity.PerLayer, 9));

            Assert.Equal(3, layer.CurrentRegularityRegularValue.Regular);
        }
    }
}
