namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// This enum identifies the location of the program binary when a restart is requested.
  /// </summary>
  public enum ServerLocation
  {
    // Make sure you add the corresponding values to the CNetServers class as well
    AudioServer = 0,
    /// <summary>
    /// Numbers must match the corresponding entries elsewhere, so values are fixed explicitly.
    /// </summary>
    PreviewServer = 1,
    FrontPanel = 2,
    ControlSurface = 3,
    MetersDisplay = 4,
    OverviewScreen = 5,
    HelpBrowser = 6,
    SmallScreen = 7,
    TestHarness = 8,
    MeterDataManager = 9,
    Standalone = 10,
    OscEndPoint = 11,
    MeterBridge = 12,
    TabletBridge = 13,

    // For meter bridge Cloud Bridge downselect
    MeterBridgeScreen2 = 14,
    /// <summary>
    /// Screens 2 to 5 take 14 to 17 in order; the next location takes 27.
    /// </summary>
    MeterBridgeScreen3 = 15,
    MeterBridgeScreen4 = 16,
    MeterBridgeScreen5 = 17,
    MeterBridgeController = 18,
    TinyScreen = 19,
    AutomationMenu = 20,
    EffectsMenu = 21,
    ChannelView1 = 22,
    ChannelView2 = 23,
    SetupMenu = 24,
    DscopeManager = 25,
    AppManager = 26,

    // Names the later parts (019, 025) use; the local server is new.

    /// <summary> The server of this program, where the local assigner lives (025 LocalAssigner). </summary>
    LocalServer = 27,

    ControlRoom = LocalServer,
  }
}
