/*
 * Turns entering a ReaderWriterLockSlim into a disposable token. Read and Write enter the read or
 * write lock in the token's constructor, and the token's Dispose exits it, so a using block holds
 * the lock for exactly its scope.
 */
using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    public static class ReaderWriterLockSlimExtensions
    {
        private sealed class ReadLockToken : IDisposable
        {
            private readonly ReaderWriterLockSlim m_sync;
            public ReadLockToken(ReaderWriterLockSlim sync)
            {
                m_sync = sync;
                // ReaderWriterLockSlim has thread affinity, so the token must be disposed on the
                // thread that created it, and only once.
                sync.EnterReadLock();
            }

            public void Dispose() { m_sync.ExitReadLock(); }
        }

        public static IDisposable Read(this ReaderWriterLockSlim readerWriterLockSlim, string name = null)
        {
            return new ReadLockToken(readerWriterLockSlim);
        }

        private sealed class WriteLockToken : IDisposable
        {
            private readonly ReaderWriterLockSlim m_sync;
            public WriteLockToken(ReaderWriterLockSlim sync)
            {
                m_sync = sync;
                sync.EnterWriteLock();
            }

            public void Dispose() { m_sync.ExitWriteLock(); }
        }

        public static IDisposable Write(this ReaderWriterLockSlim readerWriterLockSlim, string name = null)
        {
            return new WriteLockToken(readerWriterLockSlim);
        }
    }
}
