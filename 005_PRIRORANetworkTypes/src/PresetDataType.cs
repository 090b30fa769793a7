namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Preset data - strips, races etc
  /// </summary>
  public enum PresetDataType
  {
    /// <summary>
    /// Unknown type
    /// </summary>
    Unknown = 0,
  /// <summary>
  /// A series of elements for one channel strip
  /// </summary>
  PathElem = 1,
  /// <summary>
  /// Output units or insert slots
  /// </summary>
  FXSlot = 2,
  /// <summary>
  /// A rack type that can be loaded into a unit 'Insert Units' for Tempest are independent
  /// I use the term to mean a plugin rack type for TiNa
  /// </summary>
  FXRack = 3
  }

  /// <summary>
  /// used only to decide which part of preset can be applied
  /// </summary>
  public enum PresetUISection
  {
    /// <summary>
    /// Implicit numbering, so the position of every entry sets its number; Dynamics1 is 17 and new
    /// sections must be appended.
    /// </summary>
    None = 0,
    Fader,

    Equaliser,
    EqualiserBands,
    EqualiserFilters,

    Dynamics,
    Compressor,
    Gate,

    DelayTime,
    DelayFilter,

    Flow,
    Panner,
    Input,
    MuteGroupVca,

    Inserts,
    WholePath,

    // Dynamics 1 and 2 - do not deprecate  
    Dynamics1,
    Dynamics2,

    // These are new - required to specify offiical section names in Layered UI patches
    Labels,
    Path,
    VcaGrouping

  };
}
