using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This class provides functionality to assigner controls for Tile's automixers.  Makes display
    /// go below the bottom (to minus infinity)
    /// </summary>
    public class AutoMixMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public AutoMixMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) :
            base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Min)
        {
        }
    }

    /// <summary>
    /// This class provides functionality to assigner controls for Tile's automixers.  Makes display
    /// go below the bottom (to minus infinity)
    /// </summary>
    public class AutoMixGateMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public AutoMixGateMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) :
            base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Max)
        {
        }
    }
}
