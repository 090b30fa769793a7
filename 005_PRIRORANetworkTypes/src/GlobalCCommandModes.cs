namespace PRIRORA.NetworkTypes
{
  using System.ComponentModel;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Command Layering Options - The label on Layering screen but user editable
  /// used as a UI select item - Not sure why these items were requested, but we have a sizeable array of items
  /// with non-numerical indexs
  /// </summary>
  public enum LayerOption
  {
    /// <summary>
    /// The protobuf name is prefixed so it differs from the None members of other enums in the same
    /// schema.
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "LayerOption_None")]
    None = 0,
    /// <summary>
    /// Description holds the label shown in the UI, while the numeric value is what is stored and
    /// sent.
    /// </summary>
    [Description("Pro Tools")]
    ProToolsHui = 1,
    [Description("Logic Pro")]
    LogicProMcu = 2,
    [Description("Cubase")]
    CubaseMcu = 3,
    [Description("Ableton Live")]
    AbletonLiveMcu = 4,
    [Description("Studio One")]
    StudioOneMcu = 5,
    /// <summary>
    /// Unknown sits at 6 rather than 0, so entries added later must take numbers from 10.
    /// </summary>
    [Description("Unknown")]
    Unknown = 6,
    [Description("Plug-in Mixer")]
    PluginMixer = 7,
    [Description("LUNA")]
    LunaMcu = 8,
    [Description("Pyramix")]
    PyramixMcu = 9,
    ProToolsHUI = ProToolsHui,
    // Used by 007: ClickActive is the UF8 display's state before any layer arrives
    Clear = None,
    DawLayoutPlugin = PluginMixer,
    ClickActive = 15,
  };

  /// <summary>
  /// Layer ownership - user, system or temporary
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum LayerType
  {
    /// <summary>
    /// Excluded from renaming, so names are kept as they stand.
    /// </summary>
    User = 0,
    System = 1,
    Temporary = 2
  };

  /// <summary>
  /// Command Layering targets - No enumeration because of sparse indexing
  /// </summary>
  public enum LayeringTarget
  {
    /// <summary>
    /// Each protobuf name has the enum name as a prefix, keeping the generated names unique across
    /// enums.
    /// </summary>
    [Description("None")]
    [ProtoBuf.ProtoEnum(Name="LayeringTarget_None")]
    None = 0,
    [Description("DAW 1")]
    [ProtoBuf.ProtoEnum(Name = "LayeringTarget_Daw1")]
    Daw1 = 1,
    [Description("DAW 2")]
    [ProtoBuf.ProtoEnum(Name = "LayeringTarget_Daw2")]
    Daw2 = 2,
    [Description("DAW 3")]
    [ProtoBuf.ProtoEnum(Name = "LayeringTarget_Daw3")]
    Daw3 = 3,
    [Description("Plugin Mixer")]
    [ProtoBuf.ProtoEnum(Name = "LayeringTarget_PluginMixer")]
    PluginMixer = 4,
  };

  /// <summary>
  /// Command mode - We build projects around each one of these
  /// the enum is an index we have to feed the diction to switch effective headers
  /// And we cross-index them 1:1 with their friendly names
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum Model
  {
    /// <summary>
    /// Only Unknown is numbered; every later model takes the next number in order, so new models go
    /// at the end and none may be moved or removed.
    /// </summary>
    [Description("Unknown")]
    Unknown = 0,

    [Description("L300")]
    L300,
    [Description("L500")]
    L500,
    [Description("L500 Plus")]
    L500Plus,
    [Description("L200")]
    L200,

    /// <summary>
    /// The enum name and the Description differ here, so code and UI show different text for the
    /// same model.
    /// </summary>
    [Description("S500/T80")]
    T500,
    [Description("S500/T25")]
    T500_T25,
    [Description("S300/T25")]
    T300_T25,

    [Description("S300/T80")]
    T300_T80,
    [Description("TCR/T25")]
    TCR_T25,
    [Description("TCR/T80")]
    TCR_T80,

    [Description("L100")]
    L100,
    [Description("L550")]
    L550,
    [Description("L350")]
    L350,
    
    [Description("S500/TE1")]
    T500_TE1,
    [Description("S500/TE2")]
    T500_TE2,
    [Description("S300/TE1")]
    T300_TE1,
    [Description("S300/TE2")]
    T300_TE2,
    [Description("TCR/TE1")]
    TCR_TE1,
    [Description("TCR/TE2")]
    TCR_TE2,


    /// <summary>
    /// The Plus models come after all earlier entries, so they take higher numbers than their base
    /// models.
    /// </summary>
    [Description("L100 Plus")]
    L100Plus,
    [Description("L200 Plus")]
    L200Plus,
    [Description("L350 Plus")]
    L350Plus,
    [Description("L550 Plus")]
    L550Plus,

    [Description("L450")]
    L450,

    [Description("L650")]
    L650,
  }

  /// <summary>
  /// Added December 2015 to help group physi8cal models for common features
  /// note added L450 Sept 2017
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum PhysicalModel
  {
    /// <summary>
    /// Implicit numbering again; appending is the only change that keeps stored values valid.
    /// </summary>
    [Description("Unknown")]
    Unknown = 0,

    [Description("L100")]
    L100,

    [Description("L200")]
    L200,

    [Description("L300")]
    L300,
    
    /// <summary>
    /// One physical model covers two entries of Model, L500 and L500Plus.
    /// </summary>
    [Description("L500 / L500Plus")]
    L500L500Plus,

    [Description("Live Expander")]
    LiveExpander,
    
    [Description("Tempest PC")]
    TempestPC,

    [Description("T500")]
    T500,

    [Description("Ts300")]
    Ts300,

    [Description("Tempest Control Rack")]
    TempestRack,

    [Description("L350")]
    L350,

    [Description("L550")]
    L550,

    [Description("L450")]
    L450,

    [Description("L650")]
    L650
  }
}
