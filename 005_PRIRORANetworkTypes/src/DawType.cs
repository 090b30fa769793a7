using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    [Obfuscation(Exclude = true)]
    public enum DawType
    {
        /// <summary>
        /// The numbers are explicit and the Description is the label shown. None is 0, meaning no
        /// DAW control. Keep the numbers fixed, because they are exchanged.
        /// </summary>
        [Description("None")] None = 0,
        [Description("Pro Tools")] Hui = 1,
        [Description("Logic Pro")] McuLogicPro = 2,
        [Description("Cubase")] McuCubase = 3,
        [Description("Ableton Live")] McuAbletonLive = 4,
        [Description("Studio One")] McuStudioOne = 5,
        [Description("LUNA")] McuLuna = 6,
        [Description("Pyramix")] McuPyramix = 7,
        Ableton = McuAbletonLive,
        AbletonLive = McuAbletonLive,
        Cubase = McuCubase,
        DawTypeNone = None,
        HUI = Hui,
        LogicPro = McuLogicPro,
        LogicProX = McuLogicPro,
        Luna = McuLuna,
        NoDaw = None,
        Nuendo = McuCubase,
        Pyramix = McuPyramix,
        StudioOne = McuStudioOne,
        // Used by 020
        ProTools = Hui,
        BridgeLuna = McuLuna,
        /// <summary>
        /// Reaper over MCU: the DAW control part has key sequences for it; no layer option selects
        /// it yet.
        /// </summary>
        Reaper = 8,
        // Used by 022: a port with no DAW protocol.
        [Description("None")]
        Generic = None,
    }
}
