using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.Daw;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class MeterSlotsTests
    {
        [Fact]
        public void ADawMeterLandsInItsSlotWithTheDawsPeakAndOverload_AndAResetEmptiesTheSlots()
        {
            // The DAW meter store as the DAW meter function registers it: one type, segment counts.
            var cache = MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.Daw, 1, 16, 1) { SignalFormat = SignalFormat.Digital });
            ISetsMeterSlot<byte, byte, bool> dawMeters = new DawMeterValuesCacheSlotSetter("DAW Meter", cache, 0);
            var slot = new MeterEntry(MeterDomain.Daw, 0, 3);

            dawMeters.UpdateMeter(3, 7, 10, true);

            var contents = MeterSlots.GetRawPeakOverloadValue(slot).Value;
            Assert.Equal(SignalFormat.NumberOfLitSegments, MeterSlots.GetSignalFormat(slot));
            Assert.Equal(7, contents.Level);
            Assert.Equal(10, contents.Peak);
            Assert.True(contents.IsOverload);

            dawMeters.Reset(2, 4);

            contents = MeterSlots.GetRawPeakOverloadValue(slot).Value;
            Assert.True(double.IsNaN(contents.Level));
            Assert.False(contents.IsOverload);
        }
    }
}
