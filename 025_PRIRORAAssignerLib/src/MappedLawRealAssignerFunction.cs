namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

/// <summary>
/// Real-valued AssignerLib function for hardware controls that vary the law itself (eg, rotary knobs)
/// as well as the mapping, such as scaling, inversion and skew.
/// </summary>
public abstract class MappedLawRealAssignerFunction: RealAssignerFunction
{
  /// <summary>
  /// The constructor.
  /// </summary>
  /// <param name="name">The function name, mainly for diagnostics and gui use.</param>
  /// <param name="regularity">Local or Global function master.</param>
  /// <param name="regular">The collation index for regular, and regular pairs functions.</param>
  /// <param name="index">The index for group and index pairs functions.</param>
  /// <param name="displayAs"></param>
  /// <param name="initialValue">Optional for initial start-up display value, otherwise zero - function will be unusable until new prepare data is written.</param>
  /// <param name="mappedControlRefPoints">Points chosen by application-specific configuration rules - defines control position where corresponding function value is attained. For rotary knobs 0 is min, 1 is max and may have zero to three intermediate values defining an increasing array.</param>
  /// <param name="mappedFunctionValues">Function values to attain as control passes (forwards or reverse) through each corresponding ControlPosition.</param>
  /// <param name="firstSectionConstantValue">Optional function value to do below first control element until first ControlPosition is attained (on 0 / start dot).</param>
  /// <param name="lastSectionConstantValue">Optional function value to do after last control element until last ControlPosition is attained (on 1 rotation / end dot).</param>
  /// <param name="accelerateBelow">Optional parameter, only for rotary sources, the k value for an exponential response at low incoming values, below the cross-over point (such as abcisca 0.25 for rotary knobs).</param>
  /// <param name="accelerateAbove">Optional parameter, only for rotary sources, the k value for an exponential response at high incoming values, above the cross-over point (such as abcisca 0.25 for rotary knobs).</param>
  /// <param name="inputValid">Optionally set input validity, default is NotMapped</param>
  /// <param name="displayUnits">Optional parameter, the measurement units for the value.</param>
  /// <param name="baseColour">Optional parameter, the base colour for a button, mostly ignored - but might be meaningful for mechanical locks button colour versus text colour.</param>
  /// <param name="inverted">Set to true if the control displayed etc value descends above control - eg FaderMetres equaling one (100%), but function equalling zero.</param>
  /// <param name="travelMultiplier">The number of rotations etc to achieve the max value.</param>
  /// <param name="scaleType">Select linear or logarithmic scaling.</param>
  protected MappedLawRealAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    DisplayAs displayAs,
    double initialValue,
    IReadOnlyList<double> mappedControlRefPoints,
    IReadOnlyList<double> mappedFunctionValues,
    bool firstSectionConstantValue = false,
    bool lastSectionConstantValue = false,
    double accelerateBelow = Double.NaN,
    double accelerateAbove = Double.NaN,
    InputValidity inputValid = InputValidity.NotMapped,
    DisplayUnits displayUnits = DisplayUnits.NoUnits,
    LedColourType baseColour = LedColourType.Unlit,
    bool inverted = false,
    double travelMultiplier = 1.0,
    ScaleType scaleType = ScaleType.Linear)
      : base(
          name,
          regularity,
          regular,
          index,
          displayAs,
          initialValue,
          mappedFunctionValues[0],
          mappedFunctionValues[^1],
          accelerateBelow,
          accelerateAbove,
          firstSectionConstantValue ? mappedFunctionValues[1] : Double.NaN,
          lastSectionConstantValue ? mappedFunctionValues[^2] : Double.NaN,
          inputValid,
          displayUnits,
          baseColour,
          inverted,
          travelMultiplier,
          scaleType
    )
  {
    // Both lists are stored by reference and sent as is in the prepare data, so changing them
    // afterwards changes what later prepares send.
    m_mappedControlRefPoints = mappedControlRefPoints;
    // This list must have at least one entry, and two if either constant-section flag is set,
    // because the base arguments index into it.
    m_mappedFunctionValues = mappedFunctionValues;
    // When this is true, the second function value becomes the base's minimum scaled value; for
    // example, values [0, 2, 8, 10] give a minimum of 0, a maximum of 10 and a first section held
    // at 2.
    m_firstSectionConstantValue = firstSectionConstantValue;
    // When this is true, the second-to-last value becomes the maximum scaled value; for [0, 2, 8,
    // 10] that is 8.
    m_lastSectionConstantValue = lastSectionConstantValue;
  }

  /// <summary>
  /// Constructor variant for minMax controller functions.
  /// </summary>
  /// <param name="name">The function name, mainly for diagnostics and gui use.</param>
  /// <param name="regularity">Local or Global function master.</param>
  /// <param name="regular">The collation index for regular, and regular pairs functions.</param>
  /// <param name="index">The index for group and index pairs functions.</param>
  /// <param name="displayAs"></param>
  /// <param name="initialValue">Optional for initial start-up display value, otherwise zero - function will be unusable until new prepare data is written.</param>
  /// <param name="minValue">Clamp point for low value.</param>
  /// <param name="maxValue">Clamp point for high value.</param>
  /// <param name="accelerateBelow">Optional parameter, only for rotary sources, the k value for an exponential response at low incoming values, below the cross-over point (such as abcisca 0.25 for rotary knobs).</param>
  /// <param name="accelerateAbove">Optional parameter, only for rotary sources, the k value for an exponential response at high incoming values, above the cross-over point (such as abcisca 0.25 for rotary knobs).</param>
  /// <param name="minScaledValue">Optional mapping point to be driven at minimum travel.</param>
  /// <param name="maxScaledValue">Optional mapping point to be driven a maximum travel.</param>
  /// <param name="inputValid">Set to MinMax to simply force inputs to be between min and max range values, or MappedMinMax to enforce lawful steps from low to high.</param>
  /// <param name="displayUnits">Optional parameter, the measurement units for the value.</param>
  /// <param name="baseColour">Optional parameter, the base colour for a button, mostly ignored - but might be meaningful for mechanical locks button colour versus text colour.</param>
  /// <param name="inverted">Set to true if the control displayed etc value descends above control - eg FaderMetres equaling one (100%), but function equalling zero.</param>
  /// <param name="travelMultiplier">The number of rotations etc to achieve the max value.</param>
  /// <param name="scaleType">Select linear or logarithmic scaling.</param>
  /// <param name="skew">Control response either side of min/max scaled values.</param>
  protected MappedLawRealAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    DisplayAs displayAs,
    double initialValue,
    double minValue,
    double maxValue,
    double accelerateBelow = Double.NaN,
    double accelerateAbove = Double.NaN,
    double minScaledValue = Double.NaN,
    double maxScaledValue = Double.NaN,
    InputValidity inputValid = InputValidity.NotMapped,
    DisplayUnits displayUnits = DisplayUnits.NoUnits,
    LedColourType baseColour = LedColourType.Unlit,
    bool inverted = false,
    double travelMultiplier = 1.0,
    ScaleType scaleType = ScaleType.Linear,
    double skew = 1.0
  )
    : base(
        name,
        regularity,
        regular,
        index,
        displayAs,
        initialValue,
        minValue,
        maxValue,
        accelerateBelow,
        accelerateAbove,
        minScaledValue,
        maxScaledValue,
        inputValid,
        displayUnits,
        baseColour,
        inverted,
        travelMultiplier,
        scaleType,
        skew
    )
  {
    // The min/max variant has no mapping points, so null lists are sent in the prepare data and
    // the mapping is left to the base range values.
    m_mappedControlRefPoints = null;
    m_mappedFunctionValues = null;
    m_firstSectionConstantValue = false;
    // Both flags are false, so no constant sections are sent for min/max functions.
    m_lastSectionConstantValue = false;
  }


  /// <inheritdoc/>
  protected override void CollatePrepareData()
  {
    // Creates the prepare data only when none exists yet, so any args already set are reused.
    if (this.PrepareData == null)
      PrepareData = new MappedLawRealPrepareEventArgs();

    // If PrepareData already held another type, the cast gives null and the next line throws.
    MappedLawRealPrepareEventArgs mappedPrepData = PrepareData as MappedLawRealPrepareEventArgs;
    // Mapping data is written before the base call, so the base adds its range data to the same
    // args object.
    mappedPrepData.MappedControlRefPoints = m_mappedControlRefPoints;
    mappedPrepData.MappedFunctionValues = m_mappedFunctionValues;
    mappedPrepData.FirstSectionConstantValue = m_firstSectionConstantValue;
    mappedPrepData.LastSectionConstantValue = m_lastSectionConstantValue;

    // Invoke base-class method
    base.CollatePrepareData();

    // Done.
  }


  // Instance variables

  private readonly IReadOnlyList<double> m_mappedControlRefPoints;
  /// <summary>
  /// Kept as IReadOnlyList so that this class never changes the caller's lists.
  /// </summary>
  private readonly IReadOnlyList<double> m_mappedFunctionValues;
  private readonly bool m_firstSectionConstantValue;
  /// <summary>
  /// These flags only describe which values were used; the values themselves were passed to the
  /// base constructor.
  /// </summary>
  private readonly bool m_lastSectionConstantValue;
}
