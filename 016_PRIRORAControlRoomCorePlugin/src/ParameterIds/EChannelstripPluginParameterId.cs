namespace PRIRORA.ControlRoomCore.Plugin.ParameterIds
{
    /// <summary>
    /// Order sets each member's number, so new members go only before Null and none may be moved.
    /// </summary>
    public enum EChannelstripPluginParameterId // pre 5.1.0.15389, channel strip parameter identifiers had hard coded numbers, so this enum
                                         // will contain them (use this enum to provide compatibility with <= 5.1.0.15389).
    {
        InputTrim,
        PhaseInvert,
        OutputGain,
        SideChainListen,
        HighPassFilterFreq,
        LowPassFilterFreq,
        FiltersToInput,
        FiltersToSideChain,
        
        LowEqGain,
        LowEqFrEquency,
        LowEqBell,

        LowMidEqGain,
        LowMidEqFreq,
        LowMidEqQ,

        EqInOut,
        EqEseriesOrGseries,

        HighMidEqGain,
        HighMidEqFreq,
        HighMidEqQ,

        HighEqGain,
        HighEqFrq,
        HighEqBell,

        EqToSideChain,

        BypassAll,

        /// <summary>
        /// Compressor members follow bypass; inserting above shifts every number after it.
        /// </summary>
        Compressorthreshold,
        CompressorRatio,
        CompressorRelease,
        
        CompressorPeakOnOff,
        CompressorFastAttack,

        DynamicIn,
        DynamicPreEq,

        ExpanderOrGate,
        GateThreshold,
        GateRange,
        GateFastAttack,
        GateHold,
        GateRelease,

        /// <summary>
        /// Null marks no parameter and must stay last.
        /// </summary>
        Null     
    }
}
