/*
 * Exposes an LED brightness fraction plus an event announcing its changes.
 */
using System;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface ILedDimmer
    {
        event EventHandler BrightnessFractionChanged;

        double BrightnessFraction { get; }
    }
}
