/*
 * Wraps an enum value naming a DSP item and answers questions about it from static tables: whether
 * the number is allowed, which indices are valid, and which message codes send and receive it. The
 * non-generic base lets code such as the coefficient manager hold any item number. The generic
 * class does every lookup keyed by ItemNumber. The tables are static, so one set exists per enum
 * type T, and they must be filled before an instance is built, because the constructor reads
 * s_invalidItemNumbers.
 */
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.IxmeZo.DspManagement
{
    public abstract class DspItemNumber
    {
        public abstract HashSet<Int32> ValidIndices();
        public abstract bool IsIndexValid(UInt16 itemIndex);
        public abstract bool GetIndicesAndUnits(AssignerRegularity regularity, int regular, out IReadOnlyList<UInt16> itemIndices, out IReadOnlyList<Int32> unitNumbers, Int32 instanceNumber = 0);
        public abstract DspMessageCodes GetSendMessageCode();
        public abstract DspMessageCodes GetReceiveMessageCode();
        public abstract UInt16 ItemNumberShort { get; }
    }

    public abstract class DspItemNumber<T> : DspItemNumber where T : Enum
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(string.Format(nameof(DspItemNumber<T>) + "<{0}>", typeof(T)));

        /// <summary>
        /// Valid indices per item number. An item missing from this table is treated as having no
        /// valid index.
        /// </summary>
        protected static Dictionary<T, HashSet<Int32>> s_validIndices;

        protected static Dictionary<T, DspMessageCodes> s_sendMessageCodes;
        protected static Dictionary<T, DspMessageCodes> s_receiveMessageCodes;

        protected static HashSet<T> s_invalidItemNumbers;

        public T ItemNumber { get; }

        /// <summary>
        /// Rejects numbers listed as invalid by throwing ArgumentException, so every instance holds
        /// an allowed number.
        /// </summary>
        protected DspItemNumber(T itemNumber)
        {
            if (s_invalidItemNumbers.Contains(itemNumber))
            {
                throw new ArgumentException("Invalid item number");
            }
            ItemNumber = itemNumber;
        }

        static public bool IsValidItemNumber(T itemNumber)
        {
            return !s_invalidItemNumbers.Contains(itemNumber);
        }

        /// <summary>
        /// Returns the stored set itself, so changes by a caller alter the shared table. An unknown
        /// item logs an error and gets a new empty set.
        /// </summary>
        public override HashSet<Int32> ValidIndices()
        {
            if (s_validIndices.TryGetValue(ItemNumber, out HashSet<Int32> validIndices))
            {
                return validIndices;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "ValidIndices: Called for unknown item number {0}", ItemNumber);
            return new HashSet<Int32>();
        }

        /// <summary>
        /// The 16-bit index widens to Int32 for the lookup in the Int32 set.
        /// </summary>
        public override bool IsIndexValid(UInt16 itemIndex)
        {
            if (s_validIndices.TryGetValue(ItemNumber, out HashSet<Int32> validIndices))
            {
                return validIndices.Contains(itemIndex);
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "IsIndexValid: Called for unknown item number {0}", ItemNumber);
            return false;
        }

        protected abstract void CalculateItemIndicesAndUnits(AssignerRegularity regularity, int regular, int instanceNumber, out IReadOnlyList<UInt16> indices, out IReadOnlyList<Int32> unitNumbers);

        /// <summary>
        /// Every calculated index is checked, and one invalid index fails the whole call. Example:
        /// valid {0, 1, 2} and calculated {1, 5} returns false with itemIndices null. unitNumbers
        /// is always set from the calculation. No indices returns true with an empty list.
        /// </summary>
        public override bool GetIndicesAndUnits(AssignerRegularity regularity, int regular, out IReadOnlyList<UInt16> itemIndices, out IReadOnlyList<Int32> unitNumbers, Int32 instanceNumber = 0)
        {
            bool indicesCorrect = false;
            itemIndices = null;
            CalculateItemIndicesAndUnits(regularity, regular, instanceNumber, out var indices, out unitNumbers);
            // Start by assuming the indices are valid
            indicesCorrect = true;
            foreach (UInt16 idx in indices)
            {
                if (!IsIndexValid(idx))
                {
                    indicesCorrect = false;
                }
            }
            if (indicesCorrect)
            {
                itemIndices = indices;
            }

            return indicesCorrect;
        }

        /// <summary>
        /// Items with no configured code log an error and get NONE, which callers such as the send
        /// command treat as unsupported.
        /// </summary>
        public override DspMessageCodes GetSendMessageCode()
        {
            if (s_sendMessageCodes.TryGetValue(ItemNumber, out DspMessageCodes messageCode))
            {
                return messageCode;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "MessageCode: No Send Message Code configured for item number {0}", ItemNumber);
            return DspMessageCodes.NONE;
        }

        public override DspMessageCodes GetReceiveMessageCode()
        {
            if (s_receiveMessageCodes.TryGetValue(ItemNumber, out DspMessageCodes messageCode))
            {
                return messageCode;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "MessageCode: No Receive Message Code configured for item number {0}", ItemNumber);
            return DspMessageCodes.NONE;
        }
    }
}
