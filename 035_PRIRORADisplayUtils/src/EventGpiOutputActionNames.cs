using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// GpiOutputAction and its extensions
    /// </summary>
    public static class EventGpiOutputActionNames
    {
        /// <summary>
        /// Every output action displays as its member name. The method exists so callers can use
        /// the same FullDisplayName call for both input and output actions.
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.GpiOutputAction sourceType)
        {
            // currently all the same
            return sourceType.ToString();
        }
    }
}
