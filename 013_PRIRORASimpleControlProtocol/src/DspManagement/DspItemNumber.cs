/*
 * Maps an enum item number to its lookup tables: which indices are valid, which send and receive
 * message codes apply, and which enum values are rejected outright. The non-generic base lets
 * callers such as DspManagerStore hold item numbers of any enum and call through one type. The
 * generic class answers every query from static tables that are separate for each closed type T,
 * so those tables must be filled for a given T before any instance is built or queried. Index and
 * unit lists come from the subclass hook CalculateItemIndicesAndUnits and are then checked against
 * the valid-index table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.DspManagement
{
    /// <summary>
    /// Non-generic base for item numbers, so item numbers of any enum type can be held together
    /// and used through this type in generic functions.
    ///
    /// The actual item numbers are implemented by <see cref="DspItemNumber{T}"/>.
    /// </summary>
    public abstract class DspItemNumber
    {
        public abstract HashSet<int> ValidIndices();
        public abstract bool IsIndexValid(ushort itemIndex);
        /// <summary>
        /// Computes the indices and units for a regularity, regular and instance, and returns true
        /// only if every computed index is valid for this item number.
        /// </summary>
        public abstract bool GetIndicesAndUnits(AssignerRegularity regularity, int regular, out IReadOnlyList<ushort> itemIndices, out IReadOnlyList<int> unitNumbers, int instanceNumber = 0);

        public abstract DspMessageCodes GetSendMessageCode();

        public abstract DspMessageCodes GetReceiveMessageCode();

        public abstract ushort ItemNumberShort { get; }
    }

    public abstract class DspItemNumber<T> : DspItemNumber where T : System.Enum
    {
        protected DspItemNumber(T itemNumber)
        {
            // Rejects enum values listed in s_invalidItemNumbers; this reads the static set, so it
            // must already exist for T when the first instance is built.
            if (s_invalidItemNumbers.Contains(itemNumber))
            {
                throw new ArgumentException("Invalid item number");
            }
            ItemNumber = itemNumber;
        }

        /// <summary>
        /// There is one trace source per closed type T, named after T, so errors from different
        /// enums can be told apart in the trace output.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            $"DspItemNumber<{typeof(T)}>", SourceLevels.Information);

        public static bool IsValidItemNumber(T itemNumber)
        {
            return !s_invalidItemNumbers.Contains(itemNumber);
        }

        public override HashSet<int> ValidIndices()
        {
            if (s_validIndices.TryGetValue(ItemNumber, out HashSet<int> indices))
            {
                return indices;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"ValidIndices: Called for unknown item number {ItemNumber}");
            // An unknown item number yields a fresh empty set rather than null, so callers can
            // iterate it safely, but anything added to it is not stored.
            return new HashSet<int>();
        }

        public override bool IsIndexValid(ushort itemIndex)
        {
            if (s_validIndices.TryGetValue(ItemNumber, out HashSet<int> indices))
            {
                // itemIndex widens to int for the lookup because the sets hold ints.
                return indices.Contains(itemIndex);
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"IsIndexValid: Called for unknown item number {ItemNumber}");
            return false;
        }

        public override bool GetIndicesAndUnits(AssignerRegularity regularity, int regular, out IReadOnlyList<ushort> itemIndices, out IReadOnlyList<int> unitNumbers, int instanceNumber = 0)
        {
            bool indicesValid = false;
            itemIndices = null;
            CalculateItemIndicesAndUnits(regularity, regular, instanceNumber, out var indices, out unitNumbers);
            // With an empty index list this stays true, so zero computed indices count as valid.
            indicesValid = true; // Set to true and then prove false
            // Every index is checked and one bad index fails the whole call; for example, computed
            // indices {3, 9} against a valid set {1, 2, 3, 4} returns false.
            foreach (ushort coefficientIndex in indices)
            {
                if (!IsIndexValid((ushort)coefficientIndex))
                {
                    indicesValid = false;
                }
            }
            // unitNumbers is passed out as computed even when this returns false; only itemIndices
            // is withheld as null.
            if (indicesValid)
            {
                itemIndices = indices;
            }
            return indicesValid;
        }

        public override DspMessageCodes GetSendMessageCode()
        {
            if (s_sendMessageCodes.TryGetValue(ItemNumber, out var msgCode))
            {
                return msgCode;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"MessageCode: No Send Message Code configured for item number {ItemNumber}");
            // NONE stands for no configured code, so callers must check for it rather than send
            // it.
            return DspMessageCodes.NONE;
        }

        public override DspMessageCodes GetReceiveMessageCode()
        {
            if (s_receiveMessageCodes.TryGetValue(ItemNumber, out var msgCode))
            {
                return msgCode;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"MessageCode: No Receive Message Code configured for item number {ItemNumber}");
            return DspMessageCodes.NONE;
        }

        public T ItemNumber { get; }

        /// <summary>
        /// These tables are static per closed T, so every subclass built on the same enum T shares
        /// them.
        /// </summary>
        protected static Dictionary<T, HashSet<int>> s_validIndices;
        protected static Dictionary<T, DspMessageCodes> s_sendMessageCodes;
        protected static Dictionary<T, DspMessageCodes> s_receiveMessageCodes;
        protected static HashSet<T> s_invalidItemNumbers;

        /// <summary>
        /// Subclass hook that turns regularity, regular and instance into parallel lists of item
        /// indices and unit numbers; its output is validated by GetIndicesAndUnits, not here.
        /// </summary>
        protected abstract void CalculateItemIndicesAndUnits(AssignerRegularity regularity, int regular, int instanceNumber,
            out IReadOnlyList<ushort> indices, out IReadOnlyList<int> unitNumbers);


    }
}
