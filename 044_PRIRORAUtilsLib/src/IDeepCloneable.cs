/*
 * Declares one method that returns a deep copy as an untyped object.
 */
namespace PRIRORA.UtilsLib
{
    public interface IDeepCloneable
    {
        object DeepClone();
    }
}
