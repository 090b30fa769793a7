/*
 * Commands on patch routing: load, save, save under a new name, or set notes.
 */
namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    public enum PatchRoutingCommand
    {
        Load,
        Save,
        SaveAs,
        SetNotes
    }
}
