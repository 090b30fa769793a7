/*
 * Wraps a boolean setting as a generic function that starts at initialState and is driven by a
 * switch assigner function built from the given name, regularity, regular, index and legends. It
 * is kept in a memento file only when both a file id and a category are given, and it never
 * groups.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions
{
    internal class BoolSettingGenericFunction : BoolGenericFunction
    {
        public BoolSettingGenericFunction(
            string name,
            AssignerRegularity regularity, int regular, int index,
            string[] legends,
            bool initialState,
            FileStorageFileId? fileId,
            FileStorageCategory? category) : base(
            BoolValueEventArgs.GetBoolValueEventArgs(initialState))
        {
            var switchFunction = new SwitchGenericAssignerFunction(new FunctionId(name, regularity, regular, index), legends, this);
            GenericStorage storageFunction;

            // If either the file id or the category is null, NoGenericStorage is used; both must
            // be present to get memento file storage.
            if (!fileId.HasValue || !category.HasValue)
            {
                storageFunction = new NoGenericStorage(this);
            }
            else
            {
                storageFunction = new MementoFileStorageGenericStorage(
                    this, fileId.Value, category.Value, false);
            }

            SetFunctions(switchFunction, storageFunction, new NoGenericGrouping(this));
        }

        /// <summary>
        /// Left empty, so a value change has no hardware side of its own here.
        /// </summary>
        protected override void UpdateHardware() {}
    }
}
