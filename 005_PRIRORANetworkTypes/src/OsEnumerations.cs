/*
 * Defines the transmission mode (off, rehearsal or on air) and whether a swap acts by tile or by
 * bank. Both enums start at 0, with Off and Tile.
 */
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    [Obfuscation( Exclude = true )]
    public enum TransmissionMode
    {
        [Description("Off")]
        Off,
        [Description("Rehearsal")]
        Rehearsal,
        [Description("On Air")]
        OnAir,
    }

    [Obfuscation( Exclude = true )]
    public enum SwapMode
    {
        Tile = 0,
        Bank
    }
}
