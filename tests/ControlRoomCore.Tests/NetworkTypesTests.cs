/*
 * Checks the shared network types with xUnit facts that build values directly and assert on them.
 * The covered areas are value messages sent through protobuf and back, cloning, and the regularity
 * extension methods (ranges, indexes, labels, master and slave). It also covers function and
 * control id hashes, rack slot mapping, colour lookup and RGB565 conversion. The only shared
 * helper is RoundTrip, and the tests share no state.
 */
using System;
using System.IO;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The shared type vocabulary of 005/035: value messages on the wire, regularity rules, colours.
    /// </summary>
    public class NetworkTypesTests
    {
        /// <summary>
        /// Serialises a value and reads it back as the base ValueEventArgs, so getting a derived
        /// instance back shows that the concrete type travels on the wire.
        /// </summary>
        private static ValueEventArgs RoundTrip(ValueEventArgs value)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, value);
                // Serialize leaves the stream positioned at its end, so without this rewind
                // Deserialize would start reading past all the written bytes.
                stream.Position = 0;
                return Serializer.Deserialize<ValueEventArgs>(stream);
            }
        }

        [Fact]
        public void LedValueWithTextSurvivesProtobufRoundTripAsValueEventArgs()
        {
            // The message the plugin link builds from a plugin LED value (PluginLedValueEventArgs).
            var sent = new CustomStringLedValueEventArgs(LedStatus.Flash, "Byp", LedColourType.Orange, LedColourType.Pink);
            // Sets the flag so the round trip also shows that IsProgrammaticInput is carried, not
            // just the LED fields.
            sent.MarkAsProgrammaticInput();

            var received = RoundTrip(sent);

            // IsType demands the exact class and returns it typed, so a base-class instance coming
            // back would fail here.
            var led = Assert.IsType<CustomStringLedValueEventArgs>(received);
            Assert.Equal(LedStatus.Flash, led.LedStatus);
            Assert.Equal("Byp", led.DisplayString);
            Assert.Equal(LedColourType.Orange, led.MainColour);
            Assert.Equal(LedColourType.Pink, led.AltColour);
            Assert.True(led.IsProgrammaticInput);
            // For this message ToDisplayString gives the same custom text as DisplayString.
            Assert.Equal("Byp", led.ToDisplayString());
        }

        [Fact]
        public void EnumValueSurvivesProtobufRoundTripAsValueEventArgs()
        {
            var received = RoundTrip(new EnumValueEventArgs<SyncSource>(SyncSource.Madi));

            Assert.Equal(SyncSource.Madi, Assert.IsType<EnumValueEventArgs<SyncSource>>(received).EnumValue);
        }

        [Fact]
        public void CloneCopiesTheValueAndItsSequenceNumber()
        {
            // SequenceNo is set by initializer apart from the constructor arguments, so the test
            // can check that Clone copies it too.
            var original = new RegularValueEventArgs("Gain", 3, AssignerRegularity.PerAux, 2) { SequenceNo = 41 };

            var copy = (RegularValueEventArgs)original.Clone();

            Assert.NotSame(original, copy);
            // NotSame then Equal: the copy is a separate object that still compares equal by
            // value.
            Assert.Equal(original, copy);
            Assert.Equal(41, copy.SequenceNo);
        }

        [Fact]
        public void RegularityAnswersItsRulesForItsRegulars()
        {
            var regularity = AssignerRegularity.PerRack;

            // PerRack takes regulars 1 to 4, and ToIndex turns a regular into a zero-based index:
            // regular 1 gives 0 and regular 4 gives 3.
            Assert.Equal(1, regularity.Min());
            Assert.Equal(4, regularity.Max());
            Assert.Equal(4, regularity.NumRegulars());
            Assert.Equal(new[] { 1, 2, 3, 4 }, regularity.AllRegulars().ToArray());
            Assert.True(regularity.IsRegularValid(4));
            Assert.Equal(0, regularity.ToIndex(1));
            Assert.Equal(3, regularity.ToIndex(4));
            Assert.Equal("Rack", regularity.Label());
            // HashName is the enum number as two uppercase hex digits, a space, then the member
            // name; a member numbered 10 would read "0A PerRack".
            Assert.Equal(((int)regularity).ToString("X2") + " PerRack", regularity.HashName());
        }

        [Fact]
        public void SameNameRegularAndIndexInTwoRegularitiesAreTwoIds()
        {
            // The id hash reads only the first two characters of the regularity's hash name, and
            // most regularity names start "Pe": a DAW channel's RecReady against the centre
            // RecReady of port 5, and HuiFineMode's trigger on the UF1 and on the UF8 layer.
            Assert.NotEqual(new FunctionId("RecReady", AssignerRegularity.PerDawChan, 5).HashU64,
                new FunctionId("RecReady", AssignerRegularity.PerDawControlMidiPort, 5).HashU64);
            Assert.NotEqual(new ControlId("TriggerFineMode", AssignerRegularity.UfLayer, 1).HashU64,
                new ControlId("TriggerFineMode", AssignerRegularity.PerUf8Layer, 1).HashU64);
        }

        [Fact]
        public void RegularOutsideTheRangeIsRefused()
        {
            var regularity = AssignerRegularity.PerRack;

            // The range is inclusive at both ends, so 0 and 5 lie just outside 1 to 4;
            // IsRegularValid answers false, while ToIndex throws instead.
            Assert.False(regularity.IsRegularValid(0));
            Assert.False(regularity.IsRegularValid(5));
            Assert.Throws<ArgumentOutOfRangeException>(() => regularity.ToIndex(5));
        }

        [Fact]
        public void DspRegularityIsTheSlaveOfItsPathRegularityAndSharesItsRegulars()
        {
            Assert.True(AssignerRegularity.PerDspAux.IsSlaveRegularity());
            Assert.Equal(AssignerRegularity.PerAux, AssignerRegularity.PerDspAux.GetMasterRegularity());
            Assert.False(AssignerRegularity.PerAux.IsSlaveRegularity());
            // A regularity that is not a slave is its own master.
            Assert.Equal(AssignerRegularity.PerAux, AssignerRegularity.PerAux.GetMasterRegularity());
            Assert.Equal(AssignerRegularity.PerAux.AllRegulars(), AssignerRegularity.PerDspAux.AllRegulars());
        }

        [Fact]
        public void EveryRegularityExceptNotSetHasRegulars()
        {
            // One regularity is matched by its name text rather than an enum member, and it is
            // left out along with NotSet.
            var regularities = Enum.GetValues(typeof(AssignerRegularity)).Cast<AssignerRegularity>()
                .Where(regularity => regularity != AssignerRegularity.NotSet && regularity.ToString() != "PerLogitonixPlugin");

            // The regularity's name is the failure message, so a failing run shows which
            // regularity had no regulars.
            Assert.All(regularities, regularity => Assert.True(regularity.AnyValidRegulars(), regularity.ToString()));
            Assert.False(AssignerRegularity.NotSet.AnyValidRegulars());
        }

        [Fact]
        public void RackSlotsInterleaveOverTheRacks()
        {
            // GetRackSlot builds a slot from rack 2 and element 3, and GetRackAndRackElement must
            // give both numbers back unchanged.
            EffectsRackMap.GetRackAndRackElement(EffectsRackMap.GetRackSlot(2, 3), out int rack, out int element);

            Assert.Equal(2, rack);
            Assert.Equal(3, element);
            // The slot count is the slots of one rack times the PerRack maximum of 4.
            Assert.Equal(AssignerRegularity.PerRackSlot.Max(), EffectsRackMap.GetRackSlots(1).Count() * AssignerRegularity.PerRack.Max());
        }

        [Fact]
        public void RegularityNamesMarkTheDryVariantOfAChannelType()
        {
            Assert.Equal("Ch", AssignerRegularity.PerChan.PathNameLabel());
            // The dry variant is marked by a leading "*" in its path label and by "Dry " in its
            // full name.
            Assert.Equal("*Ch", AssignerRegularity.PerDryChan.PathNameLabel());
            Assert.Equal("Input Channel", AssignerRegularity.PerChan.FullDisplayName());
            Assert.Equal("Dry Input Channel", AssignerRegularity.PerDryChan.FullDisplayName());
        }

        [Fact]
        public void EachAutomixWidthHasItsOwnNameInAMenuUnderTheAutomixHeading()
        {
            Assert.Equal(new[] { "4-Wide", "8-Wide", "12-Wide" },
                new[] { EffectsRackType.AutoGain4, EffectsRackType.AutoGain8, EffectsRackType.AutoGain12 }.Select(t => t.MenuContextDisplayName()));
        }

        [Fact]
        public void SlaveRegularityShowsTheColourOfItsMaster()
        {
            // PerDspAux is a slave of PerAux, so it shows the aux colour; PerScreen has no colour
            // of its own and gives Off.
            Assert.Equal(ColourConstants.AuxColour, ColourConstants.GetRegularityColour(AssignerRegularity.PerDspAux));
            Assert.Equal(LedColourType.Off, ColourConstants.GetRegularityColour(AssignerRegularity.PerScreen));
        }

        [Fact]
        public void LedWithoutItsOwnColourShowsTheBaseColour()
        {
            var prepare = new PrepareEventArgs { BaseColour = LedColourType.PathLed };

            // The main colour from LedValueEventArgs.Create is replaced by the prepare's
            // BaseColour, while an explicit Red is kept.
            Assert.Equal(LedColourType.PathLed, LedColour.GetDisplayColour(LedValueEventArgs.Create(LedStatus.On).MainColour, prepare));
            Assert.Equal(LedColourType.Red, LedColour.GetDisplayColour(LedColourType.Red, prepare));
        }

        [Fact]
        public void PaletteColoursConvertToRgb565()
        {
            // RGB565 packs 5 red, 6 green and 5 blue bits from the top down: full red is 11111
            // followed by eleven zeros, which is 0xF800.
            Assert.Equal(0xF800, LedColourType.Red.ToRgb565());
            Assert.Equal(0xFFFF, LedColourType.White.ToRgb565());
            Assert.Equal(0x0000, LedColourType.Off.ToRgb565());
        }

        [Fact]
        public void DoRunsTheActionOnTheTypedValue()
        {
            ValueEventArgs args = new RealValueEventArgs(0.5);
            // Starting from NaN makes a skipped action fail the check; the LED cast gives null, so
            // its Do never runs and -1 is never written.
            double seen = double.NaN;

            (args as RealValueEventArgs)?.Do(real => seen = real.RealValue);
            (args as LedValueEventArgs)?.Do(led => seen = -1);

            Assert.Equal(0.5, seen);
        }

        [Fact]
        public void ASlimlineCrossfadeStartOfFortySecondsReadsAsFortyThousandMilliseconds()
        {
            // 40 seconds times 1000 gives 40000 milliseconds.
            Assert.Equal(40000, new SlimlineCrossfadeSettings { StartTimeSeconds = 40 }.StartTimeMilliseconds);
        }
    }
}
