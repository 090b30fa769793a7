/*
 * Holds a user's custom short label for one soft key and resolves the label actually shown. That
 * is the custom text when it is non-empty, and otherwise the default that SoftKeyConfig derives
 * from the key's current function. The custom text is kept in file storage; the default is not
 * stored and is pushed in through SetDefaultLabel. UpdateHardware hands back to SoftKeyConfig,
 * which sends LabelToUse to the soft key set.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyShortLabelFunction : TextGenericFunction
    {
        private static readonly string[] s_legends =
            {"Lbl", "Short Label", "Soft Key Short Label"};

        private static readonly TextValueEventArgs s_emptyStringValue = new TextValueEventArgs(string.Empty);

        private readonly SoftKeyConfig m_softKeyConfig;
        
        public string DefaultLabel { get; private set; }
        public string LabelToUse => GetLabelToUse(CurrentValue);

        public SoftKeyShortLabelFunction(string name, AssignerRegularity regularity, int regular, int index,
            SoftKeyConfig softKeyConfig, FileStorageFileId fileId, string initialLabel = null):
                base(initialLabel != null ? new TextValueEventArgs(initialLabel) : s_emptyStringValue)
        {
            SetFunctions(new SoftKeyShortLabelGenericAssignerFunction(new FunctionId(name, regularity, regular, index), 
                s_legends, this),
                new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.SettingsNotInherited, false), new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        /// <summary>
        /// A value that is not text, or text that is null or empty, resolves to DefaultLabel, which
        /// is null until SetDefaultLabel first runs. For example, with a default of "Record", a
        /// custom "Rec" gives "Rec" and an empty custom label gives "Record".
        /// </summary>
        public string GetLabelToUse(ValueEventArgs functionValue)
        {
            //Set the label value to use either specified by the user or failing that, the name of the function on the soft key
            string customLabel = (functionValue as TextValueEventArgs)?.TxtValue;
            return !string.IsNullOrEmpty(customLabel) ? customLabel : DefaultLabel;
        }

        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyShortLabel();
        }

        public void SetDefaultLabel(string defaultLabel)
        {
            DefaultLabel = defaultLabel;
            RefreshOutputs();
        }
    }
}
