/*
 * Forwards legend (prepare) and value requests from one assigner control to each of its target
 * displays through the shared TileBitmapValueLegendUpdater, which draws them on its own thread.
 * The last prepare arguments are cached because every value update needs them for formatting.
 * Value requests arriving before any prepare are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TileBitmapValueLegendDisplayer : IDisplayer, IDisposable
    {
        /// <summary>
        /// A control counts as recently moved if input arrived less than this many milliseconds ago
        /// and no touch state is known.
        /// </summary>
        private const int MsSinceInputForRecentMove = 250;

        public TileBitmapValueLegendDisplayer(IDisplaysLegendOrValue legendOrValueDisplayer, AssignerControl originatingAssignerControl)
            :this(new []{legendOrValueDisplayer}, originatingAssignerControl)
        {
        }

        public TileBitmapValueLegendDisplayer(IEnumerable<IDisplaysLegendOrValue> legendOrValueDisplayers, AssignerControl originatingAssignerControl)
        {
            // The sequence is copied once, so later changes to the caller's collection do not
            // affect which displays are updated.
            m_legendOrValueDisplayers = legendOrValueDisplayers.ToList();
            m_valueDisplayStringGenerator = new ValueDisplayStringGenerator(originatingAssignerControl, false);
        }

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            // Stores its own clone only when the arguments differ from the cached ones. The
            // prepare request is still queued for every display either way.
            if (!e.Equals(m_lastPrepareValue))
            {
                m_lastPrepareValue = (PrepareEventArgs)e.Clone();
            }

            foreach (IDisplaysLegendOrValue legendOrValueDisplay in m_legendOrValueDisplayers)
            {
                Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayPrepareData(legendOrValueDisplay, e);
            }
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            // Reads the field once, so a concurrent RequestPrepare cannot swap the cached
            // arguments partway through the loop.
            PrepareEventArgs lastPrepareValue = m_lastPrepareValue;

            if (lastPrepareValue != null && e != null)
            {
                // A known touch state wins. For example, touched=false with 100 ms gives false,
                // while touched=null with 100 ms gives true and null with null gives false.
                bool recentlyMoved = (controlTouched ?? (msSinceControlInput.HasValue && msSinceControlInput < MsSinceInputForRecentMove));

                foreach (IDisplaysLegendOrValue legendOrValueDisplay in m_legendOrValueDisplayers)
                {
                    Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayValue(legendOrValueDisplay, m_valueDisplayStringGenerator, e, lastPrepareValue, recentlyMoved);
                }
            }
        }

        /// <summary>
        /// Releases the string generator that value updates use. Queued value updates hold a
        /// reference to that same generator.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_valueDisplayStringGenerator.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly IReadOnlyList<IDisplaysLegendOrValue> m_legendOrValueDisplayers;
        private PrepareEventArgs m_lastPrepareValue;
        private readonly ValueDisplayStringGenerator m_valueDisplayStringGenerator;
    }
}
