/*
 * Counts completed stages out of a fixed total and raises StageCompleted after each increment. The
 * percentage is derived from the count on every read. Disposing detaches all StageCompleted
 * handlers.
 */
using System;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.UtilsLib
{
    public class ProgressTracker : DisposableObject
    {
        private readonly int m_totalStageCount;

        public ProgressTracker(int totalStageCount)
        {
            m_totalStageCount = totalStageCount;
        }

        public int TotalStageCount => m_totalStageCount;
        public int CompletedStageCount { get; private set; }
        /// <summary>
        /// The ratio is rounded up, then clamped: 1 of 3 stages gives 33.33, so 34, and 3 of 3
        /// gives 100.
        /// </summary>
        public int CompletionPercent => ((int)Math.Ceiling((CompletedStageCount / (float)m_totalStageCount) * 100.0f)).RangeLimit(0, 100);
        public bool AllStagesCompleted => TotalStageCount == CompletedStageCount;

        public void IncrementCompletedStageCount()
        {
            // Incrementing after the last stage throws, so CompletedStageCount never exceeds a
            // non-negative total; with a total of 0 the first call already throws.
            if (AllStagesCompleted)
            {
                throw new InvalidOperationException("All stages already completed");
            }
            ++CompletedStageCount;
            OnStageCompleted();
        }

        public event EventHandler StageCompleted;

        private void OnStageCompleted()
        {
            StageCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (!canDisposeManagedResources)
                {
                    return;
                }

                // This runs only for managed disposal, and base.Dispose is still reached through
                // finally.
                StageCompleted = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
