/*
 * Contract for a pluggable device detector: report library presence and version, then enumerate
 * devices.
 */
using System.Collections.Generic;

namespace PRIRORA.ValdaRio
{
    public interface IDetectsDevices
    {
        string DetectionType { get; }
        bool LibraryIsPresent();
        bool GetLibraryVersion(out string libraryVersion);
        bool DetectDevices(out List<PriroraDeviceCommunication> devices);
    }
}
