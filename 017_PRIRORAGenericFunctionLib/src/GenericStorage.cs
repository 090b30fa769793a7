using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// Used by GenericFunction class for non-network storage/response.
   /// This object is created and must be passed into the GenericFunction constructor.
   /// </summary>
   public abstract class GenericStorage {
      /// <summary>
      /// Set by derived storages while they load, so they can tell a load apart from a live change.
      /// </summary>
      public bool Loading { get; protected set; } // Used by storages which can be initialised from lots of different sources

      protected GenericStorage() { }

      public abstract void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin);
   }
}
