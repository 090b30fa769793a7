/*
 * Fans out a control's prepare and value events to two optional sets of listeners: plain
 * displayers, and legend-or-value displayers that also need a string generator and the last
 * prepare data. Prepare stores its args before forwarding them, so a later Display can hand that
 * same prepare to each legend-or-value displayer; Display therefore relies on Prepare having run
 * first. Either list may be null, and then that set is skipped. Disposing releases the string
 * generator, which exists only when legend-or-value displayers were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    class DisplayPositionAssignerControl : AssignerControl, IDisposable
    {
        /// <summary>
        /// Builds the ControlId from its parts and chains to the main constructor.
        /// </summary>
        public DisplayPositionAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IEnumerable<IDisplayer>? displayers = null,
            IEnumerable<IDisplaysLegendOrValue>? legendOrValueDisplayers = null
        )
            : this(new ControlId(name, regularity, regular, index), displayers, legendOrValueDisplayers) { }

        public DisplayPositionAssignerControl(
            ControlId controlId,
            IEnumerable<IDisplayer>? displayers,
            IEnumerable<IDisplaysLegendOrValue>? legendOrValueDisplayers
        ) : base(controlId)
        {
            // ToList copies each sequence once here, so later changes to the caller's collections
            // do not change who is notified.
            this.m_displayers = ((displayers != null) ? displayers.ToList() : null);
            this.m_legendOrValueDisplayers = ((legendOrValueDisplayers != null) ? legendOrValueDisplayers.ToList() : null);
            if (this.m_legendOrValueDisplayers != null)
            {
                // Created only when legend-or-value displayers exist, because Display passes it to
                // them alone; otherwise it stays null and Dispose skips it.
                this.m_displayStringGenerator = new ValueDisplayStringGenerator(this, false);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            this.m_lastPrepare = e;
            if (this.m_displayers != null)
            {
                foreach (IDisplayer displayer in this.m_displayers)
                {
                    displayer.RequestPrepare(e);
                }
            }
            if (this.m_legendOrValueDisplayers != null)
            {
                foreach (IDisplaysLegendOrValue legendOrValueDisplayer in this.m_legendOrValueDisplayers)
                {
                    legendOrValueDisplayer.DisplayPrepareData(e);
                }
            }
        }

        public override void Display(ValueEventArgs e)
        {
            if (this.m_displayers != null)
            {
                foreach (IDisplayer displayer in this.m_displayers)
                {
                    // Each displayer is told that the control was not touched and that 0 ms have
                    // passed since input.
                    displayer.RequestDisplayValue(e, false, 0U);
                }
            }
            if (this.m_legendOrValueDisplayers != null)
            {
                foreach (IDisplaysLegendOrValue legendOrValueDisplayer in this.m_legendOrValueDisplayers)
                {
                    legendOrValueDisplayer.DisplayValue(this.m_displayStringGenerator, e, this.m_lastPrepare, false);
                }
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                this.m_displayStringGenerator?.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly List<IDisplayer> m_displayers;

        private readonly List<IDisplaysLegendOrValue> m_legendOrValueDisplayers;

        private readonly ValueDisplayStringGenerator m_displayStringGenerator;

        private PrepareEventArgs m_lastPrepare;
    }
}
