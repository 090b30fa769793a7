using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Using Complex or Simple
    /// </summary>
    public enum AutoBpmSignalType
    {
        /// <summary>
        /// Source is a Percussive/drum based input which is just timed using both a threshold and a timed trigger
        /// </summary>
        SimplePercussive,

        /// <summary>
        /// Complex Analysis for BPM matching/Beat Track
        /// </summary>
        Complex,
    }
}
