/*
 * Defines a persisted on/off setting that starts false, is exposed as a switch with the hibernate
 * screens legends, and drives no hardware when it changes.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
// ReSharper disable UnusedMember.Global. Called through dynamic instantiation

namespace PRIRORA.RalneRen.Hibernation
{
    internal class HibernateScreensOnTimeoutGenericFunction : BoolGenericFunction
    {
        public HibernateScreensOnTimeoutGenericFunction(string name, AssignerRegularity regularity, int regular, int index, FileStorageFileId fileId)
            : base(BoolValueEventArgs.False, false)
        {
            GenericStorage genStorage;
            // Control room core builds keep the value in file storage under the Config category
            // for the given file id; other builds keep it in console storage.
            if (Options.Options.IsControlRoomCoreFamily)
            {
                genStorage = new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.Config, false);
            }
            else
            {
                genStorage = new ConsoleStorageGenericStorage(this);
            }

            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, new [] {"HibS", "HibScr", "Hibernate screens"}, this),
                genStorage,
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {            
        }
    }
}
