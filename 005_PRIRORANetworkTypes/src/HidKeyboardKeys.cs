/*
 * Describes pressed modifier keys two ways: a flags enum with one bit per left or right key, which
 * callers combine with OR, and JUCE modifier constants. The two bit layouts differ, so values must
 * be mapped between them, not cast.
 */
namespace PRIRORA.NetworkTypes
{
  using System;

  /// <summary>
  /// Which modifier keys are pressed.
  /// </summary>
  [Flags]
  public enum HidKeyboardModifierKeys
  {
    None = 0,
    LCtrl = 1,
    LShift = 2,
    LAlt = 4,
    LSuper = 8,
    /// <summary>
    /// Right-hand keys use the upper four bits, so all eight keys pressed together give 255.
    /// </summary>
    RCtrl = 16,
    RShift = 32,
    RAlt = 64,
    RSuper = 128,
    /// <summary>
    /// Aliases share their key's bit, so LCtrl | RShift is 33 under any name.
    /// </summary>
    LeftAlt = LAlt,
    LeftCommand = LSuper,
    LeftControl = LCtrl,
    LeftGui = LSuper,
    LeftShift = LShift,
    ModNone = None,
    ModifierKeyLeftAlt = LAlt,
    ModifierKeyLeftControl = LCtrl,
    ModifierKeyLeftShift = LShift,
    ModifierKeyRightControl = RCtrl,
    RightAlt = RAlt,
    RightCommand = RSuper,
    RightControl = RCtrl,
    RightGui = RSuper,
    RightShift = RShift,
  };

  /// <summary>
  /// JUCE modifier keys
  /// </summary>
  public static class JuceModifierKeys
  {
    /// <summary>
    /// Shift is 1 and Ctrl is 2 here, the reverse of LShift and LCtrl above.
    /// </summary>
    public const Int32 ShiftModifier = 1;
    public const Int32 CtrlModifier = 2;
    public const Int32 AltModifier = 4;
    public const Int32 CommandModifier = 8;
  }
}
