/*
 * Pins down how the network enums behave when one value carries several names. Every other name
 * must reach the same switch cases, hashes, labels, descriptions and parsed values as the name
 * written first, numbered names must keep their numbers, and names that other code handles as
 * separate cases must stay separate values. Several tests find each value's written name by
 * ordering an enum's fields by metadata token, which follows declaration order, and keeping the
 * first field of each value. The last test reads the enum sources from disk and checks that no two
 * members with numbers of their own share a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayNames;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The names the later parts use for 005's enums: other names of written members must be the
    /// same value, new members keep the numbers their callers give them, and the rules over the
    /// values (regular counts, names, descriptions) stay those of the written members.
    /// </summary>
    public class NetworkTypesVocabularyTests
    {
        /// <summary>
        /// Maps a value to a word through a switch written with one name per case; case labels
        /// compare values, so any other name of PerDawChan or PerConsole lands in that same case.
        /// </summary>
        private static string Describe(AssignerRegularity regularity)
        {
            switch (regularity)
            {
                case AssignerRegularity.PerDawChan: return "DAW channel";
                case AssignerRegularity.PerConsole: return "console";
                default: return "other";
            }
        }

        [Fact]
        public void OtherNameOfARegularityIsHandledWhereTheWrittenNameIs()
        {
            // Each of these names reaches a case only if its value equals the value of the name
            // written in that case.
            Assert.Equal("DAW channel", Describe(AssignerRegularity.RegPerDawChan));
            Assert.Equal("DAW channel", Describe(AssignerRegularity.DawChannelRegular));
            Assert.Equal("console", Describe(AssignerRegularity.T_005_GlobalRegular));
            // Ids built with PerConsole and with Global must hash alike, so code that writes
            // either name reaches one function id.
            Assert.Equal(new FunctionId("Play", AssignerRegularity.PerConsole, 0, 0).HashU64,
                new FunctionId("Play", AssignerRegularity.Global, 0, 0).HashU64);
        }

        [Fact]
        public void WrittenRegularitiesKeepTheirNamesInHashesAndLabels()
        {
            // Ordering by metadata token puts the fields in declaration order, so grouping by
            // value and taking each group's first field gives the name written first for every
            // value and skips its later names.
            var firstNames = typeof(AssignerRegularity).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(field => field.MetadataToken)
                .GroupBy(field => (AssignerRegularity)field.GetValue(null))
                .Select(group => group.First());

            // HashName must be the value as at least two uppercase hex digits, a space and the
            // written name; a value of 5 written first as Foo would give "05 Foo".
            Assert.All(firstNames, field => Assert.Equal(((int)field.GetValue(null)).ToString("X2") + " " + field.Name,
                ((AssignerRegularity)field.GetValue(null)).HashName()));
            // The id hash reads two characters: each value needs its own pair.
            Assert.Equal(firstNames.Count(), firstNames.Select(field => ((AssignerRegularity)field.GetValue(null)).HashName().Substring(0, 2)).Distinct().Count());
            // These labels are checked through names that may be second names; the expected text
            // is the label of the value, whatever name is written here.
            Assert.Equal("Console", AssignerRegularity.Global.Label());
            Assert.Equal("DawChan", AssignerRegularity.DawChannel.Label());
        }

        [Fact]
        public void NumberedCallerNamesKeepTheirNumbers()
        {
            // Names that spell a number must have that number: the x-prefixed names read as hex,
            // so x0000006B is 107, while Regular110 and Regular113 read as decimal.
            Assert.Equal(0x55, (int)AssignerRegularity.x00000055);
            Assert.Equal(0x67, (int)AssignerRegularity.x00000067);
            Assert.Equal(0x6B, (int)AssignerRegularity.x0000006B);
            Assert.Equal(0x6C, (int)AssignerRegularity.x0000006C);
            Assert.Equal(110, (int)AssignerRegularity.Regular110);
            Assert.Equal(113, (int)AssignerRegularity.Regular113);
            // Each pair must be one value, so either name reaches the same regularity.
            Assert.Equal(AssignerRegularity.PerNucleusXTile, AssignerRegularity.Regular85);
            Assert.Equal(AssignerRegularity.PerUf1Tile, AssignerRegularity.T_103_TileRegular);
        }

        [Fact]
        public void ConsoleWideFunctionsUseRegularZero()
        {
            // A console-wide regularity has exactly one regular, 0, and it is valid; NeverAssigned
            // is the empty case, with no valid regular at all.
            Assert.True(AssignerRegularity.PerConsole.IsRegularValid(0));
            Assert.Equal(new[] { 0 }, AssignerRegularity.Global.AllRegulars().ToArray());
            Assert.True(AssignerRegularity.PerConsole.AnyValidRegulars());
            Assert.False(AssignerRegularity.NeverAssigned.AnyValidRegulars());
        }

        [Fact]
        public void DawRegularitiesAreSizedByThePortsEachDawUses()
        {
            // LayerToVirtualMidiPortMapper: 4 ports to a DAW, 8 channels to a port, layer n is DAW n.
            int numPorts = AssignerRegularity.PerDawControlMidiPort.NumRegulars();
            int numDaws = AssignerRegularity.PluginMixers.NumRegulars();

            Assert.Equal(12, numPorts);
            Assert.Equal(4, numPorts / numDaws);
            Assert.Equal(numPorts * Sizes.NumDawChannelsPerMidiPort, AssignerRegularity.RegPerDawChan.NumRegulars());
            Assert.Equal(numDaws, AssignerRegularity.RegLayerMaster.NumRegulars());
            Assert.Equal(numDaws, AssignerRegularity.RegLayer.NumRegulars());
            // The per-strip count must be the tile count times the strips on each tile.
            Assert.Equal(Sizes.NumStripsPerNucleusXTile * AssignerRegularity.RegNucleusXSourceTile.NumRegulars(),
                AssignerRegularity.RegPerNucleusStrip.NumRegulars());
        }

        [Fact]
        public void WrittenDisplayKindsKeepTheirNumbersAndNewKindsFollowThem()
        {
            // The same written-name selection as above, now over the display kinds.
            var firstNames = typeof(DisplayAs).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(field => field.MetadataToken)
                .GroupBy(field => (DisplayAs)field.GetValue(null))
                .Select(group => group.First());

            // A written name starts with "DisplayAs" exactly when its value is at most that of
            // DisplayAsSelectableStringList, 149. A first name without the prefix at 120 fails,
            // and so does a prefixed one at 150.
            Assert.All(firstNames, field => Assert.Equal(field.Name.StartsWith("DisplayAs", StringComparison.Ordinal),
                (byte)(DisplayAs)field.GetValue(null) <= (byte)DisplayAs.DisplayAsSelectableStringList));
            Assert.Equal(149, (int)DisplayAs.DisplayAsSelectableStringList);
        }

        [Fact]
        public void PanOfTheWrittenKindGetsItsLettersWhateverNameMadeIt()
        {
            // ValueLabel gives the side letter of a pan position: -1 on a left-right pan is "L",
            // +1 is "R", and +1 on a bottom-top pan is "T". A gain has no side letter and gives
            // null.
            Assert.Equal("L", DisplayAs.DisplayAsPanLeftRight.ValueLabel(-1));
            Assert.Equal("R", DisplayAs.TwoChannelPan.ValueLabel(1));
            Assert.Equal("T", DisplayAs.DisplayAsPanBottomTop.ValueLabel(1));
            Assert.Null(DisplayAs.DisplayAsGain.ValueLabel(0));
        }

        [Fact]
        public void AStringListGivenOnlyAWidthLimitShowsTheLongestEntryThatFits()
        {
            // With only a width limit of 5, "Ch" (2 characters), "Chan" (4) and "Channel" (7) are
            // weighed, and "Chan" is the longest entry that fits.
            var names = new StringListValueEventArgs(new List<string> { "Ch", "Chan", "Channel" });
            var prepare = new PrepareEventArgs { OutputValid = OutputValidity.Valid };

            Assert.Equal("Chan", new ValueDisplayStringGenerator(null).FullDisplayString(names, prepare, 5));
        }

        [Fact]
        public void GainWithoutANullValueIsNullAtZeroDb()
        {
            // Over a -100 to 10 range with no null value given, 0.01 sits close enough to 0 dB to
            // count as the null point, while -3 does not.
            var prepare = new RealPrepareEventArgs { DisplayAs = DisplayAs.Location, ScaledMin = -100, ScaledMax = 10 };

            Assert.True(DisplayNullValue.RealValueIsAtNullPoint(prepare, new RealValueEventArgs(0.01)));
            Assert.False(DisplayNullValue.RealValueIsAtNullPoint(prepare, new RealValueEventArgs(-3)));
        }

        [Fact]
        public void RegularityDisplayNamesFindTheRegularityOnceWhateverItsNames()
        {
            // Parsing a display name must find the one regularity it names even when that value
            // has other names. FullDisplayName of Huge shows the value in hex with the name
            // written first, not Huge.
            Assert.Equal(AssignerRegularity.PerDawChan, "DAW Channel".GetRegularity());
            Assert.Equal(AssignerRegularity.PerConsole, "Console".GetRegularity());
            Assert.Equal("6C PerUf8Layer", AssignerRegularity.Huge.FullDisplayName());
        }

        [Fact]
        public void LayerOptionKeepsItsLabelWhateverNameMadeIt()
        {
            // These are three names of one option, and each must give the single description of
            // its value.
            Assert.All(new[] { LayerOption.CubaseMcu, LayerOption.CubaseNuendo, LayerOption.MCU_Cubase },
                option => Assert.Equal("Cubase", option.ToDescription()));
            Assert.Equal("Pro Tools", LayerOption.Hui.ToDescription());
            Assert.Equal("REAPER", LayerOption.ReaperMcu.ToDescription());
        }

        [Fact]
        public void UnitlessFunctionsShowTheirValueUnconverted()
        {
            // NoUnits passes the value through unchanged, while Time in Seconds turns 1500 into
            // 1.5, so Time values come in as milliseconds; the comparison is to six decimal
            // places.
            Assert.True(DisplayAs.DisplayAsGain.GetDisplayValue(-3.5, DisplayUnits.NoUnits, out double shown));
            Assert.Equal(-3.5, shown);
            Assert.True(DisplayAs.Time.GetDisplayValue(1500, DisplayUnits.Seconds, out double seconds));
            Assert.Equal(1.5, seconds, 6);
        }

        [Fact]
        public void AWholeNumberTooLongForAnIntIsClampedToTheTravelEnd()
        {
            // Eleven nines exceed int.MaxValue (2147483647). The parse reports failure, yet still
            // hands back an int value clamped to the travel end, 10, rather than wrapping or
            // throwing.
            var prepare = new IntPrepareEventArgs { TravelMin = -10, TravelMax = 10 };

            Assert.False(ValueDisplayStringParser.ParseString("99999999999", prepare, out var value));
            Assert.Equal(10, Assert.IsType<IntValueEventArgs>(value).IntValue);
        }

        [Fact]
        public void NamesThatCallersHandleAsSeparateCasesStaySeparateValues()
        {
            // Each pair is two case labels of one switch in a later part (025, 035); equal values would
            // not compile there.
            Assert.NotEqual(SwitchEventType.Off, SwitchEventType.SwitchOff);
            Assert.NotEqual(SwitchEventType.Pressed, SwitchEventType.HardnessPressed);
            Assert.NotEqual(DisplayAs.CenterPan, DisplayAs.LeftRightPan);
            Assert.NotEqual(DisplayAs.Azimuth, DisplayAs.Elevation);
            Assert.NotEqual(AssignerRegularity.LayerBTestPage, AssignerRegularity.LayerFSends);
            // Unlike the pairs above, these two names must stay one value.
            Assert.Equal(SwitchEventType.Press, SwitchEventType.Activated);

            // 025 InvertSwitch turns On into Off and back but forwards a latching switch's Down and
            // Up as they are, and LatchToMomentarySwitch follows an Up with an Off.
            Assert.Equal(SwitchEventType.Press, SwitchEventType.Down);
            Assert.NotEqual(SwitchEventType.Off, SwitchEventType.Up);
        }

        [Fact]
        public void FunctionIdsOfThisProgramInternAtOneLocationWhateverItsName()
        {
            // An id written with Boolean and LocalServer, and one written with PerConsole and no
            // location, must intern to one instance, so those names resolve to the same id. The
            // location reads back as Here.
            var local = new NetworkFunctionId("TileScreenSaverEnabled", AssignerRegularity.Boolean, 0, 0, AssignerFunctionLocation.LocalServer);
            var here = new NetworkFunctionId("TileScreenSaverEnabled", AssignerRegularity.PerConsole, 0, 0);

            Assert.Same(local.Intern(), here.Intern());
            Assert.Equal(AssignerFunctionLocation.Here, local.Location);
        }

        [Fact]
        public void ReaperIsAnMcuDawWithItsOwnLayerOption()
        {
            // The DAW type must report the MCU protocol and map to a layer option of its own,
            // while the last check maps another DAW type to an option it shares.
            Assert.True(DawType.Reaper.IsMcuProtocolBased());
            Assert.Equal(LayerOption.ReaperMcu, DawTypeEx.GetLayerOptionFromDawType(DawType.Reaper));
            Assert.Equal("LUNA", DawType.BridgeLuna.ToDescription());
            Assert.Equal(LayerOption.CubaseMcu, DawTypeEx.GetLayerOptionFromDawType(DawType.Nuendo));
        }

        [Fact]
        public void SwitchEventsOfEitherVocabularySurviveTheWire()
        {
            // Takes one value from each naming of the switch events. Each is written as the base
            // ValueEventArgs, so the serializer has to record and restore the concrete
            // SwitchValueEventArgs type as well as the value.
            foreach (var sent in new[] { SwitchEventType.Activated, SwitchEventType.LongPress, SwitchEventType.SwitchOff })
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    ProtoBuf.Serializer.Serialize<ValueEventArgs>(stream, new SwitchValueEventArgs(sent, 3));
                    // Rewinds the stream, or the read would start at the end of what was just
                    // written.
                    stream.Position = 0;
                    var received = Assert.IsType<SwitchValueEventArgs>(ProtoBuf.Serializer.Deserialize<ValueEventArgs>(stream));

                    Assert.Equal(sent, received.SwitchValue);
                }
            }
        }

        [Fact]
        public void EveryValueKeepsTheDescriptionOfItsWrittenNameWhateverNameToStringGives()
        {
            // Takes every enum under the NetworkTypes namespaces of the assembly that declares
            // AssignerRegularity.
            var enums = typeof(AssignerRegularity).Assembly.GetTypes()
                .Where(type => type.IsEnum && type.Namespace != null && type.Namespace.StartsWith("PRIRORA.NetworkTypes", StringComparison.Ordinal));

            foreach (var enumType in enums)
            {
                // Keeps written names only, by the metadata-token ordering used above.
                var firstFields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .OrderBy(field => field.MetadataToken)
                    .GroupBy(field => field.GetValue(null))
                    .Select(group => group.First());

                foreach (var field in firstFields)
                {
                    // Enum.ToString may return any of a value's names, so ToDescription has to
                    // land on the description of the written name; fields without a Description
                    // attribute are skipped.
                    var written = field.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();
                    if (written != null)
                    {
                        Assert.Equal(written.Description, ((Enum)field.GetValue(null)).ToDescription());
                    }
                }
            }
        }

        [Fact]
        public void SampleRateNamesAreReadBothWaysDespiteTheOtherNamesOfARate()
        {
            // The display name reached through SR_48000 must match the description of Rate48000
            // and must parse back to that value, so both names give one rate in both directions.
            string shown = SampleRate.SR_48000.ToDisplayName();

            Assert.Equal(SampleRate.Rate48000.ToDescription(), shown);
            Assert.Equal(SampleRate.Rate48000, shown.ToSampleRate());
        }

        [Fact]
        public void AnUnrestrictedChoiceOffersEachValueOnce()
        {
            // With no restriction, every value is offered. A second name must not add a second
            // entry for its value, and there must be one name per entry.
            var choice = new EnumPrepareEventArgs<LayerOption>();

            Assert.Equal(choice.ValidEnumEntries.Distinct().Count(), choice.ValidEnumEntries.Length);
            Assert.Equal(choice.ValidEnumEntries.Length, choice.ValidEnumEntryNames.Length);
        }

        /// <summary>
        /// Parts add names to these enums side by side, and C# quietly makes a member that takes a
        /// number already in use a second name of that value (an explicit number, or an implicit
        /// one after a line like Name = Other). So every member not declared as another name
        /// (Name = OtherName) must have a number of its own. LedColourType's values index the tile
        /// colour tables, so its names past the palette are declared as names of palette values.
        /// </summary>
        [Fact]
        public void EveryMemberNotDeclaredAsAnotherNameHasANumberOfItsOwn()
        {
            // Walks up from the test's output directory to the folder that holds
            // ControlRoomCore.csproj. Trimming the trailing separator lets GetDirectoryName step
            // to the parent; at the file-system root it returns null, which fails the test instead
            // of looping forever.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "ControlRoomCore.csproj")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                Assert.NotNull(root);
            }

            // Looks up the compiled enums by simple name; a lookup is used because one name can
            // belong to enums in several namespaces.
            var enumTypes = typeof(AssignerRegularity).Assembly.GetTypes().Where(type => type.IsEnum).ToLookup(type => type.Name);
            // Collects every .cs file under the src folders of the two source trees named here.
            var sources = new[] { "005_PRIRORANetworkTypes", "035_PRIRORADisplayUtils" }
                .SelectMany(part => Directory.GetFiles(Path.Combine(root, part, "src"), "*.cs", SearchOption.AllDirectories));
            var clashes = new System.Collections.Generic.List<string>();
            int checkedEnums = 0;

            foreach (string file in sources)
            {
                // Blanks block comments, line comments and quoted strings first, so a brace, comma
                // or equals sign inside them cannot end or split an enum body. Singleline lets a
                // block comment span lines.
                string code = Regex.Replace(File.ReadAllText(file), @"/\*.*?\*/|//[^\n]*|""(?:\\.|[^""\\])*""", "", RegexOptions.Singleline);
                // Matches an enum header with an optional underlying type, then the body up to the
                // first closing brace.
                foreach (Match declaration in Regex.Matches(code, @"\benum\s+(\w+)\s*(?::\s*\w+)?\s*\{([^}]*)\}"))
                {
                    // Drops attributes such as Description; their string arguments are already
                    // blank, so each attribute ends at its first closing bracket.
                    string body = Regex.Replace(declaration.Groups[2].Value, @"\[[^\]]*\]", "");
                    // Splits the members on commas and keeps those with a number of their own. "A
                    // = 3" keeps A and "C" with an implicit number keeps C, while "B = A" is
                    // another name and is dropped; "D = A | C" is not a lone name, so D is kept.
                    string[] ownNumbers = body.Split(',')
                        .Select(member => member.Trim())
                        .Where(member => member.Length > 0 && !Regex.IsMatch(member, @"^\w+\s*=\s*[A-Za-z_]\w*$"))
                        .Select(member => member.Split('=')[0].Trim())
                        .ToArray();
                    // Picks the compiled enum of that name that has every kept member; a
                    // declaration with no such match is skipped.
                    Type enumType = enumTypes[declaration.Groups[1].Value]
                        .FirstOrDefault(type => ownNumbers.All(name => type.GetField(name) != null));
                    if (enumType == null)
                    {
                        continue;
                    }

                    ++checkedEnums;
                    // Groups the kept names by value as a long, so enums of any underlying type
                    // compare alike. For example, "Red, Green = 5, Blue = 5" in an enum Colour
                    // would add "Colour: Green, Blue = 5".
                    foreach (var shared in ownNumbers.GroupBy(name => Convert.ToInt64(enumType.GetField(name).GetValue(null))).Where(group => group.Count() > 1))
                    {
                        clashes.Add(enumType.Name + ": " + string.Join(", ", shared) + " = " + shared.Key);
                    }
                }
            }

            // Guards the scan itself: if the path or the patterns stopped matching, zero enums
            // would give zero clashes and the test would pass.
            Assert.True(checkedEnums > 250, checkedEnums + " enums checked");
            Assert.Empty(clashes);
            // Every LedColourType value must lie from None up to NumDefined, so names past the
            // palette bring in no new values.
            Assert.All(Enum.GetValues<LedColourType>(), colour => Assert.InRange(colour, LedColourType.None, LedColourType.NumDefined));
        }
    }
}
