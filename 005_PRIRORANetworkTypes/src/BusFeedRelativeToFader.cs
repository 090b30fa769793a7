namespace PRIRORA.NetworkTypes
{
    public enum BusFeedRelativeToFader
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown.
        /// </summary>
        Unknown,
        BeforeFader,
        AfterFader
    }
}
