/*
 * Defines the LED colour for each control-room key and mode as compile-time constants of
 * LedColourType, plus the lists of colours a user may pick for soft keys and MIDI CC keys. Many
 * public constants are set from the private DefaultKeyColour (green) or DefaultSoloColour
 * (yellow), so changing one of those private values recolours every key that refers to it. The two
 * pick lists hold the same twelve colours in the same order, except that only the soft-key list
 * also allows None. Because the values are public consts, C# copies them into calling assemblies
 * when those assemblies are compiled, so a change here only takes effect once they are rebuilt.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Constants
{
    public static class ControlRoomColours
    {
        // Default Key Colours
        private const LedColourType DefaultKeyColour = LedColourType.Green;
        /// <summary>
        /// Resolves to green through DefaultKeyColour, which is one of the entries in
        /// ValidMidiCcColours.
        /// </summary>
        public const LedColourType DefaultMidiCcKeyColour = DefaultKeyColour;
        /// <summary>
        /// None is the last entry of ValidSoftKeyColours and does not appear in ValidMidiCcColours,
        /// so this default is valid only for soft keys.
        /// </summary>
        public const LedColourType DefaultSoftKeyColour = LedColourType.None;
        private const LedColourType DefaultSoloColour = LedColourType.Yellow;

        // Static Key Colours
        public const LedColourType ArrowKeyColour = DefaultKeyColour;
        /// <summary>
        /// Shares green with ordinary keys; write and latch are both red, so those two automation
        /// modes cannot be told apart by colour alone.
        /// </summary>
        public const LedColourType AutomationOffColour = DefaultKeyColour;
        public const LedColourType AutomationReadColour = LedColourType.Blue;
        public const LedColourType AutomationWriteColour = LedColourType.Red;
        public const LedColourType AutomationLatchColour = LedColourType.Red;
        public const LedColourType AutomationTouchColour = LedColourType.Yellow;
        public const LedColourType AutomationTrimColour = LedColourType.White;
        public const LedColourType AutoSelectionModeColour = DefaultKeyColour;
        /// <summary>
        /// Light blue here is also the colour of Uf1MeterPluginPresetsColour.
        /// </summary>
        public const LedColourType ChannelModeColour = LedColourType.LightBlue;
        public const LedColourType ControlRoomGuiLauncherColour = DefaultKeyColour;
        public const LedColourType PluginControllerZoomColour = LedColourType.Blue;

        // DAW Keys
        public const LedColourType DawCutColour = LedColourType.White;
        public const LedColourType DawMuteColour = LedColourType.Red;
        public const LedColourType DawPanColour = DefaultKeyColour;
        public const LedColourType DawPlayColour = LedColourType.Blue;
        public const LedColourType DawRecColour = LedColourType.Red;
        /// <summary>
        /// Yellow through DefaultSoloColour, the same colour DawTransportColour and
        /// AutomationTouchColour use directly.
        /// </summary>
        public const LedColourType DawSoloColour = DefaultSoloColour;
        public const LedColourType DawTransportColour = LedColourType.Yellow;
        public const LedColourType DefaultDawFunctionColour = DefaultKeyColour;

        public const LedColourType LayerSelectColour = LedColourType.Orange;

        public const LedColourType MuteColour = LedColourType.Red;

        public const LedColourType NavigationKeyColour = DefaultKeyColour;
        /// <summary>
        /// Magenta is shared with Uf1HuiPluginEditorModeColour.
        /// </summary>
        public const LedColourType PluginModeColour = LedColourType.Magenta;
        public const LedColourType PopupDismissColour = LedColourType.White;
        public const LedColourType RecSelectionModeColour = LedColourType.Red;
        public const LedColourType SendModeColour = DefaultKeyColour;
        /// <summary>
        /// Both soft-key entries inherit None from DefaultSoftKeyColour, so these keys show no
        /// colour unless they are given another one.
        /// </summary>
        public const LedColourType SoftKeyKeyboardFunctionColour = DefaultSoftKeyColour;
        public const LedColourType SoftKeyPageColour = DefaultSoftKeyColour;

        /// <summary>
        /// Only the normal V-Pot mode uses the default green; fader-on-V-Pots and overview meter
        /// modes both show blue.
        /// </summary>
        public const LedColourType Uf1NormalVPotModeColour = DefaultKeyColour;
        public const LedColourType Uf1FadersOnVPotsModeColour = LedColourType.Blue;
        public const LedColourType Uf1HuiPluginEditorModeColour = LedColourType.Magenta;
        public const LedColourType Uf1MeterPluginModeColour = LedColourType.Yellow;
        public const LedColourType Uf1AnalogueMeterModeColour = LedColourType.Red;
        public const LedColourType Uf1RtaMeterModeColour = LedColourType.White;
        public const LedColourType Uf1OverviewMeterModeColour = LedColourType.Blue;
        public const LedColourType Uf1MeterPluginPresetsColour = LedColourType.LightBlue;

        // Soft Key Keyboard Colours
        public static readonly List<LedColourType> ValidSoftKeyColours = new List<LedColourType>{
            LedColourType.Green,
            LedColourType.Red,
            LedColourType.Blue,
            LedColourType.Cyan,
            LedColourType.Magenta,
            LedColourType.VeryLightRed,
            LedColourType.Yellow,
            LedColourType.White,
            LedColourType.LightBlue,
            LedColourType.Orange,
            LedColourType.VeryLightOrange,
            LedColourType.VeryLightCyan,
            LedColourType.None
        };

        // MIDI CC Colours
        public static readonly List<LedColourType> ValidMidiCcColours = new List<LedColourType>{
            LedColourType.Green,
            LedColourType.Red,
            LedColourType.Blue,
            LedColourType.Cyan,
            LedColourType.Magenta,
            LedColourType.VeryLightRed,
            LedColourType.Yellow,
            LedColourType.White,
            LedColourType.LightBlue,
            LedColourType.Orange,
            LedColourType.VeryLightOrange,
            LedColourType.VeryLightCyan,
        };
    }
}
