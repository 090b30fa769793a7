/*
 * Adapts an assigner function for scrolling the selected plugin. Scroll input is forwarded to the
 * shared SelectedPluginScroller, and track numbers come back through SendTrackNumberValue to be
 * pushed to displays as nullable integers.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    internal class SelectedPluginScrollFunction : DisableableAssignerFunction
    {
        private readonly SelectedPluginScroller m_selectedPluginScroller;

        public SelectedPluginScrollFunction(string name, AssignerRegularity regularity, int regular, int index, SelectedPluginScroller selectedPluginScroller)
            : base(name, regularity, regular, index, DisplayAs.TrackNumber, new NullableIntValueEventArgs())
        {
            m_selectedPluginScroller = selectedPluginScroller;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is ScrollValueEventArgs scroll)
            {
                m_selectedPluginScroller.ScrollSelection(scroll.ScrollValue);
            }
            else
            {
                // Touch events can arrive alongside scrolls and are dropped without logging. Any
                // other event type is traced as an error and otherwise ignored.
                if (!(e is TouchValueEventArgs))
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Input expecting ScrollValueEventArgs but received {0}", e);
                }
            }
        }

        public void SendTrackNumberValue(int? newTrackNumber)
        {
            SendToDisplays(new NullableIntValueEventArgs(newTrackNumber));
        }

        protected override void CollatePrepareData()
        {
            // Forces the prepare data into scroll form before the base collation runs. Existing
            // data is kept only when it already is ScrollPrepareEventArgs.
            if (!(PrepareData is ScrollPrepareEventArgs))
            {
                PrepareData = new ScrollPrepareEventArgs();
            }
            base.CollatePrepareData();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectedPluginScrollFunction), SourceLevels.Warning);
    }
}
