using System.Threading;
using PRIRORA.TalbeVik;

namespace PRIRORA.Communication.Ftdi
{
   /// <summary>
   /// Ensures proper synchronization of access to the FTDI driver
   /// </summary>
   internal class FtdiDriverLock : ReaderWriterLockSlim
   {
      /// <summary>
      /// Flag to indicate whether this is a Windows build or not
      /// </summary>
      static readonly bool s_isWindowsVariant = ProcessUtil.SoftwarePlatform.IsWindowsVariant();

      #region EnterWriteLock
      /// <summary>
      /// The error flag makes any call through an FtdiDriverLock reference fail to compile; a call
      /// through a ReaderWriterLockSlim reference still reaches the base lock, since new hides
      /// rather than overrides.
      /// </summary>
      [System.Obsolete("Use the FtdiDriverLock.EnterDeviceHandleWriteLock instead", true)]
      public new void EnterWriteLock() { }
      #endregion

      #region ExitWriteLock
      [System.Obsolete("Use the FtdiDriverLock.ExitDeviceHandleWriteLock instead", true)]
      public new void ExitWriteLock() { }
      #endregion

      #region EnterReadLock
      [System.Obsolete("Use the FtdiDriverLock.EnterDeviceHandleReadLock instead", true)]
      public new void EnterReadLock() { }
      #endregion

      #region ExitReadLock
      [System.Obsolete("Use the FtdiDriverLock.ExitDeviceHandleReadLock instead", true)]
      public new void ExitReadLock() { }
      #endregion

      /// <summary>
      /// Enters the device handle write lock
      /// </summary>
      internal void EnterDeviceHandleWriteLock()
      {
         base.EnterWriteLock();
      }

      /// <summary>
      /// Exits the device handle write lock
      /// </summary>
      internal void ExitDeviceHandleWriteLock()
      {
         base.ExitWriteLock();
      }

      /// <summary>
      /// Enters the device handle read lock
      /// </summary>
      internal void EnterDeviceHandleReadLock()
      {
         // Off Windows no read lock is taken, so readers run concurrently with a writer holding
         // the device handle write lock.
         if (s_isWindowsVariant)
         {
            base.EnterReadLock();
         }
      }

      /// <summary>
      /// Exits the device handle read lock
      /// </summary>
      internal void ExitDeviceHandleReadLock()
      {
         // Must mirror the platform check in EnterDeviceHandleReadLock; since the flag is static
         // readonly it cannot change between enter and exit, so the pair stays balanced.
         if (s_isWindowsVariant)
         {
            base.ExitReadLock();
         }
      }
   }
}
