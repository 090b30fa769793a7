/*
 * Exposes a read-only Capabilities object for types that report what they support.
 */
namespace PRIRORA.NetworkTypes.IODevice
{
    public interface IHasCapabilities
    {
        Capabilities Capabilities { get; }
    }
}
