#define TRACE
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// A base class for real-number assigner functions.          
/// </summary>
public abstract class RealAssignerFunction : DisableableAssignerFunction
{
    /// <summary>
    /// A multiplier of 1.0 leaves fader and encoder travel unscaled.
    /// </summary>
    protected const double DefaultTravelMultiplier = 1.0;
    protected const ScaleType DefaultScaleType = ScaleType.Linear;
    /// <summary>
    /// The two acceleration fields stay NaN unless the caller sets them; the NaN is passed on as it
    /// is.
    /// </summary>
    private readonly double m_accelerateBelow;
    private readonly double m_accelerateAbove;
    /// <summary>
    /// When either scaled bound is NaN, CollatePrepareData falls back to MinValue or MaxValue for
    /// it.
    /// </summary>
    private readonly double m_minScaledValue;
    private readonly double m_maxScaledValue;
    private readonly ScaleType m_scaleType;
    private readonly double m_skew;
    private bool m_inverted;
    private double m_travelMultiplier;

    /// <summary>
    /// Gets the minimum value this function can send/receive. If inversion is on, this is associated with the maximum fader travel.
    /// </summary>
    protected double MinValue { get; private set; }

    /// <summary>
    /// Gets the maximum value this function can send/receive.  If inversion is on, this is associated with the minimum fader travel.
    /// </summary>
    protected double MaxValue { get; private set; }

    /// <summary>
    /// This only records the new state. The displays do not see it until a prepare is sent, either
    /// here when prepareAgain is true or later.
    /// </summary>
    public void SetInverted(bool inverted, bool prepareAgain = false)
    {
        // Setting the same state again neither changes anything nor triggers a prepare.
        if (m_inverted != inverted)
        {
            m_inverted = inverted;

            if (prepareAgain)
                PrepareAgain();
        }
    }

    /// <summary>
    /// Constructs a new function designed for a 'real' input/output control.
    /// </summary>
    /// <param name="name">The associated name.</param>
    /// <param name="regularity">The regularity to use for this assigner.</param>
    /// <param name="regular">Which regular to use.</param>
    /// <param name="index">The index of this instance of the function.</param>
    /// <param name="displayAs">How the displays should present this input/output.</param>
    /// <param name="initialValue">The initial value to set on the node.</param>
    /// <param name="minValue">The minimum value which this function expects to have sent to it.</param>
    /// <param name="maxValue">The maximum value  which this function expects to have sent to it.</param>
    /// <param name="accelerateBelow">When the motor is moved by the laptop this indicates the distance it will have to be moved before acceleration is applied. If this is left as double.NaN, the value sent from the driving display is used</param>
    /// <param name="accelerateAbove">When the motor is moved by the laptop this indicates the distance it will have to be moved after which acceleration is removed. If this is left as double.NaN, the value sent from the driving display is used</param>
    /// <param name="minScaledValue">The minimum value of the scaled range. If this is left as double.NaN, the value sent from the driving display is used</param>
    /// <param name="maxScaledValue">The maximum value of the scaled range. If this is left as double.NaN, the value sent from the driving display is used</param>
    /// <param name="inputValid">The validity of the input (default <see cref="InputValidity.Valid" />).</param>
    /// <param name="displayUnits">The things that the displays should round the value to. (default none)</param>
    /// <param name="baseColour">The assigner control panel will display in a certain colour depending on the base colour you provide. Available colours are Blue, Amber, and Grey. Default is blue.</param>
    /// <param name="inverted">Invert this assigner, ie 0=MaxValue, MaxValue=0 </param>
    /// <param name="travelMultiplier">Gets the multiplier to apply to travel - 0.5 would half the fader/encoder travel/turn, 1 is default, and 2 would double it</param>
    protected RealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue, double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double minScaledValue = double.NaN, double maxScaledValue = double.NaN, InputValidity inputValid = InputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.Metric1Decimal, LedColourType baseColour = LedColourType.Blue, bool inverted = false, double travelMultiplier = DefaultTravelMultiplier, ScaleType scaleType = DefaultScaleType, double skew = 1)
        : base(name, regularity, regular, index, displayAs, new RealValueEventArgs(initialValue), inputValid, outputValid: OutputValidity.Valid, displayUnits: displayUnits, baseColour: baseColour)
    {
        // These fields are only stored here; they are collated into the prepare data in
        // CollatePrepareData.
        MinValue = minValue;
        MaxValue = maxValue;
        m_accelerateBelow = accelerateBelow;
        m_accelerateAbove = accelerateAbove;
        m_minScaledValue = minScaledValue;
        m_maxScaledValue = maxScaledValue;
        m_inverted = inverted;
        m_travelMultiplier = travelMultiplier;
        m_scaleType = scaleType;
        m_skew = skew;
    }

    /// <summary>
    /// Allows the derived function to update its minimum and maximum values. This will cause display controls to be re-built.
    /// </summary>
    /// <param name="min">The new minimum value</param>
    /// <param name="max">The new maximum value</param>
    protected void UpdateMinMax(double min, double max)
    {
        // Both bounds are assigned before PrepareAgain, so the rebuilt prepare sees the new pair
        // together.
        this.MinValue = min;
        this.MaxValue = max;
        PrepareAgain();
    }

    /// <summary>
    /// Unlike SetInverted, this sends a prepare by default and does so even when the value has not
    /// changed.
    /// </summary>
    protected void SetTravelMultiplier(double travelMultiplier, bool prepareAgain = true)
    {
        m_travelMultiplier = travelMultiplier;

        if (prepareAgain)
            PrepareAgain();
    }

    /// <summary>
    /// Collates the prepare data, based on the min and max values.
    /// </summary>
    protected override void CollatePrepareData()
    {
        // The prepare data is created only when none exists. A derived class can place its own
        // RealPrepareEventArgs subtype here first, and that instance is then reused.
        PrepareData ??= new RealPrepareEventArgs();

        // This cast throws if a derived class stored prepare data that is not a
        // RealPrepareEventArgs.
        RealPrepareEventArgs data = (RealPrepareEventArgs)PrepareData;
        data.TravelMin = MinValue;
        data.TravelMax = MaxValue;
        // A NaN scaled bound falls back to the travel bound. For example, with min 0 and max 10
        // and no scaled values given, ScaledMin is 0 and ScaledMax is 10.
        data.ScaledMin = double.IsNaN(m_minScaledValue) ? MinValue : m_minScaledValue;
        data.ScaledMax = double.IsNaN(m_maxScaledValue) ? MaxValue : m_maxScaledValue;
        // NaN is passed through as it is, so the driving display's own acceleration values are
        // used.
        data.AccelerateBelow = m_accelerateBelow;
        data.AccelerateAbove = m_accelerateAbove;
        data.TravelInverted = m_inverted;
        data.TravelMultiplier = m_travelMultiplier;
        data.MappingScale = m_scaleType;
        data.Skew = m_skew;

        // The base class is called last, after every real-specific field has been filled in.
        base.CollatePrepareData();
    }
}
