/*
 * Provides a boolean function that is assigned as a switch, stored in the global file store and
 * never grouped. Each hardware update raises ValueChanged, so listeners learn the current value.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.AutoFine
{
    public class AutoFineActiveFunction : BoolGenericFunction
    {
        public AutoFineActiveFunction(string name, AssignerRegularity regularity,
            int regular, int index, string[] legends,
            FileStorageFileId storageFieldId, BoolValueEventArgs initValue)
            : base(initValue)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index,
                    legends: legends, genFunc: this),
                new MementoFileStorageGenericStorage(this, storageFieldId,
                    FileStorageCategory.GlobalStore),
                new NoGenericGrouping(this));
        }

        public event EventHandler ValueChanged;
        protected override void UpdateHardware()
        {
            // The current bool value is passed as the event args, so subscribers must cast them to
            // read it.
            ValueChanged?.Invoke(this, CurrentBoolValue);
        }
    }
}
