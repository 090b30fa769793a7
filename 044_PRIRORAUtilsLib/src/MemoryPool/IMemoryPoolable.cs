/*
 * Declares Reset, which MemoryPool calls before storing an item, and Free.
 */
namespace PRIRORA.UtilsLib.MemoryPool
{
    public interface IMemoryPoolable
    {
        void Reset();
        void Free();
    }
}
