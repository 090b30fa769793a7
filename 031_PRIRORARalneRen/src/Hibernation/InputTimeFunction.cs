/*
 * Holds a time setting as a real-valued knob clamped by the given grouped bounds. The storage
 * backend is chosen by the product family.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Options;

namespace PRIRORA.RalneRen.Hibernation
{
    public class InputTimeFunction : RealGenericFunction
    {
        public InputTimeFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, FileStorageFileId fileId, RealValueEventArgs initValue, double groupedMin, double groupedMax)
            : base(initValue, groupedMin, groupedMax)
        {
            // The control-room family persists the value in the given memento file. Other families
            // keep it in the showfile, and fileId is then unused.
            GenericStorage storage;
            if (Options.Options.IsControlRoomCoreFamily)
            {
                storage = new MementoFileStorageGenericStorage(this, fileId);
            }
            else
            {
                storage = new ShowfileStorageGenericStorage(this);
            }

            SetFunctions(new KnobGenericAssignerFunction(
                    name,
                    regularity,
                    regular,
                    index,
                    DisplayAs.InputTime,
                    legends,
                    this),
                genericStorage: storage,
                genericGrouping: new NoGenericGrouping(this));
        }

        /// <summary>
        /// The value is only read by other functions, such as the hibernation input monitor, so
        /// there is no hardware to update.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Do nothing
        }
    }
}
