/*
 * Defines the selection functions of a GroupBuilder subclass for the NucleusTile core.
 * BuildSelectionFunctions constructs radio-group selectors, enum-driven swappers and LED-driven
 * swappers; each one exchanges named function groups at named swap points and keeps no reference
 * to what it builds. Each selector or swapper is scoped by FunctionGroupSpecifiers built from
 * AssignerRegularity values, and the code loops per layer (Std), per port (LayerPage) or per valid
 * DAW-based layer option. Group names are built from string prefixes plus UfUtils layer or
 * layer-option suffixes, so any rename must keep those strings in step with the groups they name.
 * Per-port dictionaries of NetworkFunctionIds are held as fields, and a port-keyed lookup method
 * reads one of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using Enum = System.Enum;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Group arrangements for NucleusTile core
    /// </summary>
    public partial class  NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Takes no arguments and adds no setup of its own; only the implicit GroupBuilder base
        /// construction runs.
        /// </summary>
        public NucleusTileGroups()
        {
         
        }

        /// <summary>
        /// Static, so a single trace source named after the class is shared by every instance,
        /// filtering at Information level.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof (NucleusTileGroups), SourceLevels.Information);

        // Functions for port fader pin groups
        private static readonly Dictionary<int, FunctionGroup> s_portFaderFunctionGroups = new Dictionary<int, FunctionGroup>();

        // Functions for port MCU encoder pin groups
        private static readonly Dictionary<int, FunctionGroup> s_portMcuEncoderFunctionGroups = new Dictionary<int, FunctionGroup>();

        /// <summary>
        /// Per-instance maps from an int key to a NetworkFunctionId; unlike the two static maps,
        /// each builder holds its own copy of these four.
        /// </summary>
        private readonly Dictionary<int, NetworkFunctionId>
            m_layerOptionIsNoneFunctionIds = new Dictionary<int, NetworkFunctionId>();

        private readonly Dictionary<int, NetworkFunctionId> m_layerOptionIsCubaseMcuFunctionIds =
            new Dictionary<int, NetworkFunctionId>();

        private readonly Dictionary<int, NetworkFunctionId>
            m_huiSelectAssignModeIsPanFunctionIds = new Dictionary<int, NetworkFunctionId>();

        private readonly Dictionary<int, NetworkFunctionId>
            m_huiSelectAssignModeIsFlipFunctionIds = new Dictionary<int, NetworkFunctionId>();

        /// <summary>
        /// A one-element legend array held statically so the same instance can be reused wherever
        /// it is passed.
        /// </summary>
        private static readonly string[] s_vSelBlankLegends = { "V-SEL Blank" };


        /// <summary>
        /// Every selector or swapper below is created with new and then discarded, so any
        /// registration comes from its constructor alone. Moving or deleting a block changes which
        /// swappers exist and the order in which they are constructed.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            #region Global System Select Functions

            #region Layer Selects
            // One entry per Std layer. For layer 2 the loop adds "SelectLayer2" with legends "2"
            // and "LAYER 2" and the groups "LogitonixTile.Functions.Layer2" and
            // "NucleusTileHelpers.Layer2". Each entry names two groups, matching the two container
            // groups and two swap points passed to the constructor below.
            var layerSelectControlParameters = new List<RadioGroupSelectionFunctions.FunctionDetails>();

            foreach (var tileLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Std))
            {
                // The invariant culture keeps the number free of locale-specific formatting,
                // because the same text feeds both legends and group names.
                var bankNum = tileLayer.ToString(CultureInfo.InvariantCulture);
                layerSelectControlParameters.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                    "SelectLayer" + bankNum,
                    new[] { bankNum, "LAYER " + bankNum },
                    new[] { "LogitonixTile.Functions.Layer" + bankNum, "NucleusTileHelpers.Layer" + bankNum }));
            }

            // Fixed at Any/0/0 and lit yellow. The two "LayerSwap" swap points pair by position
            // with "LogitonixTile.Functions" and "NucleusTileHelpers", and the parents are the
            // PerNucleusXTile specifiers.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Any, 0, 0,
                new[] { "LogitonixTile.Functions", "NucleusTileHelpers" },
                new[] { "LayerSwap", "LayerSwap" },
                GetFunctionGroupSpecifiers(AssignerRegularity.PerNucleusXTile).ToArray(),
                layerSelectControlParameters.ToArray(),
                LedColourType.Yellow);

            // Functions to swap each layer's groups according to its layer option
            #region Layer Option Key Functions 
            foreach (var tileLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Std))
            {
                // Built fresh for each layer, so each layer's swapper gets its own option-to-group
                // table.
                var functionDetails =
                    new List<EnumDrivenGroupSwapper<LayerOption>.FunctionDetails>();
                // Adds one entry per valid DAW-based option, naming "LogitonixTile.Functions"
                // followed by the layer-and-option suffix from UfUtils.LayerLayerOptionString.
                foreach (var layerMode in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    functionDetails.Add(new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                        layerMode,
                        "LogitonixTile.Functions" + UfUtils.LayerLayerOptionString(tileLayer,layerMode)));
                }

                // The last entry has null in place of a LayerOption. It names the blank function
                // group together with a specifier derived from that group's id.
                functionDetails.Add(new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                    null,
                    newContainedGroupName: FunctionGroup.BlankFunctionGroupId.Name,
                    groupSpecifier: FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(FunctionGroup
                        .BlankFunctionGroupId)));

                // Keyed by a "LayerOptionSelection" id at the Std regularity for this layer. It
                // swaps at "LayerOptionSwap" inside "LogitonixTile.Functions.Layer"+n, which is
                // the same group name the layer-select entry above produces for that layer.
                new EnumDrivenGroupSwapper<LayerOption>(
                    new NetworkFunctionId("LayerOptionSelection", AssignerRegularity.Std, tileLayer),
                    ".TileGroupSwapperControl",
                    "LogitonixTile.Functions.Layer" + tileLayer.ToString(),
                    "LayerOptionSwap",
                    GetFunctionGroupSpecifiers(AssignerRegularity.PerNucleusXTile).ToArray(),
                    functionDetails.ToArray());
            }
            #endregion

            #endregion

            #region Vpot Soft Key Select Functions
            // Six entries in order: "SelectSoftKeyVPot" first, then "SelectSoftKeyBank1" through
            // "SelectSoftKeyBank5".
            var vpotSoftKeySelectControlParameters = new List<RadioGroupSelectionFunctions.FunctionDetails>();

            // The V-POT entry and each bank entry take their group names from
            // BuildGroupNamesForAllDawBasedLayerOptions, with a different prefix for each.
            vpotSoftKeySelectControlParameters.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                "SelectSoftKeyVPot",
                new[] { "V-POT" },
                BuildGroupNamesForAllDawBasedLayerOptions("TileSoftKeyFunctions.Vpot")));

            // The loop runs i = 1 to 5 inclusive. For i = 3 it adds "SelectSoftKeyBank3" with
            // legend "3" and groups built from "TileSoftKeyFunctions.Bank3".
            for (var i = 1; i <= 5; i++)
            {
                vpotSoftKeySelectControlParameters.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                    "SelectSoftKeyBank" + i,
                    new[] { i.ToString(CultureInfo.InvariantCulture) },
                    BuildGroupNamesForAllDawBasedLayerOptions("TileSoftKeyFunctions.Bank" + i)));
            }

            // The container names also come from BuildGroupNamesForAllDawBasedLayerOptions, and
            // all entries share the "SoftKeyPage" swap point under the LayerPage parents.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Any, 0, 0,
                BuildGroupNamesForAllDawBasedLayerOptions("TileVpotSoftKeyFunctions"),
                swapPoint: "SoftKeyPage",
                parentGroupSpecifiers: GetFunctionGroupSpecifiers(AssignerRegularity.LayerPage).ToArray(),
                functionDetails: vpotSoftKeySelectControlParameters.ToArray());

            #endregion

            #region Send/Plugin Mode Switch Functions
            // Send/Plugin/Channel Mode Switch Functions
            foreach (var tileLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Std))
            {
                // The inner loop covers only the virtual MIDI ports mapped to this layer, so each
                // port gets exactly one swapper whose layer-level ids use its own layer.
                foreach (var tilePortToTrack in LayerToVirtualMidiPortMapper
                             .GetVirtualMidiPortRangeForLayer(tileLayer))
                {
                    // Stays null. It fills the specifier slots of the LCD, encoder and softkey
                    // positions in the InactiveHuiPluginMode entry below.
                    FunctionGroupSpecifier flagNotAvailableFunctionGroupSpecifier = null;

                    // The blank group's regularity, regular and index are copied into a specifier.
                    // The inactive entry uses it so that both send positions point at the blank
                    // group.
                    var noneFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                    var noneFunctionGroupSpecifier = new FunctionGroupSpecifier(noneFunctionGroupId.Regularity,
                        noneFunctionGroupId.Regular, noneFunctionGroupId.Index);

                    // Four entries. HuiSendMode and HuiChannelMode are keyed at the Std level by
                    // layer, while the two plugin-mode entries are keyed at the LayerPage level by
                    // port.
                    var functionDetails =
                        new List<LedDrivenGroupSwapper.FunctionDetails>();
                    // Each entry lists five names in a fixed order: number switches, misc
                    // switches, LCD, encoder and softkeys. That order must match the five
                    // containers and five swap points given to the swapper at the end of this
                    // loop.
                    functionDetails.Add(
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new NetworkFunctionId("HuiSendMode", AssignerRegularity.Std, tileLayer), new[]
                            {
                                "HuiSendNumberFunctions.Send", // Send
                                "HuiSendMiscFunctions.Send", // Send
                                "HuiLcdFunctions.Send",
                                "HuiEncoderFunctions.SendMode", // Encoder
                                "HuiTileSoftKeyFunctions.Vpot.Send", // Softkeys
                            }
                        )
                    );

                    // Uses the Plugin variant in all five positions, including the ".Vpot.Plugin"
                    // softkey group.
                    functionDetails.Add(
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new NetworkFunctionId("ActiveHuiPluginMode", AssignerRegularity.LayerPage, tilePortToTrack),
                            new[]
                            {
                                "HuiSendNumberFunctions.Plugin", // Send
                                "HuiSendMiscFunctions.Plugin", // Send
                                "HuiLcdFunctions.Plugin",
                                "HuiEncoderFunctions.PluginMode", // Encoder
                                "HuiTileSoftKeyFunctions.Vpot.Plugin"
                            }
                        )
                    );

                    // Blanks only the two send positions and leaves the LCD, encoder and softkey
                    // positions on their Send-mode groups. The second array gives one specifier
                    // per position, in the same order.
                    functionDetails.Add(
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new NetworkFunctionId("InactiveHuiPluginMode", AssignerRegularity.LayerPage, tilePortToTrack),
                            new[]
                            {
                                noneFunctionGroupId.Name, // Send
                                noneFunctionGroupId.Name, // Send
                                "HuiLcdFunctions.Send",
                                "HuiEncoderFunctions.SendMode", // Encoder
                                "HuiTileSoftKeyFunctions.Vpot.Send" // Softkeys
                            }
                            ,
                            new[]
                            {
                                noneFunctionGroupSpecifier, // Send
                                noneFunctionGroupSpecifier, // Send
                                flagNotAvailableFunctionGroupSpecifier, // Lcd
                                flagNotAvailableFunctionGroupSpecifier, // Encoder
                                flagNotAvailableFunctionGroupSpecifier, // Softkeys
                            }
                        )
                    );

                    // Matches the Send entry position by position but uses Channel groups, with
                    // "Chan" and "ChanMode" naming the LCD and encoder.
                    functionDetails.Add(
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new NetworkFunctionId("HuiChannelMode", AssignerRegularity.Std, tileLayer), new[]
                            {
                                "HuiSendNumberFunctions.Channel", // Send
                                "HuiSendMiscFunctions.Channel", // Send
                                "HuiLcdFunctions.Chan",
                                "HuiEncoderFunctions.ChanMode", // Encoder
                                "HuiTileSoftKeyFunctions.Vpot.Channel"
                            }
                        )
                    );

                    // The swapper is named per port, so port 3 gives "HuiModeSwapperPort3". The
                    // first two containers share the same name and are told apart only by their
                    // "NumberSwitches" and "MiscSwitches" swap points. All five slots sit under
                    // the LayerPage specifier of this port.
                    new LedDrivenGroupSwapper("HuiModeSwapperPort" + tilePortToTrack,
                        new[]
                        {
                            "Send/PluginSwitchFunctions" + UfUtils.LayerOptionString(LayerOption.HUI),
                            "Send/PluginSwitchFunctions" + UfUtils.LayerOptionString(LayerOption.HUI),
                            "LcdFunctions" + UfUtils.LayerOptionString(LayerOption.HUI),
                            "EncoderFunctions" + UfUtils.LayerOptionString(LayerOption.HUI),
                            "TileSoftKeyFunctions" + ".Vpot" + UfUtils.LayerOptionString(LayerOption.HUI)
                        },
                        new[] { "NumberSwitches", "MiscSwitches", "SendPlugin", "SendPlugin", "SendPlugin" },
                        new[]
                        {
                            new FunctionGroupSpecifier(AssignerRegularity.LayerPage, tilePortToTrack)
                        },
                        functionDetails.ToArray());
                }
            }
            #endregion

            #region Plugin Mode Select NRT
            // Plugin Mode Select NRT - Functions to switch select keys between normal selection and plugin insert functions
            foreach (var tilePortToTrack in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerPage))
            {
                // The first entry has a null id and maps to "NormalSelectionFunctions". The second
                // maps the port's "HuiPluginControlEnabled" id to "PluginInsertFunctions".
                var functionDetails =
                    new List<LedDrivenGroupSwapper.FunctionDetails>()
                    {
                new LedDrivenGroupSwapper.FunctionDetails(null, "NormalSelectionFunctions", null),
                new LedDrivenGroupSwapper.FunctionDetails(
                    new NetworkFunctionId("HuiPluginControlEnabled", AssignerRegularity.LayerPage,
                        tilePortToTrack), "PluginInsertFunctions")
                    };

                // Every port uses the same swapper name, "PluginSelFunctions". The ports differ
                // only in the LayerPage parent specifier and in the id inside the second entry.
                new LedDrivenGroupSwapper("PluginSelFunctions",
                    "Hui.PluginModeFunctions",
                    "SelKeyFunctions",
                    new[]
                    {
                new FunctionGroupSpecifier(AssignerRegularity.LayerPage, tilePortToTrack)
                    },
                    functionDetails.ToArray());
            }
            #endregion

            #region Mcu Mode Select Functions


            // Mcu Mode Select NRT - Functions to switch MCU encoder behaviour between normal and IO assign mode
            foreach (var tilePortToTrack in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerPage))
            {
                // The null-id entry maps to "McuEncoderFunctions.SubGroup". The port's "AssignIO"
                // id maps to "AbletonIoModeEncoderFunctions.SubGroup".
                var functionDetails =
                    new List<LedDrivenGroupSwapper.FunctionDetails>
                    {
                new LedDrivenGroupSwapper.FunctionDetails(null, "McuEncoderFunctions.SubGroup"),
                    new LedDrivenGroupSwapper.FunctionDetails(
                        new NetworkFunctionId("AssignIO", AssignerRegularity.LayerPage, tilePortToTrack),
                        "AbletonIoModeEncoderFunctions.SubGroup")
                    };

                // Swaps at "AbletonLiveVPotMode" inside the MCU-suffixed "EncoderFunctions" group,
                // under this port's LayerPage specifier.
                new LedDrivenGroupSwapper("AbletonLive.Mcu",
                    "EncoderFunctions" + UfUtils.LayerOptionString(LayerOption.MCU),
                    "AbletonLiveVPotMode",
                    new[]
                    {
                new FunctionGroupSpecifier(AssignerRegularity.LayerPage, tilePortToTrack)
                    },
                    functionDetails.ToArray());
            }

            #endregion

            #region Cursor/Fader Navigation Mode Select Functions
            // Navigation Fader (Non-RT) Functions
            #region 1st Click
            // First click, toggle between cursor modes
            var cursorModeRadioDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>
            {
                new RadioGroupSelectionFunctions.FunctionDetails("NucleusCursorNormalMode", new[] { "Nml", "Cursor Mode Normal" },
                    BuildGroupNamesForAllDawBasedLayerOptions("NavCursorFunctions.Normal")),
                new RadioGroupSelectionFunctions.FunctionDetails("NucleusCursorTransportMode", new[] { "Trn", "Cursor Mode Transport" },
                    BuildGroupNamesForAllDawBasedLayerOptions("NavCursorFunctions.Transport"))
            };
            // The same two cursor-mode entries are shared by every port, because ToArray gives
            // each constructor its own array of the same detail objects.
            foreach (var tilePortToTrack in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerPage))
            {
                // One "NavCursor" swap point is made per valid DAW-based option by projecting
                // AllValidDawBasedLayerOptions. The container names come from
                // BuildGroupNamesForAllDawBasedLayerOptions("NavigationFunctions").
                new RadioGroupSelectionFunctions(
                    AssignerRegularity.LayerPage, tilePortToTrack, 0,
                    BuildGroupNamesForAllDawBasedLayerOptions("NavigationFunctions"),
                    LayerOptionEx.AllValidDawBasedLayerOptions.Select(_ => "NavCursor").ToArray()
                    , new[]
                    {
                        new FunctionGroupSpecifier(AssignerRegularity.LayerPage, tilePortToTrack),
                    },
                    cursorModeRadioDetails.ToArray());
            }
            #endregion

            #region 2nd Click
            // Second click selects the HUI cursor arrow mode (HUI or PRIRORA) for each layer's ports

            var priroraModeFunctionGroupSpecifier =
                new FunctionGroupSpecifier(AssignerRegularity.Any, 0, 0);

            // Reassigning the variable does not change the cursor-mode selectors already built,
            // since each of them was passed its own array from ToArray.
            cursorModeRadioDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>
            {
                new RadioGroupSelectionFunctions.FunctionDetails("HuiNavHuiMode",
                    new[] { "HUI", "HUI MODE" },
                    "NavCursorArrowFunctions.Normal" + UfUtils.LayerOptionString(LayerOption.HUI) + ".HuiMode"),
                new RadioGroupSelectionFunctions.FunctionDetails("HuiNavPriroraMode", new[] { "PRIRORA", "PRIRORA MODE" },
                    "NavCursorArrowFunctions.Normal" + UfUtils.LayerOptionString(LayerOption.HUI) +
                    ".PriroraMode", priroraModeFunctionGroupSpecifier)
            };

            foreach (var tileLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Std))
            {
                // Gives this layer's ports. The parents built from them mean one HUI arrow-mode
                // selector covers every port of the layer, lit red.
                var tilePorts = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(tileLayer);
                // Its single container is the HUI-suffixed "NavCursorFunctions.Normal" group, and
                // it swaps at "NavCursorArrow" between the ".HuiMode" and ".PriroraMode" groups.
                new RadioGroupSelectionFunctions(
                    AssignerRegularity.Std, tileLayer, 0,
                    "NavCursorFunctions.Normal" + UfUtils.LayerOptionString(LayerOption.HUI), 
                    swapPoint: "NavCursorArrow",
                    parentGroupSpecifiers: GetFunctionGroupSpecifiers(AssignerRegularity.LayerPage, tilePorts, 0).ToArray(),
                    functionDetails: cursorModeRadioDetails.ToArray(),
                    baseColour: LedColourType.Red);
            }


            // Encoder mode Navigation Function Set
            foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
            {
                // CHAN and NAV use option-suffixed groups. FOCUS uses
                // "NavEncoderFunctions.MouseScroll" with a Global 0/0 specifier for every option.
                var encoderModeRadioDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>
                {
                    new RadioGroupSelectionFunctions.FunctionDetails("ChanEncoderMode" + UfUtils.LayerOptionString(layerOption),
                        new[] { "CHAN" },
                        "NavEncoderFunctions.Chan" + UfUtils.LayerOptionString(layerOption)),
                    new RadioGroupSelectionFunctions.FunctionDetails("NavEncoderMode" + UfUtils.LayerOptionString(layerOption),
                        new[] { "NAV" },
                        "NavEncoderFunctions.Nav" + UfUtils.LayerOptionString(layerOption)),
                    new RadioGroupSelectionFunctions.FunctionDetails("FocusEncoderMode" + UfUtils.LayerOptionString(layerOption),
                        new[] { "FOCUS" },
                        "NavEncoderFunctions.MouseScroll",
                        new FunctionGroupSpecifier(AssignerRegularity.Global, 0, 0))
                };

                // Only HUI-based options get a fourth NUDGE entry, so those selectors cycle
                // through four modes and the others through three.
                if (LayerOptionEx.IsHuiBased(layerOption))
                {
                    encoderModeRadioDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                        "NudgeEncoderMode" + UfUtils.LayerOptionString(layerOption),
                        new[] { "NUDGE" },
                        "NavEncoderFunctions.Nudge" + UfUtils.LayerOptionString(layerOption)));
                }

                // The option's detail list is built once and reused for every LayerPage port. Each
                // port gets a red "NavEncoder" selector inside the option-suffixed
                // "NavigationFunctions" group.
                foreach (var tilePortToTrack in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerPage))
                {
                    new RadioGroupSelectionFunctions(
                        AssignerRegularity.LayerPage, tilePortToTrack, 0,
                        "NavigationFunctions" + UfUtils.LayerOptionString(layerOption),
                        swapPoint: "NavEncoder",
                        parentGroupSpecifiers: new[]
                        {
                            new FunctionGroupSpecifier(AssignerRegularity.LayerPage, tilePortToTrack)
                        },
                        functionDetails: encoderModeRadioDetails.ToArray(),
                        baseColour: LedColourType.Red);
                }
            }
            #endregion
            #endregion

            #region Hui Encoder Blanking Functions
            // Blank the HUI encoder functions of a layer's ports while its layer selection mode is auto-latched
            foreach (var tileLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Std))
            {
                // The null-id entry keeps "HuiEncoderFunctions.Strips.SendMode". The layer's
                // "LayerSelectionModeIsAutoLatched" id swaps in "EncoderFunctions.Strips.Blank"
                // with an Any/0/0 specifier.
                var functionDetails = new List<LedDrivenGroupSwapper.FunctionDetails>
                {
                new LedDrivenGroupSwapper.FunctionDetails(null, "HuiEncoderFunctions.Strips.SendMode"),
                    new LedDrivenGroupSwapper.FunctionDetails(
                        new NetworkFunctionId("LayerSelectionModeIsAutoLatched",
                            AssignerRegularity.Std, tileLayer), "EncoderFunctions.Strips.Blank",
                        new FunctionGroupSpecifier(AssignerRegularity.Any, 0, 0))
                    };

                // Builds LayerPage specifiers from this layer's virtual MIDI port range, so the
                // blanker spans all of the layer's ports.
                var encoderSpecifiers = GetFunctionGroupSpecifiers(AssignerRegularity.LayerPage,
                    LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(tileLayer), 0);
                
                // Swaps at the "Blankable" point inside "HuiEncoderFunctions.SendMode". Each layer
                // reuses the swapper name "HuiEncoderBlanker" but has its own parents and id.
                new LedDrivenGroupSwapper("HuiEncoderBlanker",
                    "HuiEncoderFunctions.SendMode",
                    "Blankable",
                    encoderSpecifiers.ToArray(),
                    functionDetails.ToArray());
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Reads the NetworkFunctionId stored for curPort directly with the Dictionary indexer. The
        /// port's entry must already be in m_huiSelectAssignModeIsFlipFunctionIds, otherwise the
        /// lookup throws KeyNotFoundException instead of returning null.
        /// </summary>
        private NetworkFunctionId GetHuiSelectAssignModeIsFlipFunctionId(int curPort)
        {
            return m_huiSelectAssignModeIsFlipFunctionIds[curPort];
        }
    }
}
