/*
 * Identifies the DAW type, with base values 0 to 8. Most members are aliases of those values, and
 * each alias repeats its base member's Description, so a reflection lookup by any name gives the
 * same text.
 */
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    [Obfuscation(Exclude = true)]
    public enum DawType
    {
        /// <summary>
        /// None is 0, the default; NoDaw, DawTypeNone, NotUsed, NOT_MULTIPLEXED and Generic all
        /// share it, so ToString on 0 may return any of them.
        /// </summary>
        [Description("None")] None = 0,
        [Description("Pro Tools")] Hui = 1,
        [Description("Logic Pro")] McuLogicPro = 2,
        [Description("Cubase")] McuCubase = 3,
        [Description("Ableton Live")] McuAbletonLive = 4,
        [Description("Studio One")] McuStudioOne = 5,
        [Description("LUNA")] McuLuna = 6,
        [Description("Pyramix")] McuPyramix = 7,
        /// <summary>
        /// Mcu-prefixed members and their short aliases are the same values, for example McuCubase,
        /// Cubase and Nuendo are all 3, so a switch can list only one name per value.
        /// </summary>
        [Description("Ableton Live")] Ableton = McuAbletonLive,
        [Description("Ableton Live")] AbletonLive = McuAbletonLive,
        [Description("Cubase")] Cubase = McuCubase,
        [Description("None")] DawTypeNone = None,
        [Description("Pro Tools")] HUI = Hui,
        [Description("Logic Pro")] LogicPro = McuLogicPro,
        [Description("Logic Pro")] LogicProX = McuLogicPro,
        [Description("LUNA")] Luna = McuLuna,
        [Description("None")] NoDaw = None,
        [Description("Cubase")] Nuendo = McuCubase,
        [Description("Pyramix")] Pyramix = McuPyramix,
        [Description("Studio One")] StudioOne = McuStudioOne,

        // Names the later parts (020, 022, 036) use. Reaper is new; DawTypeProTools2024 marks the
        // last DAW type (036 TransportSelector takes the types up to it as DAWs).

        /// <summary> REAPER over MCU (020 McuMidiSequenceBuilder). </summary>
        [Description("REAPER")]
        Reaper = 8,

        [Description("Pro Tools")] ProTools = Hui,
        [Description("LUNA")] BridgeLuna = McuLuna,
        [Description("None")] NotUsed = None,
        [Description("None")] NOT_MULTIPLEXED = None,
        [Description("None")] Generic = None,
        [Description("REAPER")] DawTypeProTools2024 = Reaper,
    }
}
