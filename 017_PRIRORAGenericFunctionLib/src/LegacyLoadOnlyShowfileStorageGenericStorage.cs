namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    ///
    ///
    /// Special Generic Storage for storing values from legacy items, perhaps those that have not been saved to a more appropriate item.  Item
    /// is only read from the showfile, and not appended to.
    ///
    /// </summary>
    public class LegacyLoadOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
    {
        /// <summary>
        /// The item is built with LegacyLoadOnly. Its values are read only from legacy data and
        /// never written back.
        /// </summary>
        public LegacyLoadOnlyShowfileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction, GenericStorageProjectItemType.LegacyLoadOnly, false, true)
        {
        }
    }
}
