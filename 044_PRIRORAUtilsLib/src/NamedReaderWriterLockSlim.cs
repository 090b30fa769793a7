/*
 * Extends ReaderWriterLockSlim so that each acquisition carries a name supplied by the caller. A
 * separate small monitor lock guards the name bookkeeping: a list of reader names, plus one slot
 * for the writer and one for the upgrader. Each Named enter method copies the current holders,
 * blocks on the real lock and then records its own name. If the wait took over a second, it prints
 * the copy to the console, so a slow wait shows who held the lock when the wait began. Exit
 * methods clear the name before releasing, and Read and Write return disposable tokens that pair
 * enter with exit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public class NamedReaderWriterLockSlim : ReaderWriterLockSlim
    {
        /// <summary>
        /// The recursion policy goes straight to the base lock. The name list does not track
        /// recursion, so each recursive read entry adds the name once more.
        /// </summary>
        public NamedReaderWriterLockSlim(LockRecursionPolicy recursionPolicy)
            : base(recursionPolicy)
        {
        }
        /// <summary>
        /// Builds one line such as Readers:[ "a" "b" ] Writer:"w" Upgrader:"" under the names lock,
        /// so the three parts agree with each other. An empty writer or upgrader slot prints as
        /// nothing between the quotes.
        /// </summary>
        public string GetUsers()
        {
            StringBuilder usersBuilder = new StringBuilder("Readers:[");
            lock (m_namesLock)
            {
                usersBuilder.Append(GetReaders());
                usersBuilder.Append("] Writer:\"");
                usersBuilder.Append(m_writer);
                usersBuilder.Append("\" Upgrader:\"");
                usersBuilder.Append(m_upgrader);
                usersBuilder.Append("\"");
            }
            return usersBuilder.ToString();
        }
        /// <summary>
        /// The caller must hold m_namesLock, because the list is enumerated here without taking the
        /// lock. The result starts with a space, and each name is quoted and followed by a space,
        /// so readers a and b give  "a" "b"  with a leading and trailing space.
        /// </summary>
        private string GetReaders()
        {
            StringBuilder readersBuilder = new StringBuilder(" ");
            foreach (string reader in m_readers)
            {
                readersBuilder.Append("\"").Append(reader).Append("\" ");
            }
            return readersBuilder.ToString();
        }
        public void NamedEnterReadLock(string name)
        {
            // TickCount is in milliseconds, and the measured span covers both the snapshot and the
            // wait for the lock.
            int startTime = Environment.TickCount;
            string readers;
            string writer;
            string upgrader;
            // The holders are copied before blocking, because once EnterReadLock returns they may
            // have changed and the report would no longer show who caused the wait.
            lock (m_namesLock)
            {
                readers = GetReaders();
                writer = m_writer;
                upgrader = m_upgrader;
            }
            // The name is added only after the lock is held, so the list never names a thread that
            // is still waiting.
            EnterReadLock();
            lock (m_namesLock)
            {
                m_readers.Add(name);
            }
            int endTime = Environment.TickCount;
            // Only waits longer than 1000 ms are reported; a quick entry prints nothing.
            if (endTime - startTime > 1000)
            {
                Console.WriteLine("{0} took {1} to enter read lock. (Readers:[{2}] Writer:\"{3}\", Upgrader:\"{4}\")",
                name, endTime - startTime, readers, writer, upgrader);
            }
        }
        /// <summary>
        /// The name is removed before ExitReadLock, so the list never shows a reader that has
        /// already released. List.Remove drops only the first match, so two readers with the same
        /// name leave one entry until both have exited.
        /// </summary>
        public void NamedExitReadLock(string name)
        {
            lock (m_namesLock)
            {
                m_readers.Remove(name);
            }
            ExitReadLock();
        }
        public void NamedEnterWriteLock(string name)
        {
            int startTime = Environment.TickCount;
            string readers;
            string writer;
            string upgrader;
            lock (m_namesLock)
            {
                readers = GetReaders();
                writer = m_writer;
                upgrader = m_upgrader;
            }
            // The writer slot holds one name. It is set only once the lock is held and cleared
            // again in NamedExitWriteLock.
            EnterWriteLock();
            lock (m_namesLock)
            {
                m_writer = name;
            }
            int endTime = Environment.TickCount;
            if (endTime - startTime > 1000)
            {
                Console.WriteLine("{0} took {1} to enter write lock. (Readers:[{2}] Writer:\"{3}\", Upgrader:\"{4}\")",
                name, endTime - startTime, readers, writer, upgrader);
            }
        }
        /// <summary>
        /// Takes no name because there is only the single writer slot to clear.
        /// </summary>
        public void NamedExitWriteLock()
        {
            lock (m_namesLock)
            {
                m_writer = null;
            }
            ExitWriteLock();
        }
        public void NamedEnterUpgradeableReadLock(string name)
        {
            int startTime = Environment.TickCount;
            string readers;
            string writer;
            string upgrader;
            lock (m_namesLock)
            {
                readers = GetReaders();
                writer = m_writer;
                upgrader = m_upgrader;
            }
            EnterUpgradeableReadLock();
            lock (m_namesLock)
            {
                // One slot is enough because ReaderWriterLockSlim lets only one thread hold the
                // upgradeable read lock at a time.
                m_upgrader = name;
            }
            int endTime = Environment.TickCount;
            if (endTime - startTime > 1000)
            {
                Console.WriteLine("{0} took {1} to enter upgradeable read lock." +
                                  "(Readers:[{2}] Writer:\"{3}\", Upgrader:\"{4}\")",
                name, endTime - startTime, readers, writer, upgrader);
            }
        }
        public void NamedExitUpgradeableReadLock()
        {
            lock (m_namesLock)
            {
                m_upgrader = null;
            }
            ExitUpgradeableReadLock();
        }
        /// <summary>
        /// Enters the read lock before returning; disposing the token leaves it, typically at the
        /// end of a using block. No token is offered for the upgradeable read lock.
        /// </summary>
        public IDisposable Read(string name)
        {
            return new ReadLockToken(this, name);
        }
        public IDisposable Write(string name)
        {
            return new WriteLockToken(this, name);
        }
        /// <summary>
        /// Acquires in the constructor and releases once. Dispose sets m_sync to null, so a second
        /// Dispose does nothing.
        /// </summary>
        private sealed class ReadLockToken : IDisposable
        {
            private readonly string m_name;
            private NamedReaderWriterLockSlim m_sync;
            public ReadLockToken(NamedReaderWriterLockSlim sync, string name)
            {
                m_sync = sync;
                m_name = name;
                m_sync.NamedEnterReadLock(m_name);
            }
            public void Dispose()
            {
                if (m_sync != null)
                {
                    m_sync.NamedExitReadLock(m_name);
                    m_sync = null;
                }
            }
        }
        /// <summary>
        /// Keeps no name, because NamedExitWriteLock clears the single writer slot without needing
        /// one.
        /// </summary>
        private sealed class WriteLockToken : IDisposable
        {
            private NamedReaderWriterLockSlim m_sync;
            public WriteLockToken(NamedReaderWriterLockSlim sync, string name)
            {
                m_sync = sync;
                m_sync.NamedEnterWriteLock(name);
            }
            public void Dispose()
            {
                if (m_sync != null)
                {
                    m_sync.NamedExitWriteLock();
                    m_sync = null;
                }
            }
        }
        /// <summary>
        /// Guards only the name bookkeeping below and is held only briefly. It is never held across
        /// a blocking Enter call on the reader-writer lock itself.
        /// </summary>
        private readonly object m_namesLock = new object();
        private readonly List<string> m_readers = new List<string>();
        private string m_writer;
        private string m_upgrader;
    }
}
