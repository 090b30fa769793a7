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

        // Used by 017: the file of a regularity with no file registered.
        UserConsole = 4,

        // Used by 031: the hibernation times, and the screen saver settings of the whole system.
        PersistentFile = 5,
        SystemPlusCentral = 6,

        // Used by 038 and 040: each device's generic functions file.
        Nucleus = NucleusX,
        NucleusGenericFunctions = NucleusX,
        PluginControllerGenericFunctions = PluginController,
        Prirora12GenericFunctions = Prirora12,
        MidiCcGenericFunctions = 7,
        Uf1GenericFunctions = 8
    }
}
