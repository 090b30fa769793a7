/*
 * Exposes an array of assignable DAW command ids and names.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    internal interface IContainsAssignableDawCommands
    {
        DawCommandFunctionIdAndNames[] AssignableDawCommands { get; }
    }
}
