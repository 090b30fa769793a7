namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.NetworkTypes;

    /// <summary>
    ///
    ///
    /// Storage For Memento / File Storage Generic functions that can be stored in the 'clear' project item.
    ///
    /// </summary>
    public class ClearOnlyMementoFileStorageGenericStorage : MementoFileStorageGenericStorage
    {
        /// <summary>
        /// The final true is what registers this item as clear-only.
        /// </summary>
        public ClearOnlyMementoFileStorageGenericStorage(GenericFunction genericFunction, AssignerRegularity regularity, FileStorageCategory category)
            : base(genericFunction, regularity, category, true)
        {
        }
    }
}
