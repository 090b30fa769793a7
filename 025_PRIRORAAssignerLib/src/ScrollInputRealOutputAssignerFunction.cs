using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Ranges;
using System.Diagnostics;

namespace PRIRORA.AssignerLib;

/// <summary>
/// An assigner function which accepts scroll events (indeterminate device) and sends a real number out
/// </summary>
public class ScrollInputRealOutputAssignerFunction : RealAssignerFunction
{
    /// <summary>
    /// This starts at the initial value given to the constructor, so the first scroll is
    /// counted from that value.
    /// </summary>
    private double m_currentValue;
    private static readonly SeverityTraceSource s_trace = new(nameof(ScrollInputRealOutputAssignerFunction), SourceLevels.Warning);

    public ScrollInputRealOutputAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue, string[]? legends = null) 
        : base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue)
    {
        m_currentValue = initialValue;
        if(legends is not null)
        {
            AddLegends(legends);
        }
    }

    protected internal override void Input(ValueEventArgs e)
    {
        // Any other args type is logged at warning level and ignored.
        if (e is not ScrollValueEventArgs scrollArgs)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Input received unexpected args {e}. Expected {nameof(ScrollValueEventArgs)} args");
            return;
        }

        // Scroll events are relative. For example, a current value of 5 with a scroll of -7 and
        // min 0 gives -2, which is then clamped to 0.
        double proposedValue = m_currentValue + scrollArgs.ScrollValue;
        m_currentValue = proposedValue.RangeLimit(MinValue, MaxValue);
        SendToDisplays(new RealValueEventArgs(m_currentValue));
    }

    /// <summary>
    /// Updates this control with a new, 'actual' value and minimum and maximum values. This version sends a 'Set' event on motorised controls.
    /// </summary>
    /// <param name="newValue">The new value for this control</param>
    /// <param name="min">The new minimum value for this control</param>
    /// <param name="max">The new maximum value for this control</param>
    public void UpdateValueAndMinMax(int newValue, double min, double max)
    {
        // This assumes min is not greater than max. Max is checked second, so it wins when the two
        // cross.
        m_currentValue = newValue;
        if (m_currentValue < min)
        {
            m_currentValue = min;
        }

        if (m_currentValue > max)
        {
            m_currentValue = max;
        }

        // The value is sent before the prepare is rebuilt with the new range.
        SendToDisplays(new RealValueEventArgs(m_currentValue));
        UpdateMinMax(min, max);
    }

    protected override void CollatePrepareData()
    {
        // The prepare data must be the scroll subtype. If a base instance is created first, it is
        // replaced so that the base cast in RealAssignerFunction still succeeds.
        if (PrepareData is not SendScrollReceiveRealPrepareEventArgs sendReceiveData)
        {
            sendReceiveData = new SendScrollReceiveRealPrepareEventArgs();
            PrepareData = sendReceiveData;
        }

        base.CollatePrepareData();
    }
}
