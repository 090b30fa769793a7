/*
 * Defines a persisted on/off setting that starts at the given initial value. It can be switched
 * through the assigner and is stored in the given file and category. It has no grouping and does
 * nothing to hardware when its value changes.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class FollowSelectedInstanceFunction : BoolGenericFunction
    {
        public FollowSelectedInstanceFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            bool initValue,
            FileStorageFileId fileId,
            FileStorageCategory storageCategory)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(initValue))
        {
            // The three parts are built with this object as their owner: the switch id comes from
            // the given name, regularity, regular and index.
            SetFunctions(new SwitchGenericAssignerFunction(new FunctionId(name, regularity, regular, index), legends, this), new MementoFileStorageGenericStorage(this, fileId, storageCategory), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Deliberately empty: the value lives only in the function and its storage, with no device
        /// output.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
