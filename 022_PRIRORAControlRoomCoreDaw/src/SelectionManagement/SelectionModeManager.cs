/*
 * Tracks, for one layer, the current layer option, selection mode and HUI sub-mode reported by
 * five event controls, and drives three group swappers and the mode switch colours from them. A
 * layer option change recomputes which selection modes are allowed and passes them, along with
 * Normal, to the LayerSelectionMode enum function, and updates the switch colours. A selection
 * mode change hands the stored option and mode to all three swappers, which perform the swaps, so
 * the swappers learn of a new option only with a selection mode event. A HUI sub-mode change
 * replaces the strip-switch swapper's Hui map and recomputes the allowed modes. Swap maps for the
 * valid DAW-based options are loaded in the constructor before the controls are subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    public class SelectionModeManager
    {
        /// <summary>
        /// Set by whichever of the three HUI controls last reported its LED On; selects the
        /// strip-switch map used for LayerOption.Hui.
        /// </summary>
        public enum HuiMode
        {
            SendsPan,
            ChannelView,
            Plugin
        }

        /// <summary>
        /// Layer-wide enum function whose allowed entries are narrowed to the keys of the
        /// strip-switch map in force.
        /// </summary>
        private readonly SelectionModeEnumAssignerFunction m_selectionModeFunction;

        private readonly SelectionModeGroupSwapper m_stripSwitchesGroupSwapper;
        private readonly SelectionModeGroupSwapper m_automationModeSyncGroupSwapper;
        private readonly SelectionModeGroupSwapper m_automationStateButtonsGroupSwapper;

        /// <summary>
        /// Returned for options that are not DAW-based; all seven modes are allowed and each leads
        /// to the same group.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_blankStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal,   "BlankStripSwitchFunctions"},
                {SelectionMode.Record,   "BlankStripSwitchFunctions"},
                {SelectionMode.Auto,     "BlankStripSwitchFunctions"},
                {SelectionMode.Clear,    "BlankStripSwitchFunctions"},
                {SelectionMode.All,      "BlankStripSwitchFunctions"},
                {SelectionMode.Zero,     "BlankStripSwitchFunctions"},
                {SelectionMode.AllZero,  "BlankStripSwitchFunctions"}
            };

        /// <summary>
        /// Used for Hui in SendsPan; AllZero maps to the RecAuto group.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_huiStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal, "Hui.NormalModeFunctions"},
                {SelectionMode.Record, "Hui.RecModeFunctions"},
                {SelectionMode.Auto, "Hui.AutoModeFunctions"},
                {SelectionMode.Clear, "Hui.ClearModeFunctions"},
                {SelectionMode.All, "Hui.AllModeFunctions"},
                {SelectionMode.Zero, "Hui.ZeroModeFunctions"},
                {SelectionMode.AllZero, "Hui.RecAutoModeFunctions"}
            };

        /// <summary>
        /// Only Normal is a key, so in Plugin sub-mode Normal is the only allowed mode and any
        /// other mode makes the swapper return null.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_huiPluginModeStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal, "Hui.PluginModeFunctions"},
            };

        /// <summary>
        /// Same shape as the plugin map: Normal is the only allowed mode in ChannelView sub-mode.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_huiChannelModeStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal, "Hui.ChannelModeFunctions"},
            };

        /// <summary>
        /// Mapped only for LayerOption.ProtoolsMcu in the table below; it has no Auto or AllZero
        /// entry.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_logicMcuStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal, "Mcu.NormalModeFunctions"},
                {SelectionMode.Record, "Mcu.RecModeFunctions"},
                {SelectionMode.Clear,  "Mcu.ClearModeFunctions"},
                {SelectionMode.All,    "Mcu.AllModeFunctions"},
                {SelectionMode.Zero,   "Mcu.ZeroModeFunctions"}
            };

        /// <summary>
        /// Shared by the remaining MCU and HUI options; only Normal and Record are allowed for
        /// them.
        /// </summary>
        private static readonly Dictionary<SelectionMode, string> s_genericMcuStripSwitchLayerSwaps
            = new Dictionary<SelectionMode, string>
            {
                {SelectionMode.Normal, "Mcu.NormalModeFunctions"},
                {SelectionMode.Record, "Mcu.RecModeFunctions"}
            };

        /// <summary>
        /// Hui always maps to the SendsPan table here; UpdateHuiMode changes only the swapper's
        /// copy of the Hui entry, which is why UpdateAllowedSelectionModes checks the HUI sub-mode
        /// separately.
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<SelectionMode, string>>
            s_LayerOptionsToStripSwitchSwaps = new Dictionary<LayerOption, Dictionary<SelectionMode, string>>
            {
                {LayerOption.Hui, s_huiStripSwitchLayerSwaps},
                {LayerOption.ProtoolsMcu, s_logicMcuStripSwitchLayerSwaps},
                {LayerOption.LogicMcu, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.CubaseMcu, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.LogicHui, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.CubaseOldMcu, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.CubaseOldHui, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.LogicCubaseOldHui, s_genericMcuStripSwitchLayerSwaps},
                {LayerOption.CubaseNewMcu, s_genericMcuStripSwitchLayerSwaps}
            };

        private readonly int m_layer;

        private readonly SelectionModeSwitches m_modeSwitches;

        private LayerOption m_currentLayerOption;
        private SelectionMode m_currentSelectionMode;

        /// <summary>
        /// Starts as SendsPan, the enum's first member, until a HUI control reports On.
        /// </summary>
        private HuiMode m_curHuiMode;

        public SelectionModeManager(int layer)
        {
            m_layer = layer;
            m_modeSwitches = new SelectionModeSwitches(m_layer);

            // The layer's selection mode starts as Normal.
            m_selectionModeFunction = new SelectionModeEnumAssignerFunction("LayerSelectionMode",
                AssignerRegularity.Layer, m_layer, 0, SelectionMode.Normal);

            m_stripSwitchesGroupSwapper = new SelectionModeGroupSwapper(m_layer, "SwitchFunctions", "SelectionMode");
            m_automationModeSyncGroupSwapper =
                new SelectionModeGroupSwapper(m_layer, "PortAutomationModeSyncFunctions", "SelectionMode");
            // Uses the option-suffixed parent name, so it acts only while the option is DAW-based.
            m_automationStateButtonsGroupSwapper =
                new SelectionModeGroupSwapper(m_layer, "AutomationFunctions", "AutoSwitches", true);

            // Maps are loaded before the controls are subscribed, so any later refresh finds them.
            AddSwapInfoDictionaries();
            // The controls are not kept in fields; the handlers are reached only through these
            // subscriptions.
            var selectionMode =
                new EventAssignerControl("SelectionManagerSelectionModeControl",
                    AssignerRegularity.Layer, m_layer, 0);
            selectionMode.DisplayChanged += OnSelectionModeControlValueChanged;

            var layerOption =
                new EventAssignerControl("SelectionManagerLayerOptionControl",
                    AssignerRegularity.Layer, m_layer, 0);
            layerOption.DisplayChanged += OnLayerOptionControlValueChanged;

            var huiChannelViewActiveCtrl = new EventAssignerControl(
                "SelectionManagerHuiChannelViewActiveControl",
                AssignerRegularity.Layer, m_layer, 0);
            huiChannelViewActiveCtrl.DisplayChanged += ChannelViewCtrlOnDisplayChanged;

            var huiPluginActiveCtrl = new EventAssignerControl(
                "SelectionManagerHuiPluginActiveControl",
                AssignerRegularity.Layer, m_layer, 0);
            huiPluginActiveCtrl.DisplayChanged += PluginCtrlOnDisplayChanged;

            var huiSendsPanActiveCtrl =
                new EventAssignerControl("SelectionManagerHuiSendsPanActiveControl",
                    AssignerRegularity.Layer, m_layer, 0);
            huiSendsPanActiveCtrl.DisplayChanged += SendsPanCtrlOnDisplayChanged;
        }

        private void SendsPanCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only an LED turning On changes the sub-mode; Off events are ignored, so the last
            // control to report On decides.
            if (e is LedValueEventArgs value && value.LedStatus == LedStatus.On)
            {
                m_curHuiMode = HuiMode.SendsPan;
                UpdateHuiMode();
            }
        }

        private void PluginCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is LedValueEventArgs value && value.LedStatus == LedStatus.On)
            {
                m_curHuiMode = HuiMode.Plugin;
                UpdateHuiMode();
            }
        }

        private void ChannelViewCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is LedValueEventArgs value && value.LedStatus == LedStatus.On)
            {
                m_curHuiMode = HuiMode.ChannelView;
                UpdateHuiMode();
            }
        }

        /// <summary>
        /// The swapper does not refresh here; the new Hui map is used the next time
        /// SetLayerOptionAndSelectionMode is called on it.
        /// </summary>
        private void UpdateHuiMode()
        {
            Dictionary<SelectionMode, string> swaps = null;
            switch (m_curHuiMode)
            {
                case HuiMode.SendsPan:
                    swaps = s_huiStripSwitchLayerSwaps;
                    break;
                case HuiMode.ChannelView:
                    swaps = s_huiChannelModeStripSwitchLayerSwaps;
                    break;
                case HuiMode.Plugin:
                    swaps = s_huiPluginModeStripSwitchLayerSwaps;
                    break;
                default:
                    // swaps is still null after this branch.
                    PriroraAssert.Fail("Bad HUI functionality mode");
                    break;
            }

            m_stripSwitchesGroupSwapper.AddSelectionModesSwapInfoDictionaryForOption(LayerOption.Hui, swaps);

            // Runs even when the current option is not Hui; the sub-mode only narrows the modes
            // while the option is Hui.
            UpdateAllowedSelectionModes();
            m_modeSwitches.SetHuiModeSwitchColours(m_curHuiMode);
        }

        private void OnLayerOptionControlValueChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<LayerOption> value)
            {
                // The swappers are not told here; they receive this option with the next selection
                // mode event.
                m_currentLayerOption = value.EnumValue;
                UpdateAllowedSelectionModes();
                m_modeSwitches.SetLayerOptionSwitchColours(m_currentLayerOption);
            }
        }

        private void OnSelectionModeControlValueChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<SelectionMode> value)
            {
                m_currentSelectionMode = value.EnumValue;
                m_stripSwitchesGroupSwapper.SetLayerOptionAndSelectionMode(m_currentLayerOption, m_currentSelectionMode);
                m_automationModeSyncGroupSwapper.SetLayerOptionAndSelectionMode(m_currentLayerOption,
                    m_currentSelectionMode);
                m_automationStateButtonsGroupSwapper.SetLayerOptionAndSelectionMode(m_currentLayerOption,
                    m_currentSelectionMode);
            }
        }

        /// <summary>
        /// Examples: Hui in ChannelView gives [Normal]; Hui in SendsPan gives all seven modes;
        /// LogicMcu gives Normal and Record; a non-DAW-based option gives the seven keys of the
        /// blank map.
        /// </summary>
        private void UpdateAllowedSelectionModes()
        {
            var validModes = GetStripSwitchSwapsForOption(m_currentLayerOption).Keys.ToArray();
            if (m_currentLayerOption == LayerOption.Hui)
            {
                if (m_curHuiMode == HuiMode.ChannelView)
                {
                    validModes = s_huiChannelModeStripSwitchLayerSwaps.Keys.ToArray();
                }
                else if (m_curHuiMode == HuiMode.Plugin)
                {
                    validModes = s_huiPluginModeStripSwitchLayerSwaps.Keys.ToArray();
                }
            }

            m_selectionModeFunction.UpdateValidEnumEntriesAndValue(validModes, SelectionMode.Normal);
        }

        private void AddSwapInfoDictionaries()
        {
            // Only valid DAW-based options get entries, so for any other option the swappers
            // return the blank group id.
            foreach (LayerOption option in LayerOptionEx.AllValidDawBasedLayerOptions)
            {
                m_stripSwitchesGroupSwapper.AddSelectionModesSwapInfoDictionaryForOption(option,
                    GetStripSwitchSwapsForOption(option));

                m_automationModeSyncGroupSwapper.AddSelectionModesSwapInfoDictionaryForOption(option,
                    GetSelectionListenerSwapsForOption(option));

                m_automationStateButtonsGroupSwapper.AddSelectionModesSwapInfoDictionaryForOption(option,
                    GetAutoStateSwitchSwapsForOption(option));
            }
        }

        /// <summary>
        /// A DAW-based option missing from the table trips the assert and, if execution continues,
        /// falls through to the blank map.
        /// </summary>
        private static Dictionary<SelectionMode, string> GetStripSwitchSwapsForOption(LayerOption option)
        {
            if (option.IsDawBased())
            {
                if (s_LayerOptionsToStripSwitchSwaps.TryGetValue(option, out var strip))
                {
                    return strip;
                }

                PriroraAssert.Fail($"Cannot find strip layer swap for the option {option}");
            }

            return s_blankStripSwitchLayerSwaps;
        }

        /// <summary>
        /// Every SelectionMode value gets an entry, so this swapper never returns null for a loaded
        /// option; only Hui in Auto mode gets "AutomodeOnFunctions".
        /// </summary>
        private static Dictionary<SelectionMode, string> GetSelectionListenerSwapsForOption(LayerOption option)
        {
            var dictionary = new Dictionary<SelectionMode, string>();
            foreach (SelectionMode mode in Enum.GetValues(typeof(SelectionMode)))
            {
                if (option == LayerOption.Hui)
                {
                    dictionary.Add(mode,
                        mode == SelectionMode.Auto
                            ? "AutomodeOnFunctions"
                            : "AutomodeOffFunctions");
                }
                else
                {
                    dictionary.Add(mode, "AutomodeOffFunctions");
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Non-Hui options get an empty map, so that swapper returns null for every mode and leaves
        /// their group unchanged. For Hui, Auto gives
        /// "AutomationSwitchFunctions.LayerOptionHui.AutoOn" and every other mode the AutoOff name.
        /// </summary>
        private static Dictionary<SelectionMode, string> GetAutoStateSwitchSwapsForOption(LayerOption option)
        {
            var dictionary = new Dictionary<SelectionMode, string>();
            foreach (SelectionMode mode in Enum.GetValues(typeof(SelectionMode)))
            {
                if (option == LayerOption.Hui)
                {
                    dictionary.Add(mode,
                        (mode == SelectionMode.Auto)
                            ? $"AutomationSwitchFunctions.LayerOption{option}.AutoOn"
                            : $"AutomationSwitchFunctions.LayerOption{option}.AutoOff");
                }
            }

            return dictionary;
        }
    }
}
