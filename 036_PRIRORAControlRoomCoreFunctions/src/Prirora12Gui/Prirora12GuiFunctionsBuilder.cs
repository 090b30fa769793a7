/*
 * Builds the PRIRORA12 GUI's boolean settings as BoolSettingGenericFunction instances, each
 * static-GUI at regular 0, index 0, stored uncategorised in the PRIRORA12 state table. One method
 * makes a static pair and the other a dynamic group of four. Neither keeps a reference to what it
 * creates, so each setting's effect comes from its own constructor.
 */
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.Prirora12Gui
{
    /// <summary>
    /// Creates the PRIRORA12 GUI settings. Each value is stored in the PRIRORA12 state table
    /// file, so the names act as storage keys.
    /// </summary>
    public static class Prirora12GuiFunctionsBuilder
    {
        private const FileStorageFileId Prirora12FileStorageFileId = FileStorageFileId.PRIRORA12GUI_StateTable;

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("Prirora12GuiFunctionsBuilder", SourceLevels.Information);


        /// <summary>
        /// Creates the transport-bar and page-options visibility settings, both on by default; each
        /// legend array holds a short code and then a longer label.
        /// </summary>
        public static void BuildStaticFunctions()
        {
            new BoolSettingGenericFunction("ShowPrirora12TransportBar", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "STB", "Show Transport Bar" }, true,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);

            new BoolSettingGenericFunction("ShowPrirora12PageOptions", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "SSPO", "Show PRIRORA12 Page Options" }, true,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);
        }

        /// <summary>
        /// Creates the four lower-panel view toggles: analogue inputs and aux masters start on,
        /// while digital inputs and playback returns start off. Each legend array adds a third,
        /// longer description after the short code and label.
        /// </summary>
        public static void BuildDynamicFunctions()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Building functions for the PRIRORA12 Gui.");

            #region Lower Panel Toggle Buttons

            new BoolSettingGenericFunction("AnalogueInputsView", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "AIVE", "Analogue Ins", "Analogue Inputs View Enabled" }, true,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);

            new BoolSettingGenericFunction("DigitalInputsView", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "DIVE", "Digital Ins", "Digital Inputs View Enabled" }, false,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);

            new BoolSettingGenericFunction("PlaybackReturnsView", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "PRVE", "Playback Rtns", "Playback Returns View Enabled" }, false,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);

            new BoolSettingGenericFunction("AuxMastersView", AssignerRegularity.StaticGui, 0, 0,
                                           new[] { "AMVE", "Aux Masters", "Auxiliary Masters View Enabled" }, true,
                                           Prirora12FileStorageFileId, FileStorageCategory.NoCategory);

            #endregion
        }
    }
}
