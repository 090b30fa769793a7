/*
 * Displays prepare data, or a value formatted through the generator using the last prepare args
 * and a recently-moved flag.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    public interface IDisplaysLegendOrValue
    {
        void DisplayPrepareData(PrepareEventArgs args);
        void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved);
    }
}
