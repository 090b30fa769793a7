/*
 * A switch-style on/off function that starts false and is wired, in its constructor, to a switch
 * assigner, console-category memento storage and no grouping, each built with a reference back to
 * this instance. On every hardware update it raises ValueChanged with CurrentBoolValue as the
 * event argument.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.AutoFine
{
    public class ShowAutoStateFunction : BoolGenericFunction
    {
        public event EventHandler ValueChanged;

        public ShowAutoStateFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            FileStorageFileId storageFieldId)
            : base(BoolValueEventArgs.False, false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                new MementoFileStorageGenericStorage(this, storageFieldId,
                    FileStorageCategory.Console, false),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            // The null-conditional call lets updates run with no subscriber; listeners receive the
            // current bool as the argument, so they need not read the function back.
            ValueChanged?.Invoke(this, CurrentBoolValue);
        }
    }
}
