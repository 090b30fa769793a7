namespace PRIRORA.ControlRoomCore.Plugin.ParameterIds
{
    /// <summary>
    /// Order sets each member's number, so keep existing members in place and Null last.
    /// </summary>
    public enum EMixBusCompPluginParameterId // pre 5.1.0.15389, MBC parameter identifiers had hard coded numbers, so this enum
                                             // will contain them (use this enum to provide compatibility with <= 5.1.0.15389).
    {
        Threshold,
        MakeupGain,
        Attack,
        Release,
        Ratio,
        CompressorIn,
        SidechainHpf,
        DryWetMix,
        MixLock,

        Null
    }
}
