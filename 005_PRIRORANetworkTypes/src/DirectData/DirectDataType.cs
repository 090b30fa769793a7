/*
 * Two kinds of direct data: ProjectSystem is 0 and ModalDialog is 1.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum DirectDataType
    {
        ProjectSystem,
        ModalDialog
    }
}
