/*
 * Wraps a sequence so that enumerating it holds a read lock on a given ReaderWriterLockSlim from
 * enumerator creation until disposal. AsLockedReader returns a lazy wrapper whose every
 * GetEnumerator call builds a ReaderEnumerator, so each foreach takes and releases the lock once.
 * GetLockedReader takes the lock at once and hands the caller an enumerator that the caller must
 * dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    public static class ThreadSafeEnumeration
    {
        /// <summary>
        /// Nested locked enumeration on one thread enters the read lock again, which throws unless
        /// the lock was created to allow recursion.
        /// </summary>
        public static IEnumerable<T> AsLockedReader<T>(
            this IEnumerable<T> theEnumerable,
            ReaderWriterLockSlim rwLock)
        {
            PriroraAssert.Assert(theEnumerable != null);
            PriroraAssert.Assert(rwLock != null);

            return new ReaderEnumerable<T>(theEnumerable, rwLock);
        }

        public static IEnumerator<T> GetLockedReader<T>(
            this IEnumerable<T> theEnumerable,
            ReaderWriterLockSlim rwLock)
        {
            PriroraAssert.Assert(theEnumerable != null);
            PriroraAssert.Assert(rwLock != null);

            return new ReaderEnumerator<T>(theEnumerable, rwLock);
        }

        private class ReaderEnumerator<T> : IEnumerator<T>
        {
            public ReaderEnumerator(IEnumerable<T> theEnumerable, ReaderWriterLockSlim rwLock)
            {
                PriroraAssert.Assert(theEnumerable != null);
                PriroraAssert.Assert(rwLock != null);

                this.m_lock = rwLock;
                // The read lock is entered before the wrapped enumerator is created, so the source
                // is already protected when enumeration starts; the lock belongs to this thread,
                // so Dispose must run on the thread that built the enumerator.
                this.m_lock.EnterReadLock();
                this.m_wrappedEnumerator = theEnumerable.GetEnumerator();
            }

            /// <summary>
            /// The wrapped enumerator is disposed while the lock is still held; until Dispose runs,
            /// the read lock stays held and writers block.
            /// </summary>
            public void Dispose()
            {
                this.m_wrappedEnumerator.Dispose();
                this.m_lock.ExitReadLock();
            }

            public bool MoveNext()
            {
                return this.m_wrappedEnumerator.MoveNext();
            }

            public void Reset()
            {
                this.m_wrappedEnumerator.Reset();
            }

            public T Current => this.m_wrappedEnumerator.Current;

            object IEnumerator.Current => this.Current;

            private readonly IEnumerator<T> m_wrappedEnumerator;
            private readonly ReaderWriterLockSlim m_lock;
        }

        private class ReaderEnumerable<T> : IEnumerable<T>
        {
            public ReaderEnumerable(IEnumerable<T> wrappedEnumerable, ReaderWriterLockSlim rwLock)
            {
                PriroraAssert.Assert(wrappedEnumerable != null);
                PriroraAssert.Assert(rwLock != null);

                this.m_wrappedEnumerable = wrappedEnumerable;
                this.m_lock = rwLock;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return ThreadSafeEnumeration.GetLockedReader(
                    this.m_wrappedEnumerable, this.m_lock);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            private readonly IEnumerable<T> m_wrappedEnumerable;
            private readonly ReaderWriterLockSlim m_lock;
        }
    }
}
