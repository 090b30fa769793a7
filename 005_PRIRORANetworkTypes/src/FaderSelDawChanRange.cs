namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The range of DAW channels the fader select keys reach: channels 1 to 8, 16, 24 or 32.
    /// </summary>
    public enum FaderSelDawChanRange
    {
        OneToEight,
        NineToSixteen,
        SeventeenToTwentyFour,
        TwentyFiveToThirtyTwo,

        ChannelRange1Through24 = SeventeenToTwentyFour,

        // Used by 036
        /// <summary> The UF1 master strip's starting range: the range a fader select range function starts at when given none (guess). </summary>
        Normal = SeventeenToTwentyFour
    }
}
