/*
 * Lists the kinds of component a client can be, numbered by position from UnSet at 0 to AppManager
 * at 25, most with a Description for display.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum ComponentType
    {
        [Description("Unknown")] UnSet,

        [Description("Front Panel")] FrontPanel,

        [Description("Overview")] OverviewScreen,

        [Description("Audio Server")] AudioServer,

        [Description("Preview Audio Server")] AudioServerPreview,


        [Description("Meters Display")] MetersDisplay,

        [Description("Control Surface")] ControlSurface,

        [Description("Small Screen")] SmallScreen,

        [Description("Meter Data Manager")] MeterDataManager,

        /// <summary>
        /// TestHarness (9) and OscEndPoint (10) carry no Description, so a lookup of that attribute
        /// finds none for them.
        /// </summary>
        TestHarness,

        OscEndPoint,

        /// <summary>
        /// MeterBridge, described as screen 1, is 11, while MeterBridgeScreen2 is 13 because
        /// TabletBridge sits between them; a screen's value cannot be found by adding its number to
        /// MeterBridge.
        /// </summary>
        [Description("Meter Bridge Screen 1")] MeterBridge,

        [Description("Tablet Bridge")] TabletBridge,

        [Description("Meter Bridge Screen 2")] MeterBridgeScreen2,

        [Description("Meter Bridge Screen 3")] MeterBridgeScreen3,

        [Description("Meter Bridge Screen 4")] MeterBridgeScreen4,

        [Description("Meter Bridge Screen 5")] MeterBridgeScreen5,

        [Description("Meter Bridge Controller")] MeterBridgeController,

        [Description("Tiny Screen")] TinyScreen,

        [Description("Automation Menu")] AutomationMenu,

        [Description("Effects Menu")] EffectsMenu,

        [Description("Channel View 1")] ChannelView1,

        [Description("Channel View 2")] ChannelView2,

        [Description("Setup Menu")] SetupMenu,

        [Description("Dscope Manager")] DscopeManager,

        [Description("App Manager")] AppManager
    }
}
