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
    [Description("Pro Tools")] ProToolsHUI = ProToolsHui,

    // Names the later parts (007, 022, 036 to 041) use. Most are other names of the written
    // options and carry their descriptions, so a label read through any name is the written one.
    // New options take 10 on.

    /// <summary> Mixbus over MCU (036 default soft keys, 022 assignable DAW commands). </summary>
    [Description("Mixbus")]
    Mixbus = 10,
    /// <summary> REAPER over MCU (036 default soft keys, 022 assignable DAW commands). </summary>
    [Description("REAPER")]
    Reaper = 11,
    /// <summary> MIDI CC layer of the UF1 and UF8 (039 tile assignments). </summary>
    [Description("MIDI CC")]
    MidiCc = 12,
    /// <summary> User banks option of the UF8 layer header (041 NucleusXConfigGroups). </summary>
    [Description("User Banks")]
    UserBanks = 13,
    /// <summary> Option that settings migration moves to the universal DAW target (038). </summary>
    [Description("In Current Zone")]
    InCurrentZone = 14,

    Off = None,
    NotSet = None,
    NoLayer = None,
    Clear = None,
    PluginParam = None,
    LayerOptionGlobal = None,
    [Description("Pro Tools")] Hui = ProToolsHui,
    [Description("Pro Tools")] HUI = ProToolsHui,
    [Description("Pro Tools")] ProTools = ProToolsHui,
    [Description("Pro Tools")] ProToolsHUIDi = ProToolsHui,
    [Description("Pro Tools")] MCUProTools = ProToolsHui,
    [Description("Pro Tools")] HUImc = ProToolsHui,
    // 041 Uf1TileGroups.9 names the UF1's HUI groups (built for Hui/HUImc) by Nuendo.
    [Description("Pro Tools")] Nuendo = ProToolsHui,
    [Description("Pro Tools")] HuiMcuAssigner = ProToolsHui,
    [Description("Pro Tools")] Uf1 = ProToolsHui,
    [Description("Pro Tools")] Fader = ProToolsHui,
    [Description("Pro Tools")] OneToEight = ProToolsHui,
    [Description("Pro Tools")] Layer1 = ProToolsHui,
    [Description("Pro Tools")] LayerSelect = ProToolsHui,
    [Description("Pro Tools")] DawHardware = ProToolsHui,
    [Description("Pro Tools")] LayerOptionSend = ProToolsHui,
    [Description("Logic Pro")] LogicPro = LogicProMcu,
    [Description("Logic Pro")] LogicProX = LogicProMcu,
    // 022 SelectionModeManager gives ProtoolsMcu the Logic MCU modes, with the zero mode that
    // McuLogicProFaderZeroMode turns on for Zero; its LogicHui takes another DAW's table, so it
    // names a remaining MCU option.
    [Description("Logic Pro")] ProtoolsMcu = LogicProMcu,
    [Description("Logic Pro")] NuendoNucleus2 = LogicProMcu,
    [Description("Logic Pro")] Zero = LogicProMcu,
    [Description("Logic Pro")] Hc = LogicProMcu,
    [Description("Logic Pro")] Faders = LogicProMcu,
    [Description("Logic Pro")] Layer2 = LogicProMcu,
    [Description("Logic Pro")] LayerFader = LogicProMcu,
    [Description("Logic Pro")] Command8 = LogicProMcu,
    [Description("Logic Pro")] Fb3 = LogicProMcu,
    [Description("Logic Pro")] Bus3 = LogicProMcu,
    [Description("Logic Pro")] LayerOptionInst = LogicProMcu,
    [Description("Cubase")] CubaseNuendo = CubaseMcu,
    [Description("Cubase")] Cubase = CubaseMcu,
    [Description("Cubase")] CubaseSwap = CubaseMcu,
    [Description("Cubase")] CubaseModMcu = CubaseMcu,
    [Description("Cubase")] CubaseMcuLowerPageRemoved = CubaseMcu,
    [Description("Cubase")] CubaseMcuUpperPageRemoved = CubaseMcu,
    [Description("Cubase")] MCU_Cubase = CubaseMcu,
    [Description("Cubase")] MCU_Cubase_SecondSurface = CubaseMcu,
    [Description("Cubase")] CUBASEmc = CubaseMcu,
    [Description("Cubase")] CubaseMackieMcu = CubaseMcu,
    [Description("Cubase")] CubaseLiveMcu = CubaseMcu,
    [Description("Cubase")] CubaseNucleus2 = CubaseMcu,
    [Description("Cubase")] ControllerPlus = CubaseMcu,
    [Description("Cubase")] PluginAsCubase = CubaseMcu,
    [Description("Cubase")] TcMix = CubaseMcu,
    [Description("Cubase")] FlexMaster = CubaseMcu,
    [Description("Cubase")] Layer3 = CubaseMcu,
    [Description("Cubase")] LayerPan = CubaseMcu,
    [Description("Cubase")] Custom = CubaseMcu,
    [Description("Cubase")] StandardBusFilterAid = CubaseMcu,
    [Description("Cubase")] Bus4 = CubaseMcu,
    [Description("Cubase")] LayerOptionEQ = CubaseMcu,
    [Description("Ableton Live")] AbletonLive = AbletonLiveMcu,
    [Description("Ableton Live")] AbletonLive10 = AbletonLiveMcu,
    // 041 NucleusTileGroups.12: the "AbletonLive.Mcu" swapper names Ableton Live's encoder group by MCU.
    [Description("Ableton Live")] MCU = AbletonLiveMcu,
    [Description("Ableton Live")] ProtoolsNucleus2 = AbletonLiveMcu,
    [Description("Ableton Live")] ControllerMinus = AbletonLiveMcu,
    [Description("Ableton Live")] Cl = AbletonLiveMcu,
    [Description("Ableton Live")] MCU_Clip = AbletonLiveMcu,
    [Description("Ableton Live")] VCA = AbletonLiveMcu,
    [Description("Ableton Live")] StandardBusMixEngine = AbletonLiveMcu,
    [Description("Ableton Live")] IoLoopback = AbletonLiveMcu,
    [Description("Ableton Live")] LayerOptionTrack = AbletonLiveMcu,
    [Description("Ableton Live")] Pan = AbletonLiveMcu,
    [Description("Ableton Live")] CubaseOldHui = AbletonLiveMcu,
    [Description("Ableton Live")] FlipWithMaster = AbletonLiveMcu,
    [Description("Studio One")] StudioOne = StudioOneMcu,
    [Description("Studio One")] McuAsUF8 = StudioOneMcu,
    [Description("Studio One")] Mackie = StudioOneMcu,
    [Description("Studio One")] RCP = StudioOneMcu,
    [Description("Studio One")] A = StudioOneMcu,
    [Description("Studio One")] Sil1 = StudioOneMcu,
    [Description("Studio One")] PlayBack = StudioOneMcu,
    [Description("Studio One")] LayerOptionStrip = StudioOneMcu,
    [Description("Studio One")] Send = StudioOneMcu,
    [Description("Studio One")] LogicCubaseOldHui = StudioOneMcu,
    [Description("Unknown")] FaderPack = Unknown,
    [Description("Unknown")] Bridge = Unknown,
    [Description("Unknown")] ClickActive = Unknown,
    [Description("Plug-in Mixer")] Plugin = PluginMixer,
    [Description("Plug-in Mixer")] Uf1PluginMixer = PluginMixer,
    [Description("Plug-in Mixer")] ControlRoom = PluginMixer,
    [Description("Plug-in Mixer")] McuNucleus2 = PluginMixer,
    [Description("Plug-in Mixer")] EightFaderDualMode = PluginMixer,
    [Description("Plug-in Mixer")] LayerOption1 = PluginMixer,
    [Description("Plug-in Mixer")] DawLayoutPlugin = PluginMixer,
    [Description("Plug-in Mixer")] PluginFaders = PluginMixer,
    [Description("LUNA")] Luna = LunaMcu,
    [Description("LUNA")] LunaICon = LunaMcu,
    [Description("LUNA")] PushAsUf8 = LunaMcu,
    [Description("LUNA")] MixerEffect = LunaMcu,
    [Description("LUNA")] B = LunaMcu,
    [Description("LUNA")] Sil2 = LunaMcu,
    [Description("LUNA")] SideChain = LunaMcu,
    [Description("LUNA")] LayerOptionGroup = LunaMcu,
    [Description("LUNA")] Tools = LunaMcu,
    [Description("LUNA")] CubaseNewMcu = LunaMcu,
    [Description("Pyramix")] Pyramix = PyramixMcu,
    [Description("Pyramix")] PyramixPentaLink = PyramixMcu,
    [Description("Pyramix")] LiveAsUf8 = PyramixMcu,
    [Description("Pyramix")] MixerEffectStereo = PyramixMcu,
    [Description("Pyramix")] UfFxWide = PyramixMcu,
    [Description("Pyramix")] Loopback = PyramixMcu,
    [Description("Pyramix")] LayerOptionMarker = PyramixMcu,
    [Description("Pyramix")] ProQDaw = PyramixMcu,
    [Description("Pyramix")] LogicHui = PyramixMcu,
    [Description("Mixbus")] MixbusTrackman = Mixbus,
    [Description("Mixbus")] MixbusMcu = Mixbus,
    [Description("Mixbus")] MixerEffectSplit = Mixbus,
    [Description("Mixbus")] UfFxMono = Mixbus,
    [Description("Mixbus")] Bus2 = Mixbus,
    [Description("Mixbus")] LayerOptionNudge = Mixbus,
    [Description("Mixbus")] LogicMcu = Mixbus,
    [Description("REAPER")] ReaperMcu = Reaper,
    [Description("REAPER")] System = Reaper,
    [Description("REAPER")] LayerOptionSoloClear = Reaper,
    [Description("REAPER")] CubaseOldMcu = Reaper,
    [Description("MIDI CC")] LayerOption2 = MidiCc,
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

    // Names the later parts (036, 038) use; the control room target is the plugin mixer.

    /// <summary> Target that settings migration gives options in the current zone (038). </summary>
    [Description("Universal DAW")]
    [ProtoBuf.ProtoEnum(Name = "LayeringTarget_UniversalDaw")]
    UniversalDaw = 5,

    [Description("Plugin Mixer")] ControlRoom = PluginMixer,
    [Description("Plugin Mixer")] ProTools = PluginMixer,
    [Description("None")] NucleusXOnly = None,
    [Description("None")] GlobalNone = None,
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
