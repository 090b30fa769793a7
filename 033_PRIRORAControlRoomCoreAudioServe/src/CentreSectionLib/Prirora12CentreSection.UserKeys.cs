using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;

internal partial class Prirora12CentreSection
{
    /// <summary>
    /// Every assignment the processor's user button function has a value for.
    /// </summary>
    private static readonly IReadOnlyList<UserKeyAssignment> s_validUserKeyAssignments = new[]
    {
        UserKeyAssignment.MonitorDim,
        UserKeyAssignment.MonitorCut,
        UserKeyAssignment.MonitorMonoSum,
        UserKeyAssignment.MonitorInvertPhaseLeft,
        UserKeyAssignment.MonitorAltOutput,
        UserKeyAssignment.ActivateTalkback,
        UserKeyAssignment.TalkToPrirora12,
    };

    /// <summary>
    /// One entry per user key, in key order. Two keys, as the processor's user button function has
    /// two valid indices (Prirora12DspCoefficientNumber); their defaults Dim and Cut are the first
    /// two button functions (Prirora12UserButtonFunctionSelection) - both a guess.
    /// </summary>
    private static readonly IReadOnlyList<UserKeyAssignment> s_defaultUserKeyAssignments = new[]
    {
        UserKeyAssignment.MonitorDim,
        UserKeyAssignment.MonitorCut,
    };

    /// <summary>
    /// The user keys: the processor applies them itself, so no forwarding functions are made.
    /// </summary>
    private void BuildUserKeyProcessingBlock()
    {
        new UserKeyProcessingBlock(Regularity, Regular, s_defaultUserKeyAssignments, s_validUserKeyAssignments,
            dspAppliesUserKeys: true, createForwardingFunctions: false,
            userKeyAssignableFunctionIds: new Dictionary<UserKeyAssignment, FunctionId>());
    }
}
