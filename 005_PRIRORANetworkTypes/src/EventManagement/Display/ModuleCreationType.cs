/*
 * Records how a module came to exist; Unknown, 0, is the unset value.
 */
namespace PRIRORA.NetworkTypes.EventManagement.Display
{
    public enum ModuleCreationType
    {
        Unknown = 0,
        User,
        Memento,
        Duplication,
    }
}
