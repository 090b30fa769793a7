namespace PRIRORA.NetworkTypes
{
    public enum BusFeedRelativeToFader
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown.
        /// </summary>
        Unknown,
        BeforeFader,
        AfterFader,

        // Names the later parts (033) use for the written positions.

        FedByFmt = BeforeFader,
        FedByPostFader = AfterFader,
        PostFader = AfterFader,
        NotFed = Unknown,
    }
}
