/*
 * Stores, for one soft key, the identity of the DAW command function the key should trigger, kept
 * in file storage as a setting that is not inherited. Its assigner function exposes the value
 * under the given name. UpdateHardware hands control back to the owning SoftKeyConfig, which
 * rereads CurrentFunctionIdValue and reapplies the key when it is in DawCommand mode.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyDawCommandConfigFunction: FunctionIdGenericFunction
    {
        private static readonly string[] s_legends = new[] {"SKDC", "Soft Key DAW Command"};
        private static readonly FunctionIdValueEventArgs s_noFunctionVal = FunctionIdGenericFunction.NoFunctionValue;
        
        private readonly SoftKeyConfig m_softKeyConfig;
        
        /// <summary>
        /// With no default id the value starts as NoFunctionValue, which is shared by every
        /// instance.
        /// </summary>
        public SoftKeyDawCommandConfigFunction(string name, AssignerRegularity regularity, int regular, int index,
            SoftKeyConfig softKeyConfig, FileStorageFileId fileId, FunctionId defaultFunctionId = null):
                base(defaultFunctionId != null ? new FunctionIdValueEventArgs(defaultFunctionId) : s_noFunctionVal)
        {
            SetFunctions(new FunctionIdGenericAssignerFunction(new FunctionId(name, regularity, regular, index), 
                s_legends, this), new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.SettingsNotInherited, false), new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyDawCommandConfiguredFunction();
        }
    }
}
