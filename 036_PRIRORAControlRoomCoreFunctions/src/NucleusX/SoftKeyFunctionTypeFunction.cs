/*
 * Holds and persists which kind of action a soft key performs: DAW command, key command or none.
 * It exposes the choice through an enum assigner displayed with the TenOffCommonLabel style.
 * Whenever the base class invokes UpdateHardware, it asks the owning SoftKeyConfig to reapply the
 * key's function and names for the current type.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyFunctionTypeFunction : EnumGenericFunction<NetworkTypes.SoftKeyFunctionType>
    {
        private static readonly string[] s_legends =
            {
                "Type",
                "Soft Key Type"
            };

        private readonly SoftKeyConfig m_softKeyConfig;

        public SoftKeyFunctionTypeFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            SoftKeyConfig softKeyConfig,
            FileStorageFileId fileId,
            EnumValueEventArgs<NetworkTypes.SoftKeyFunctionType> initValue)
            : base(initValue, null, false)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<NetworkTypes.SoftKeyFunctionType>(new FunctionId(name, regularity, regular, index), s_legends, this, DisplayAs.TenOffCommonLabel),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateSoftKeyFunctionType();
        }
    }
}
