/*
 * Defines a persisted on/off switch that turns an input manager on or off; it starts true, takes
 * its legends from the caller and drives no hardware.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Options;

namespace PRIRORA.RalneRen.InputMonitor
{
    /// <summary>
    /// This function controls whether an input manager functions or not
    /// </summary>
    public class InputManagerEnabledFunction : BoolGenericFunction
    {
        public InputManagerEnabledFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, FileStorageFileId fileId)
            : base(BoolValueEventArgs.True, false)
        {
            // Control room core builds keep the value in file storage under the Config category
            // for the given file id; other builds use console storage.
            GenericStorage genStorage;
            if (Options.Options.IsControlRoomCoreFamily)
            {
                genStorage = new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.Config, false);
            }
            else
            {
                genStorage = new ConsoleStorageGenericStorage(this);
            }

            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                genStorage,
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }
}
