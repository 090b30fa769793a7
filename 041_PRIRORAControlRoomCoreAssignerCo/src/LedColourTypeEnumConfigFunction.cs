namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Enum config generic LED configuration function for colours of buttons and LEDs.
    /// </summary>
    public class LedColourTypeEnumConfigFunction : GenericFunctionLib.EnumGenericFunction<LedColourType>
    {
        /// <summary>
        /// Hardware callback. It may be null, in which case UpdateHardware does nothing.
        /// </summary>
        private readonly Action<LedColourType> UpdateColour;

        private static readonly string[] s_legends = { "ClrF", "Colour Function" };

        /// <summary>
        /// Constructor for LedColourTypeEnumConfigFunction.
        /// </summary>
        /// <param name="name">Function name.</param>
        /// <param name="regularity">Assigner ID.</param>
        /// <param name="regular">Assigner ID.</param>
        /// <param name="index">Assigner ID.</param>
        /// <param name="callback">Callback to invoke HW function.</param>
        /// <param name="fileId">File Storage ID.</param>
        /// <param name="validEntries">Valid enum entries.</param>
        /// <param name="initialValue">Initial value in event args.</param>
        /// <param name="fileStorageCategory">File Storage Cat.</param>
        public LedColourTypeEnumConfigFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            
            Action<LedColourType> callback,
            FileStorageFileId fileId,
            IReadOnlyList<LedColourType> validEntries = null,
            LedColourType initialValue = LedColourType.Off,
            FileStorageCategory fileStorageCategory = FileStorageCategory.MementoFileDppArea) : base(EnumValueEventArgs<LedColourType>.GetEnumValueEventArgs(initialValue), validEntries)
        {
            // The value is stored through memento file storage under fileId and
            // fileStorageCategory. validEntries, when not null, limits the selectable colours.
            base.SetFunctions(
                new EnumGenericAssignerFunction<LedColourType>(
                    new FunctionId(name, regularity, regular, index),
                    s_legends,
                    this,
                    DisplayAs.Enum),

                new MementoFileStorageGenericStorage(this, fileId, fileStorageCategory),
                new NoGenericGrouping(this));

            // The callback is assigned after SetFunctions, so it is still null if anything during
            // SetFunctions reaches UpdateHardware.
            this.UpdateColour = callback;
        }

        /// <summary>
        /// Invoke callback to update hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
            // The callback is optional here, unlike TextLabelConfigFunction, which asserts that
            // one is given.
            if (this.UpdateColour != null)
            {
                this.UpdateColour(this.CurrentEnumValue.EnumValue);
            }
        }
    }
}
