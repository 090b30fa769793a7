using System;
using System.Globalization;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The value a DawControlMessage carries between a DAW protocol handler and the functions that
    /// act on it: a switch action, an LED state, a level, a gain, a label and so on. Each message
    /// kind expects one value type; a handler given another type traces an error and sends nothing.
    /// </summary>
    public abstract class DawControlValue
    {
    }

    /// <summary>
    /// A whole number: a meter level, a V-Pot or jog wheel delta, a V-Pot ring position.
    /// </summary>
    public class IntDawControlValue : DawControlValue
    {
        public IntDawControlValue(int value)
        {
            Value = value;
        }

        public int Value { get; }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A gain in dB, as a fader position is carried.
    /// </summary>
    public class DoubleDawControlValue : DawControlValue
    {
        public DoubleDawControlValue(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// An on/off state without an LED meaning: a fader touch, a meter overload.
    /// </summary>
    public class BoolDawControlValue : DawControlValue
    {
        public BoolDawControlValue(bool value)
        {
            Value = value;
        }

        public bool Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// Text for a display: a track name, a scribble strip, a timecode.
    /// </summary>
    public class StringDawControlValue : DawControlValue
    {
        public StringDawControlValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    /// <summary>
    /// The state of an LED the DAW lights. There is one instance per state, so values can be
    /// compared by reference (onOffValue == LedDawControlValue.LedOn).
    /// </summary>
    public class LedDawControlValue : DawControlValue
    {
        public enum LedState
        {
            LedOff,
            LedOn,
            LedFlash
        }

        public static readonly LedDawControlValue LedOff = new LedDawControlValue(LedState.LedOff);
        public static readonly LedDawControlValue LedOn = new LedDawControlValue(LedState.LedOn);
        public static readonly LedDawControlValue LedFlash = new LedDawControlValue(LedState.LedFlash);

        private LedDawControlValue(LedState value)
        {
            Value = value;
        }

        public LedState Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// A key press or release sent to the DAW. There is one instance per action, so values can be
    /// compared by reference.
    /// </summary>
    public class SwitchDawControlValue : DawControlValue
    {
        public enum SwitchAction
        {
            Release,
            Press
        }

        public static readonly SwitchDawControlValue Press = new SwitchDawControlValue(SwitchAction.Press);
        public static readonly SwitchDawControlValue Release = new SwitchDawControlValue(SwitchAction.Release);

        private SwitchDawControlValue(SwitchAction value)
        {
            Value = value;
        }

        public SwitchAction Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// A member of an enum, such as a channel's automation mode.
    /// </summary>
    public class EnumDawControlValue<T> : DawControlValue where T : struct, Enum
    {
        public EnumDawControlValue(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public override string ToString() => Value.ToString();
    }
}
