using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This class provides functionality to assigner controls for Tile's gate status tiles.
    /// </summary>
    public class GateStatusMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public GateStatusMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) :
            base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Max)
        {
        }
    }
}
