using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A control that, when prepared, set the legend(s) for the control in the GUI
    /// </summary>
    public class LegendOrLabelEventAssignerControl : EventAssignerControl
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LegendOrLabelEventAssignerControl", SourceLevels.Warning);
        /// <summary>
        /// Null means there is no limit, and the longest legend is used.
        /// </summary>
        int? m_maxLegendLength;
        PrepareEventArgs m_lastPrepareData;

        public event EventHandler<TextValueEventArgs> LegendOrLabelChanged;

        public int? MaxLegendLength
        {
            get { return m_maxLegendLength; }
            set
            {
                m_maxLegendLength = value;
                // The setter re-applies legends using the last prepare, if there was one.
                var prepare = m_lastPrepareData;
                if (ShouldDisplayLegend(prepare))
                {
                    ApplyLegends(prepare);
                }
            }
        }

        public LegendOrLabelEventAssignerControl(
            ControlId controlId, int? maxLegendLength = null)
            : base(controlId)
        {
            m_maxLegendLength = maxLegendLength;
        }
        public LegendOrLabelEventAssignerControl(
            string name, AssignerRegularity regularity, int regular, int index = 0, int? maxLegendLength = null)
            : this(new ControlId(name, regularity, regular, index), maxLegendLength)
        { }

        public sealed override void Send(ValueEventArgs e)
        {
            base.Send(e);
        }

        public override void Display(ValueEventArgs e)
        {
            base.Display(e);
            var args = m_lastPrepareData;
            // When no prepare has arrived yet, m_lastPrepareData is still null and this branch is
            // skipped.
            if (args != null && !ShouldDisplayLegend(args))
            {
                // this shows the state of the knob
                string newLegend = string.Empty;
                // Invalid output shows an empty string instead of the value.
                if (m_lastPrepareData.OutputValid == OutputValidity.Valid)
                {
                    // only update the legend if the output is valid
                    TextValueEventArgs textArgs = e as TextValueEventArgs;
                    if (textArgs != null)
                    {
                        newLegend = textArgs.TxtValue;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error,"Display requires Text Value, received {0}",e.GetType());
                    }
                }
                ApplyLegendOrLabel(newLegend);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            // Stored after the base event so that later Display calls use this prepare.
            m_lastPrepareData = e;

            if (ShouldDisplayLegend(e))
            {
                ApplyLegends(e);
            }
            else if (e.OutputValid != OutputValidity.Valid)
            {
                // don't apply out of date state.
                ApplyLegendOrLabel(string.Empty);
            }
        }

        /// <summary>
        /// The returned bool names the legend case but is true for everything except
        /// DisplayAs.Legend.
        /// </summary>
        private bool ShouldDisplayLegend(PrepareEventArgs prepareArgs)
        {
            // if the prepare is null, we don't yet have the ValueControlInfo 
            // for the function we are switched onto.
            return prepareArgs != null && // we are switched on to a function
                prepareArgs.DisplayAs != DisplayAs.Legend; // it wants to display legends
        }
        private void ApplyLegends(PrepareEventArgs prepareArgs)
        {
            if (MaxLegendLength.HasValue)
            {
                ApplyLegendOrLabel(
                    prepareArgs.LegendNotLongerThan(MaxLegendLength.Value, false));
            }
            else
            {
                ApplyLegendOrLabel(prepareArgs.LongestLegend());
            }
        }

        void ApplyLegendOrLabel(string legendOrLabel)
        {
            ApplyLegendOrLabel(new TextValueEventArgs(legendOrLabel));
        }
        void ApplyLegendOrLabel(TextValueEventArgs legendOrLabelTextArgs)
        {
            EventHandler<TextValueEventArgs> changed = LegendOrLabelChanged;
            if (changed != null)
            {
                changed(this, legendOrLabelTextArgs);
            }
        }
    }
}
