using System;
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Specific type of Generic Function containing a list of targets for layering a UF1/UF8
    /// </summary>
    public class LayeringTargetSelectionFunction : EnumGenericFunction<LayeringTarget>
    {
        /// <summary>
        /// Short and long legend texts for the assigner function.
        /// </summary>
        private static readonly string[] s_legends = { "LaTg", "Layering Target" };
        /// <summary>
        /// The initial value is the default LayeringTarget, which the selector treats as no
        /// layering.
        /// </summary>
        private static readonly EnumValueEventArgs<LayeringTarget> s_initValue 
            = EnumValueEventArgs<LayeringTarget>.GetEnumValueEventArgs(default(LayeringTarget));


        /// <summary>
        /// Constructs a new <see cref="LayeringTargetSelectionFunction"/>.
        /// </summary>
        /// <param name="name">Name of the function.</param>
        /// <param name="regularity">Regularity for the function.</param>
        /// <param name="regular">Regular fro the function.</param>
        /// <param name="fileId">ID needed for accessing the storeage of the function.</param>
        /// <param name="validEntries">Takes a list of the valid layering targets.</param>
        public LayeringTargetSelectionFunction(string name, AssignerRegularity regularity, int regular, FileStorageFileId fileId,
            IReadOnlyList<LayeringTarget> validEntries = null) 
            : base(s_initValue, validEntries, false)
        {
            // The function id always uses 0 for its last field. Storage uses the given file id, so
            // the chosen target is stored, and no grouping is applied.
            SetFunctions(
                new CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget>(
                    new FunctionId(name, regularity, regular,0),
                    s_legends, this, DisplayAs.TextList ),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// The name infos of the layering targets where changed and the function name infos need to be updated.
        /// </summary>
        public event EventHandler LayeringTargetChanged;

        /// <summary>
        /// Returns the Enum function of this generic function.
        /// </summary>
        public CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget> EnumFunction => 
            GenericAssignerFunction as CustomEntryNamesEnumGenericAssignerFunction<LayeringTarget>;


        /// <summary>
        /// Sets the given name infos of the layering targets.
        /// </summary>
        /// <param name="entriesAndNames">Dictionary with layering targets mapped to names.</param>
        public void SetLayeringTargetNames(Dictionary<LayeringTarget, string> entriesAndNames)
        {
            // Entries that are not in the dictionary keep the names they already have.
            EnumFunction.SetCustomEntryNames(entriesAndNames);
        }

        /// <summary>
        /// Sets the target entries that are valid for the layer to layer to.
        /// </summary>
        /// <param name="validLayeringTargets">Array of layer targets that are valid.</param>
        public void SetLayeringTargetValidEntries(LayeringTarget[] validLayeringTargets)
        {
            UpdateValidEnumEntries(validLayeringTargets);
        }

        /// <summary>
        /// Raises the change event instead of talking to hardware, so the owning selector can
        /// recompute the layer option and the info text.
        /// </summary>
        protected override void UpdateHardware()
        {
            LayeringTargetChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
