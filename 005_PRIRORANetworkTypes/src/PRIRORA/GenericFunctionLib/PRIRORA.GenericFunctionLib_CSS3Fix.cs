using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// An enum representing the physical thing a file is associated with.
    /// </summary>
    public enum FileStorageFileId
    {
        /// <summary>
        /// Unknown physical addressing
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plugin controller file to assign to all nuc x surfaces
        /// </summary>
        NucleusX = 1,

        /// <summary>
        /// Plugin controller instance addressable layout files.
        /// </summary>
        PluginController = 2,

        /// <summary>
        /// PRIRORA12 device or template layout.
        /// </summary>
        Prirora12 =3,

        // Names the later parts (017 to 041) use. UserConsole is the file of the console settings
        // (017's default file); the five product files of 038 ControlRoomSettings are NucleusX,
        // PluginController, PRIRORA12 and the new MIDI CC and UF1 files; other names are Unknown.

        /// <summary> File of a regularity with no file registered (017 MementoFileStorageFileIdMap). </summary>
        UserConsole = 4,
        /// <summary> MIDI CC settings file (038 ControlRoomSettings: "MidiCcProfileSettings", "MidiCc Settings"). </summary>
        MidiCcGenericFunctions = 7,
        /// <summary> UF1 settings file (038 ControlRoomSettings: "Uf1ProfilesSettings", "UF1 Settings"). </summary>
        Uf1GenericFunctions = 8,

        NucleusGenericFunctions = NucleusX,
        LayoutsAndTilesConfigFile = NucleusX,
        Nucleus = NucleusX,
        PluginControllerGenericFunctions = PluginController,
        SerialisableParams = PluginController,
        ControlRoomState = PluginController,
        // Used by 040: the control room's hibernation (031 HibernationFunctions) and screen saver
        // (031 TileScreenSaverFunctions) settings are kept in its state file with the plugin mixer
        // page settings, which 040 registers and restores.
        PersistentFile = PluginController,
        SystemPlusCentral = PluginController,
        Prirora12GenericFunctions = Prirora12,
        PRIRORA12GUI_StateTable = Prirora12,
        DesignParameters = Prirora12,
        UF1FunctionsFile = Uf1GenericFunctions,
        State = MidiCcGenericFunctions,
        General = Unknown,
        DawFaderSelectChanRangeState = Unknown,
    }
}
