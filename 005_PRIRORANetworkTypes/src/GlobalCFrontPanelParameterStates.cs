namespace PRIRORA.NetworkTypes
{
  using System.ComponentModel;
  using ProtoBuf;
  
  /// <summary>
  /// Channel View layouts to accept
  /// Need to synch these with generated Top JSON
  /// Also used in FrontPanel Layout dictionaries and maps
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
  public enum ScreenID
  {
    /// <summary>
    /// Excluded from renaming only, so the names survive where layout dictionaries and maps use
    /// them.
    /// </summary>
    NotDefined = 0,
    Internal1 = 1,
    Internal2 = 2,
    Internal3 = 3,
    Ts300SmallScreen = 4,
    External = 5,
  }

  /// <summary>
  /// Master tile entries for the facia TOP  listbox
  /// can be deprecated now
  /// </summary>
  public enum ScreenViewMenuRootItem
  {
    /// <summary>
    /// Implicit numbering from zero; ChannelView2 is 5 even though it sits next to ChannelView in
    /// meaning.
    /// </summary>
    [Description("Channel View")]
    ChannelView = 0,
    [Description("Setup")]
    Setup,
    [Description("Automation")]
    Automation,
    [Description("Overview")]
    Overview,
    [Description("Effects")]
    Effects,
    [Description("Channel View 2")]
    ChannelView2,
  };

  /// <summary>
  /// Scene and Peq Preset  Commands
  /// </summary>
  public enum PresetCommand
  {
    /// <summary>
    /// Implicit numbering: Load 0, Save 1, SaveAs 2, SetNotes 3.
    /// </summary>
    Load = 0,
    Save,
    SaveAs,
    SetNotes
  };

  /// <summary>
  /// Master tile entry for Project Tile
  /// Can be deprecated along with the master tile list
  /// </summary>
  public enum ProjectCommand
  {
    /// <summary>
    /// SaveAs is labelled "Save" in the UI, so the Description is not the member name.
    /// </summary>
    [Description("Save")]
    SaveAs = 0,
    [Description("Load")]
    Load,
    [Description("Clear")]
    Clear,
    [Description("Set Notes")]
    SetNotes
  };

  /// <summary>
  /// Set whether mute LEDs flash of flicker in in out-of-view screens
  /// Driver for front panel event
  /// </summary>
  public enum MasterTileMuteOrMuteUserMode
  {
    /// <summary>
    /// Zero is the default, so an unset mode reads as mute only.
    /// </summary>
    MuteOnly = 0,
    MuteUser
  };

  /// <summary>
  /// Set whether nth channel mute LEDs flash of flicker in in our-of-view screens
  /// Driver for front panel event
  /// </summary>
  public enum MasterTileMuteUserMode
  {
    Mute = 0,
    User
  };


  /// <summary>
  /// Choose which interface will be man6aging scene and preset loading
  /// Siummulated Scene and Preset arguments
  /// </summary>
  public enum LoadDataRequest
  {
    /// <summary>
    /// None at zero means no load request by default.
    /// </summary>
    None = 0,
    Reset,
    SendData
  };

  /// <summary>
  /// modification statii for save and load UI
  /// </summary>
  public enum ModificationStatus
  {
    /// <summary>
    /// Zero is None, so a fresh item is unmodified.
    /// </summary>
    None = 0,
    Unsaved,
    Added,
    Deleted
  };

  /// <summary>
  /// Whether a name is the default or has been edited by the user
  /// </summary>
  public enum NameEditStatus
  {
    Default = 0,
    User,

    // Names the later parts (033, 035, 045) use for the written states.

    Disabled = Default,
    EditedToBlank = Default,
    EditedToNotBlank = User,
    EditComplete = User,
  };

  /// <summary>
  /// What the path label LCD shows
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum PathLabelLcd
  {
    /// <summary>
    /// Excluded from renaming; zero shows info by default.
    /// </summary>
    ShowInfo = 0,
    ShowSolo
  };

  /// <summary>
  /// Command modes used in NC_Graphics_Top.json
  /// Setting the mode switches the UI to a new file loaded from the Audio Server
  /// </summary>
  public enum NcGraphicsTopMode
  {
    /// <summary>
    /// Off is zero, so the default mode shows nothing.
    /// </summary>
    Off = 0,
    PostPre,
    Mute,
    Text,
    SubModeSpecific,

    // Names the later parts (007, 041) use; the user colour text mode is new.

    /// <summary> Zone text in the user colour on every strip (LCDTopZoneTextUserColour). </summary>
    ZoneTextUserColourModeForAll = 5,

    ZoneText = Text,
    PostPreIndication = PostPre,
    MuteIndication = Mute,
    LowBarChart = Off,
  };

  /// <summary>
  /// Command mode TWO - sets the mode for modes with sub modes - in this case 'HUI'
  /// </summary>
  public enum NcGraphicsHuiLayoutSubMode
  {
    /// <summary>
    /// Normal at zero is the default HUI layout.
    /// </summary>
    Normal = 0,
    ChannelMode,
    PluginMode,

    // Names the later parts (007, 041) use; the fader layout is new.

    /// <summary> Fader layout (LCDHuiLayoutSubModeFader). </summary>
    FaderMode = 3,

    NormalMode = Normal,
    Sip1 = Normal,
  };

  /// <summary>
  /// Command mode TWO - the standard LCDs do nt use sub modes other than these
  /// Set small layout
  /// </summary>
  public enum NcGraphicsMcuLayoutSubMode
  {
    /// <summary>
    /// Zero places the meter on the left by default.
    /// </summary>
    MeterOnLeft = 0,
    MeterOnRight,

    // Names the later parts (007, 041) use; the fader layout is new.

    /// <summary> Fader layout (LCDMcuLayoutSubModeFader). </summary>
    FaderMode = 2,

    MeterOverBase = MeterOnLeft,
    Sip1 = MeterOnLeft,
    MeterBeforeBase = MeterOnRight,
  };

  /// <summary>
  /// Command mode TWO for LUNA Plugin Control (formerly HUI Plugin mode)
  /// </summary>
  public enum NcGraphicsPluginLayoutSubMode
  {
    /// <summary>
    /// ChannelStrip is the default at zero.
    /// </summary>
    ChannelStrip = 0,
    BusComp,

    // Names the later parts (007) use.

    AdjustableWidth = ChannelStrip,
  };
}
