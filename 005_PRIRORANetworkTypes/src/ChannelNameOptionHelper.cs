/*
 * Builds the string names used for each channel-name option in settings controls, setting
 * functions and soft-key menu items, and holds the order in which the options are ranked.
 */
using System.Text;

namespace PRIRORA.NetworkTypes
{
    public static class ChannelNameOptionHelper
    {
        /// <summary>
        /// The order matters: it runs from UserLabel at index 0 to PathNumber at the end.
        /// </summary>
        public static readonly ChannelNameOption[] PriorityOrder =
            {
                ChannelNameOption.UserLabel
                , ChannelNameOption.InheritedLabel
                , ChannelNameOption.IoLogicalDevice
                , ChannelNameOption.IoPhysicalDevice
                , ChannelNameOption.PathNumber
            };


        public static string GetSettingControlName( ChannelNameOption option )
        {
            StringBuilder builder = new StringBuilder( "ChannelNameOption" );
            // Append writes the enum member's name, so UserLabel gives
            // "ChannelNameOptionUserLabelCtrl". Renaming an enum member therefore changes every
            // name derived from it.
            builder.Append( option );
            builder.Append( "Ctrl" );
            return builder.ToString();
        }


        public static string GetSettingFunctionName( ChannelNameOption option )
        {
            StringBuilder builder = new StringBuilder( "ChannelNameOptionSetting" );
            builder.Append( option );
            return builder.ToString();
        }


        public static string GetSoftKeyFunctionMenuItemName( ChannelNameOption option )
        {
            StringBuilder builder = new StringBuilder("Channel Name: " );
            builder.Append( option );
            return builder.ToString();
        }
    }
}
