/*
 * Holds the DAW command function id chosen for one soft key. It persists the id to file storage
 * and exposes it through an assigner function with the "SKDC" legends. Whenever the base class
 * invokes UpdateHardware, it asks the owning SoftKeyConfig to refresh the list-entry display and,
 * in DawCommand mode, the key itself.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyDawCommandConfigFunction : FunctionIdGenericFunction
    {
        private static readonly string[] s_legends =
            {
                "SKDC",
                "Soft Key DAW Command"
            };

        private static readonly FunctionIdValueEventArgs s_noFunctionVal = FunctionIdGenericFunction.NoFunctionValue;

        private readonly SoftKeyConfig m_softKeyConfig;

        public SoftKeyDawCommandConfigFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            SoftKeyConfig softKeyConfig,
            FileStorageFileId fileId,
            FunctionId defaultFunctionId = null)
            : base(defaultFunctionId != null ? new FunctionIdValueEventArgs(defaultFunctionId) : s_noFunctionVal)
        {
            // Assigner, memento file storage under the given file id, and no grouping. This is the
            // same trio used by the other persisted soft-key functions.
            SetFunctions(
                new FunctionIdGenericAssignerFunction(new FunctionId(name, regularity, regular, index), s_legends, this),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyDawCommandConfiguredFunction();
        }
    }
}
