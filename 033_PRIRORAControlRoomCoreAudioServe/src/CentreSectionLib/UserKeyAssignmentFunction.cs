/*
 * An enum function that holds one user key's assignment and stores it in centre-section file
 * storage. On each hardware update it passes its key number back to the parent
 * UserKeyProcessingBlock, which reads the current assignment and sends it to the DSP.
 */
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;

internal class UserKeyAssignmentFunction : EnumGenericFunction<UserKeyAssignment>
{
    private static readonly string[] s_legends =
        ["User", "User Key Assignment"];

    private readonly UserKeyProcessingBlock m_parentBlock;
    private readonly int m_userKeyNumber;

    public UserKeyAssignmentFunction(string name, AssignerRegularity regularity, int regular, int index, int userKeyNumber,
        UserKeyAssignment initialAssignment, IReadOnlyList<UserKeyAssignment> validAssignments, UserKeyProcessingBlock parentBlock)
        : base(EnumValueEventArgs<UserKeyAssignment>.GetEnumValueEventArgs(initialAssignment), validAssignments, false)
    {
        m_parentBlock = parentBlock;
        m_userKeyNumber = userKeyNumber;
        SetFunctions(
            new EnumGenericAssignerFunction<UserKeyAssignment>(name, regularity, regular, index, s_legends, this, DisplayAs.Mono),
            new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.CentreSection), new NoGenericGrouping(this));
    }

    protected override void UpdateHardware()
    {
        // The parent finds this function by the same key number in its own dictionary and reads
        // CurrentEnumValue from it, so this method sends nothing itself.
        m_parentBlock.UpdateUserKeyAssignment(m_userKeyNumber);
    }
}
