using System;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    /// <summary>
    /// What an output action sends (a MIDI message, GPO states, an event, a timecode). Like
    /// <see cref="InputActionLib.IInputActionData"/>, implementations are comparable so data sets can
    /// be ordered.
    /// </summary>
    public interface IOutputActionData : IComparable
    {
    }
}
