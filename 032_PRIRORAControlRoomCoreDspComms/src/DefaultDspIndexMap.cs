/*
 * Works out which DSP indices and unit numbers a PRIRORA12 coefficient uses for a given assigner
 * regularity, regular and instance number. Index calculation is handed to the shared
 * DspIndexMapUtils helper, together with three per-regularity tables: first index,
 * regular-to-index scaling and indices per regular. Unit numbers are chosen here.
 * Prirora12DspCoefficientNumber reaches this code through CalculateItemIndicesAndUnits.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.SimpleControlProtocol.Utils;

    internal static class DefaultDspIndexMap
    {
        /// <summary>
        /// Both branches yield unit number 1; a regularity outside the PRIRORA12 set is only
        /// distinguished by the error trace, so callers always get one unit.
        /// </summary>
        public static void GetDefaultDspIndices(
            AssignerRegularity regularity,
            int regular,
            int instanceNumber,
            out IReadOnlyList<ushort> indices,
            out IReadOnlyList<int> unitNumbers)
        {
            // The tables hold entries only for LocalisePcLeft (first index 2) and LocalisePcRight
            // (first index 4, scaling 2), and no regularity has an indices-per-regular entry.
            DspIndexMapUtils.GetDefaultDspIndices(
                regularity,
                regular,
                instanceNumber,
                out indices,
                s_regularityFirstIndex,
                s_regularToIndexScaling,
                s_numIndicesPerRegular);

            // This check only decides whether an error is traced; either way the result is a new
            // one-element list.
            if (regularity.IsPrirora12Regularity())
            {
                unitNumbers = new List<int> { 1 };
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetDefaultDspIndices: Don't know how to get unit number for regularity {regularity} so defaulting to 1.");
                unitNumbers = new List<int> { 1 };
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DefaultDspIndexMap", SourceLevels.Information);

        // Supports the PC Left/Right localises
        private static readonly Dictionary<AssignerRegularity, int> s_regularityFirstIndex = new Dictionary<AssignerRegularity, int>()
        {
            { AssignerRegularity.LocalisePcLeft, 2 },
            { AssignerRegularity.LocalisePcRight, 4 }
        };

        // Supports the PC Left/Right localises
        private static readonly Dictionary<AssignerRegularity, double> s_regularToIndexScaling = new Dictionary<AssignerRegularity, double>() { { AssignerRegularity.LocalisePcRight, 2 } };

        // None supported so far
        private static readonly Dictionary<AssignerRegularity, int> s_numIndicesPerRegular = new Dictionary<AssignerRegularity, int>();
    }
}
