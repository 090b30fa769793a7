/*
 * The two slot commands: AssignToSlot is 0 and DeassignFromSlot is 1.
 */
using System.Xml.Serialization;

namespace PRIRORA.NetworkTypes
{
    public enum SlotAssignmentCommand
    {
        AssignToSlot = 0,
        DeassignFromSlot = 1
    }
}
