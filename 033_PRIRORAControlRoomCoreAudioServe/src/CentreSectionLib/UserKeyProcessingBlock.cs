/*
 * Creates one UserKeyAssignmentFunction for each entry in defaultAssignments, numbering the keys
 * from 1, and sends each key's assignment to the DSP. When dspAppliesUserKeys is set, it looks up
 * a button-function selection coefficient group for each key under the Prirora12 regularity. When
 * createForwardingFunctions is set, it also creates a forwarding assigner function that maps the
 * key's assignment to one of the assignable function IDs. UpdateUserKeyAssignment, called during
 * construction and from each function's UpdateHardware, converts the current assignment to a
 * Prirora12 DSP value and sends it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;

internal class UserKeyProcessingBlock : ProcessingBlock
{
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UserKeyProcessingBlock));
    /// <summary>
    /// Both maps are keyed by user key number from 1; the coefficient map has an entry only for
    /// keys whose coefficient lookup succeeded.
    /// </summary>
    private readonly Dictionary<int, UserKeyAssignmentFunction> m_userKeyAssignmentFunctions;
    private readonly Dictionary<int, IReadOnlyList<SelectionDspCoefficient>> m_softKeySelectionDspCoefficients;

    public UserKeyProcessingBlock(AssignerRegularity regularity, int regular, IReadOnlyList<UserKeyAssignment> defaultAssignments,
        IReadOnlyList<UserKeyAssignment> validAssignments, bool dspAppliesUserKeys, bool createForwardingFunctions,
        Dictionary<UserKeyAssignment, FunctionId> userKeyAssignableFunctionIds)
        : base(regularity, regular, false)
    {
        m_userKeyAssignmentFunctions = new Dictionary<int, UserKeyAssignmentFunction>();
        m_softKeySelectionDspCoefficients = new Dictionary<int, IReadOnlyList<SelectionDspCoefficient>>();
        int userKeyNumber = 1;
        foreach (UserKeyAssignment defaultAssignment in defaultAssignments)
        {
            if (dspAppliesUserKeys)
            {
                DspItemNumber? itemNumber = null;
                if (regularity.IsPrirora12Regularity())
                {
                    itemNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.USER_BUTTON_FUNCTION);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
                }

                // DSP instances count from zero: key 1 uses instance 0, and key 3 uses instance 2.
                int instanceNum = userKeyNumber - 1;
                if (itemNumber != null && Singleton<DspManagerStore>.Instance.GetSelectionDspCoefficients(itemNumber, regularity, regular, out IReadOnlyList<SelectionDspCoefficient> buttonFunctionSelectionDspCoefficientGroup, instanceNum))
                {
                    m_softKeySelectionDspCoefficients[userKeyNumber] = buttonFunctionSelectionDspCoefficientGroup;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        $"Failed to find button function coefficients for {itemNumber} instanceNum {instanceNum} on Path {regularity} {regular}");
                }
            }

            // The key number is passed both as the function index and as the key number the
            // function reports back to this block.
            UserKeyAssignmentFunction function = new UserKeyAssignmentFunction("UserKeyAssignment", regularity, regular, userKeyNumber, userKeyNumber,
                defaultAssignment, validAssignments, this);

            m_userKeyAssignmentFunctions[userKeyNumber] = function;

            if (createForwardingFunctions)
            {
                // Slot 0 is reserved for NoFunctionId, so with two assignable IDs the array has 3
                // entries, and those IDs fill slots 1 and 2 in the dictionary's enumeration order.
                FunctionId[] forwardingCandidateIds = new FunctionId[userKeyAssignableFunctionIds.Count + 1];
                Dictionary<UserKeyAssignment, int> userKeyAssignmentToFunctionNumber = new Dictionary<UserKeyAssignment, int>();
                forwardingCandidateIds[0] = CommonFunctionIds.NoFunctionId;
                int i = 1;
                foreach (KeyValuePair<UserKeyAssignment, FunctionId> kvp in userKeyAssignableFunctionIds)
                {
                    forwardingCandidateIds[i] = kvp.Value;
                    userKeyAssignmentToFunctionNumber[kvp.Key] = i;
                    i++;
                }

                // An assignment that is missing from the map forwards to index 0, which holds
                // NoFunctionId.
                new FunctionForwardingAssignerFunction<EnumValueEventArgs<UserKeyAssignment>>(new FunctionId("UserKey", regularity, regular, userKeyNumber),
                    function.GenericAssignerFunction.Id, AssignerFunctionLocation.DSP,
                    new FunctionForwardingAssignerFunction<EnumValueEventArgs<UserKeyAssignment>>.ValueEventArgsToIndex(userKeyAssignment =>
                        userKeyAssignmentToFunctionNumber.TryGetValueOrDefault(userKeyAssignment.EnumValue, 0)), AssignerFunctionLocation.DSP,
                    forwardingCandidateIds);
            }

            // This runs only after the function is in m_userKeyAssignmentFunctions, because
            // UpdateUserKeyAssignment looks it up there.
            UpdateUserKeyAssignment(userKeyNumber);

            userKeyNumber++;
        }
    }

    public void UpdateUserKeyAssignment(int userKeyNumber)
    {
        // Keys with no coefficient group, either because dspAppliesUserKeys was false or because
        // the lookup failed, return here without logging.
        if (m_softKeySelectionDspCoefficients.TryGetValue(userKeyNumber, out IReadOnlyList<SelectionDspCoefficient> dspCoefficientGroup))
        {
            if (m_userKeyAssignmentFunctions.TryGetValue(userKeyNumber, out UserKeyAssignmentFunction userKeyFunction))
            {
                UserKeyAssignment assignment = userKeyFunction.CurrentEnumValue.EnumValue;

                s_trace.TraceEvent(TraceEventType.Verbose, "{0} setting UserKey {1} assignment to {2}", this, userKeyNumber, assignment);

                // A null DSP value means the assignment has no Prirora12 mapping, so nothing is
                // sent.
                ushort? dspValue = assignment.ToPrirora12DspValue();

                if (dspValue != null)
                {
                    dspCoefficientGroup?.SendCoefficient(dspValue.Value);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"{this} failed to find DSP value to send for assignment {assignment} for UserKey {userKeyNumber}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{this} failed to find entry for UserKey {userKeyNumber}");
            }
        }
    }
}
