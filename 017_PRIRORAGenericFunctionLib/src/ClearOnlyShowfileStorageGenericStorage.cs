namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// A GenericStorage that stores the function value in the showfile except when loaded from the showfile, the value will be cleared.
   /// </summary>
   public class ClearOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage {
      /// <summary>
      /// The two flag arguments set up the clear-on-load behaviour; their meaning is defined in the
      /// base class.
      /// </summary>
      public ClearOnlyShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType)
          : base(genericFunction, storageType, true, false) {
      }
   }
}
