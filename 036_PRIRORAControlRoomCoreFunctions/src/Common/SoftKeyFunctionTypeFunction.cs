/*
 * Holds the stored soft key function type for one key, kept in file storage as a setting that is
 * not inherited. It reports changes to its SoftKeyConfig through UpdateHardware, which reapplies
 * the key's function and names.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyFunctionTypeFunction : EnumGenericFunction<SoftKeyFunctionType>
    {
        private static readonly string[] s_legends = new[] {"Type", "Soft Key Type"};

        private readonly SoftKeyConfig m_softKeyConfig;

        /// <summary>
        /// The initial value is chosen by SoftKeyConfig according to which defaults it was given.
        /// </summary>
        public SoftKeyFunctionTypeFunction(string name, AssignerRegularity regularity, int regular, int index,
            SoftKeyConfig softKeyConfig, FileStorageFileId fileId, EnumValueEventArgs<SoftKeyFunctionType> initValue):base(initValue)
        {
            SetFunctions(new EnumGenericAssignerFunction<SoftKeyFunctionType>(new FunctionId(name, regularity, regular, index), s_legends, this, DisplayAs.DecodedStringFromCondition),
                new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.SettingsNotInherited, false), new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }
        
        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyFunctionType();
        }
    }
}
