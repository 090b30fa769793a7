// PRIRORA
using PRIRORA.DisplayUtils;

namespace PRIRORA.MeterSlotsLib {
    /// <summary>
    /// Contract for a gate level drawn as a traffic light: it takes meter bar info in, gives three
    /// LED intensities out, and offers Refresh and Reset.
    /// </summary>
    public interface IMeteredGateTrafficLightLevel {
        MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }
        bool MeterOffViaDsp { get; }
        double ClosedLedIntensity { get; }
        double TransitionLedIntensity { get; }
        double OpenLedIntensity { get; }

        void Refresh();
        void Reset();
    }
}
