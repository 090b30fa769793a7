namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

/// <summary>
/// An AssignService function that is a momentary action button with a Led that illuminates while the button is down, and 
/// otherwise defaults to a status.
/// </summary>
public class LightWhilstPressedSwitchAssignerFunction: TriggerSwitchAssignerFunction
{
  /// <summary>
  /// Unlike the base, LED states here are not nullable and default to On while pressed and Off when
  /// released.
  /// </summary>
  public LightWhilstPressedSwitchAssignerFunction(
     string name,
     AssignerRegularity regularity,
     int regular,
     int index,
     string[] legends,
     LedStatus pressedLedStatus = LedStatus.On,
     LedStatus releasedLedStatus = LedStatus.Off,
     LedStatus? initialLedStatus = null,
     LedColourType baseColour = LedColourType.Unlit
   )
     : this(
          new FunctionId(name, regularity, regular, index),
          legends,
          pressedLedStatus,
          releasedLedStatus,
          initialLedStatus,
          baseColour
     )
  { }

  /// <summary>
  /// Legends go to the base constructor, not through AddLegends as in the event trigger variants.
  /// </summary>
  protected LightWhilstPressedSwitchAssignerFunction(
     FunctionId functionId,
     string[] legends,
     LedStatus pressedLedStatus = LedStatus.On,
     LedStatus releasedLedStatus = LedStatus.Off,
     LedStatus? initialLedStatus = null,
     LedColourType baseColour = LedColourType.Unlit
   )
     : base(functionId,
         pressedLedStatus,
         releasedLedStatus,
         initialLedStatus,
         baseColour,
         legends
     )
  { }


  /// <inheritdoc/>
  protected sealed override void TriggerInput()
  {
    // no action for the released event
  }
}
