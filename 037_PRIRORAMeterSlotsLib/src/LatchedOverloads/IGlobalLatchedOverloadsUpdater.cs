/*
 * Receives one global flag saying whether any latched meter overload is active.
 */
namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
    public interface IGlobalLatchedOverloadsUpdater {
        void UpdateOverloadState(bool isOverloaded);
    }
}
