/*
 * Holds a LayeringTarget value limited to a set of valid entries. It is shown through an assigner
 * whose entry names can be replaced at run time and is stored in the general file with no
 * grouping. Changes reach listeners only through LayeringTargetChanged, which is raised from
 * UpdateHardware.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class LayeringTargetSelectionFunction : EnumGenericFunction<LayeringTarget>
    {
        /// <summary>
        /// Would be null if the assigner set in the constructor were of another type;
        /// SetLayeringTargetNames depends on it being the custom-names assigner.
        /// </summary>
        private CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget> EnumFunction => GenericAssignerFunction as CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget>;

        /// <summary>
        /// A null validEntries is passed straight to the base. The assigner is created with null as
        /// its last argument, and names are supplied later through SetLayeringTargetNames.
        /// </summary>
        public LayeringTargetSelectionFunction(string name,
                                               AssignerRegularity regularity,
                                               int regular,
                                               int index,
                                               LayeringTarget initValue,
                                               IEnumerable<LayeringTarget> validEntries = null) :
            base(new EnumValueEventArgs<LayeringTarget>(initValue), validEntries)
        {
            var functionId = new FunctionId(name, regularity, regular, index);

            SetFunctions(new CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget>(functionId, s_legends, this, DisplayAs.NoDialogStringLineWithSeparator, null),
                         new MementoFileStorageGenericStorage(this, FileStorageFileId.General),
                         new NoGenericGrouping(this));
        }

        public void SetLayeringTargetNames(Dictionary<LayeringTarget, string> entriesAndNames)
        {
            EnumFunction.SetCustomEntryNames(entriesAndNames);
        }

        public void SetLayeringTargetValidEntries(LayeringTarget[] validLayeringTargets)
        {
            UpdateValidEnumEntries(validLayeringTargets);
        }

        protected override void UpdateHardware()
        {
            LayeringTargetChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LayeringTargetChanged;
        private static readonly string[] s_legends = { "LaTg", "Layering Target" };
    }
}
