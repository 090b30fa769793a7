using System.Collections.Generic;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Creates the latched overloads manager for one device and wires it to the clear-all-overloads
    /// function.
    /// </summary>
    public static class UsbAudioDeviceMeterOverloadManager
    {
        /// <summary>
        /// Creates the latched overloads manager and links it to the clear function
        /// </summary>
        public static LatchedMeterOverloadsManager InitLatchedOverloadsManager(ClearLatchedOverloadsFunction clearOverloadsFunction, HashSet<MeterEntry> entriesToMonitor)
        {
            // The values cache has to be created by UsbAudioDeviceMeterValuesCache.Init before
            // this runs.
            PriroraAssert.Assert(UsbAudioDeviceMeterValuesCache.ValuesCache != null);
            
            //Create the latched meter overloads manager and pass it to the clear function
            var latchedMeterOverloadsManager = new LatchedMeterOverloadsManager(
                new UsbAudioDeviceLatchedMeterOverloadCache(UsbAudioDeviceMeterValuesCache.ValuesCache, entriesToMonitor),
                clearOverloadsFunction);
            
            //Link back to the clear function - circular dependency but slightly cleaner than putting the global functions somewhere else
            clearOverloadsFunction.RegisterLatchedMeterOverloadsManager(latchedMeterOverloadsManager);
            // The clear function now holds this manager, so calling this again for the same
            // function replaces the link.
            return latchedMeterOverloadsManager;
        }
    }
}
