using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Combines the percentages of registered reporters into one weighted percentage and raises
    /// ProgressChanged only when the floored value changes.
    /// </summary>
    public class ProgressCombiner
    {
        private class Progressor // for tracking individual progress 
        {
            public int Weight { get; set; } // all progress contributions are normalized by the weight sum
            public int PercentProgress { get; set; } // 0 - 100
        }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        public int RegisterProgressReporter(int weight = 1)
        {
            lock (m_progressorsLock) // prevent others from modifying progress
            {
                // Reporters are never removed, so an id stays a valid list index for the
                // combiner's lifetime.
                var id = m_progressors.Count; // this is a way to uniquely reference this particular progressor
                m_progressors.Add(new Progressor { PercentProgress = 0, Weight = weight });
                m_totalWeight += weight;
                // A new reporter starts at zero, so registering can lower the total. For example,
                // one reporter at 100 becomes 50 once a second reporter of equal weight joins.
                UpdateProgress();
                return id;
            }
        }

        public void UpdateProgress(int id, int percentProgress)
        {
            lock (m_progressorsLock)
            {
                // Ids past the end are ignored.
                if (id >= m_progressors.Count)
                {
                    // defined id doesn't exist
                    return;
                }
                m_progressors[id].PercentProgress = percentProgress;
            }
            UpdateProgress();
        }

        public void UpdateProgress()
        {
            int progressPercent;
            bool progressChanged;
            lock (m_progressorsLock)
            {
                double totalPercent;
                if (m_progressors.Any())
                {
                    // For example, weights 1 and 3 at 100 and 0 give 100 * 1 / 4 = 25.
                    totalPercent = m_progressors.Aggregate(0.0, (current, progressor) => current + progressor.PercentProgress * progressor.Weight);
                    totalPercent /= m_totalWeight;
                }
                else
                {
                    // With no reporters, progress reads as complete.
                    totalPercent = 100.0;
                }

                progressPercent = (int)Math.Floor(totalPercent);

                progressChanged = (progressPercent != m_previousProgressPercent);
                m_previousProgressPercent = progressPercent;
            }

            if (progressChanged) // don't send duplicate updates
            {
                // Handlers run outside the lock, so they do not hold up other reporters.
                ProgressChanged?.Invoke(this, new ProgressEventArgs(progressPercent));
            }
        }

        private readonly object m_progressorsLock = new object();
        private readonly List<Progressor> m_progressors = new List<Progressor>();
        private int m_totalWeight;
        private int m_previousProgressPercent = -1; // used to prevent the same progress from firing twice, -1 is outside of valid range of 0-100
    }
}
