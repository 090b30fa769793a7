namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Text Config Function.
    /// </summary>
    public class TextLabelConfigFunction : GenericFunctionLib.TextGenericFunction
    {
        /// <summary>
        /// Required callback; UpdateHardware calls it without a null check.
        /// </summary>
        private readonly Action<TextValueEventArgs> UpdateText;

        private static readonly string[] s_legends = { "TLCF", "Text Label Config Function" };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="regularity">Assigner ID.</param>
        /// <param name="regular">Assigner ID.</param>
        /// <param name="index">Assigner ID.</param>
        /// <param name="callback">Callback for HW update.</param>
        /// <param name="fileId">Storage file ID.</param>
        /// <param name="initialValue">Initial event args value..</param>
        /// <param name="fileStorageCategory">File Storage category.</param>
        public TextLabelConfigFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            Action<TextValueEventArgs> callback,
            FileStorageFileId fileId,
            TextValueEventArgs initialValue,
            FileStorageCategory fileStorageCategory = FileStorageCategory.MementoFileDppArea) : base(initialValue)
        {
            // A null callback would make every UpdateHardware call throw, so it is rejected at
            // construction.
            PriroraAssert.Assert(callback != null, "Callback cannot be null for TextLabelConfigFunction");

            // Stored in the memento file area by default, like the colour config function.
            base.SetFunctions(
                new TextGenericAssignerFunction(
                    new FunctionId(name, regularity, regular, index),
                     s_legends,
                     this),
                new MementoFileStorageGenericStorage(this, fileId, fileStorageCategory),
                new NoGenericGrouping(this));

            this.UpdateText = callback;
        }

        /// <summary>
        /// Invoke update callback with current event args.
        /// </summary>
        protected override void UpdateHardware()
        {
            // The whole event args are passed, not just the text, so the callback sees every field
            // of the current value.
            this.UpdateText(this.CurrentTextValue);
        }
    }
}
