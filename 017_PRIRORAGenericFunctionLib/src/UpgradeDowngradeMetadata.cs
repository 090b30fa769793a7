/*
 * Empty abstract base with a protected constructor; no state or behaviour.
 */
namespace PRIRORA.GenericFunctionLib
{
    public abstract class UpgradeDowngradeMetadata
    {
        protected UpgradeDowngradeMetadata()
        {
        }
    }
}
