/*
 * Maps the filter orders to 0 to 2, so Two is stored as 0.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BassManagementFilterOrder
    {
        Two = 0,
        Three = 1,
        Four = 2
    }
}
