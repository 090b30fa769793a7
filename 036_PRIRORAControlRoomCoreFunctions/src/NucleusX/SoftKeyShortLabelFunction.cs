/*
 * Stores a user-editable short label for a soft key while also tracking a default label.
 * SoftKeyConfig sets the default from the key's current DAW command or keystroke. LabelToUse and
 * GetLabelToUse return the user text when it is non-empty and the default otherwise. The same rule
 * feeds both the key (via UpdateHardware to SoftKeyConfig.UpdateSoftKeyShortLabel) and the
 * assigner output (via SoftKeyShortLabelGenericAssignerFunction).
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyShortLabelFunction : TextGenericFunction
    {
        private static readonly string[] s_legends =
            {
                "Lbl",
                "Short Label",
                "Soft Key Short Label"
            };

        private static readonly TextValueEventArgs s_emptyStringValue = new TextValueEventArgs(string.Empty);

        private readonly SoftKeyConfig m_softKeyConfig;

        /// <summary>
        /// Null until SoftKeyConfig first calls SetDefaultLabel, which it does during its own
        /// construction.
        /// </summary>
        public string DefaultLabel { get; private set; }

        public string LabelToUse => GetLabelToUse(CurrentValue);

        public SoftKeyShortLabelFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            SoftKeyConfig softKeyConfig,
            FileStorageFileId fileId,
            string initialLabel = null)
            : base(initialLabel != null ? new TextValueEventArgs(initialLabel) : s_emptyStringValue, false)
        {
            SetFunctions(
                new SoftKeyShortLabelGenericAssignerFunction(new FunctionId(name, regularity, regular, index), s_legends, this),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        /// <summary>
        /// Accepts any value type; a non-text value counts as empty. For example, user text "Rec"
        /// gives "Rec", while "" with default "Keystroke" gives "Keystroke".
        /// </summary>
        public string GetLabelToUse(ValueEventArgs functionValue)
        {
            TextValueEventArgs asText = functionValue as TextValueEventArgs;
            string result = asText?.TxtValue;

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return DefaultLabel;
        }

        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyShortLabel();
        }

        public void SetDefaultLabel(string defaultLabel)
        {
            DefaultLabel = defaultLabel;

            // Outputs are refreshed because the effective label can change even though the stored
            // user text did not.
            RefreshOutputs();
        }
    }
}
