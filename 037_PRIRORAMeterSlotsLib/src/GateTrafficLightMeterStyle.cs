/*
 * Lists the two styles in which a gate traffic-light meter can be drawn.
 */
using System.Reflection;

namespace PRIRORA.MeterSlotsLib {
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum GateTrafficLightMeterStyle {
        Drawmer,
        CSeries,    
    }
}
