/*
 * Checks one round trip through the DAW meter store kept in a private static field of the DAW
 * meter assigner function. An update written to that store must read back from the matching DAW
 * slot through MeterSlots with its level, peak, overload flag and segment-count format, and a
 * reset must leave that slot empty again.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class MeterSlotsTests
    {
        [Fact]
        public void ADawMeterLandsInItsSlotWithTheDawsPeakAndOverload_AndAResetEmptiesTheSlots()
        {
            // The DAW meter store the DAW meter function registers: one type, segment counts.
            var dawMeters = (ISetsMeterSlot<byte, byte, bool>)typeof(PRIRORA.ControlRoomCore.Daw.ControlRoomMeterDawAssignerFunction)
                .GetField("s_dawMeterValuesStore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var slot = new MeterEntry(MeterDomain.Daw, 0, 3);

            dawMeters.UpdateMeter(3, 7, 10, true);

            var contents = MeterSlots.GetRawPeakOverloadValue(slot).Value;
            Assert.Equal(SignalFormat.NumberOfLitSegments, MeterSlots.GetSignalFormat(slot));
            Assert.Equal(7, contents.Level);
            Assert.Equal(10, contents.Peak);
            Assert.True(contents.IsOverload);

            // After the reset, the level reads back as NaN and the overload flag as cleared, which
            // is how an empty slot reads.
            dawMeters.Reset(2, 4);

            contents = MeterSlots.GetRawPeakOverloadValue(slot).Value;
            Assert.True(double.IsNaN(contents.Level));
            Assert.False(contents.IsOverload);
        }
    }
}
