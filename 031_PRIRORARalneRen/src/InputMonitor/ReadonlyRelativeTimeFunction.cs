/*
 * Publishes a read-only time that follows another time function at a fixed offset. It assigns a
 * control to the source function and, for each real value, adds the offset, limits the sum to its
 * own range and sends the result; other value types are ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.RalneRen.InputMonitor
{
    internal class ReadonlyRelativeTimeFunction : ReadonlyRealAssignerFunction
    {
        private readonly EventAssignerControl m_inputTimeControl;
        private readonly double m_relativeOffsetMs;

        public ReadonlyRelativeTimeFunction(string name, AssignerRegularity regularity, int regular, int index, FunctionId inputTimeFunctionId, string[] legends, 
            double initialValueMs, double relativeOffsetMs, double minTimeMs, double maxTimeMs)
            : base(name, regularity, regular, index, DisplayAs.RealFloat, initialValueMs, minTimeMs, maxTimeMs, null, false)
        {
            m_relativeOffsetMs = relativeOffsetMs;

            AddLegends(legends);

            m_inputTimeControl = new DisplayIfValidEventAssignerControl(name + ".RelativeControl", regularity, regular, index);
            m_inputTimeControl.DisplayChanged += RelativeControl_DisplayChanged;
            Assigner.TheAssigner.AssignById(m_inputTimeControl, inputTimeFunctionId);
        }

        private void RelativeControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            var evt = e as RealValueEventArgs;
            if (evt != null)
            {
                // Example: a source of 1200000 ms with the -30000 offset gives 1170000, which lies
                // inside the 0 to 7170000 range that TileScreenSaverFunctions sets.
                var adjustedValue = evt.RealValue + m_relativeOffsetMs;
                adjustedValue = RangeLimitHelper.RangeLimit(adjustedValue, MinValue, MaxValue);

                SendToDisplays(new RealValueEventArgs(adjustedValue));
            }
        }
    }
}
