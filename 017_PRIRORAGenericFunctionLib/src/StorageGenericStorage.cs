namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Abstract base class representing the ways that a GenericFunction instance
    /// can save/load its values to disk.
    /// </summary>
    public abstract class StorageGenericStorage : GenericStorage
    {
        public GenericFunction GenericFunction { get; }

        /// <summary>
        /// The owning function is fixed at construction and never changes.
        /// </summary>
        protected StorageGenericStorage(GenericFunction genericFunction)
        {
            this.GenericFunction = genericFunction;
        }            
    }
}
