using System.ComponentModel;

namespace PRIRORA.NetworkTypes.Enums.DawControl
{
    /// <summary>
    /// NotSet is 0 and is shown as "None". GenericDawHost covers hosts that aren't listed. Append
    /// new hosts after the existing ones so their numbers don't shift.
    /// </summary>
    public enum PluginHost
    {
        [Description("None")]
        NotSet = 0,
        [Description("Pro Tools")]
        ProTools,
        [Description("Logic Pro")]
        LogicPro,
        [Description("Cubase")]
        Cubase,
        [Description("Live")]
        AbletonLive,
        [Description("Studio One")]
        StudioOne,
        [Description("Bitwig")]
        BitwigStudio,
        [Description("Reason")]
        Reason,
        [Description("REAPER")]
        Reaper,
        [Description("FL Studio")]
        FruityLoops,
        [Description("Cakewalk")]
        Cakewalk,
        [Description("DP")]
        DigitalPerformer,
        [Description("Ardour")]
        Ardour,
        [Description("DAW Host")]
        GenericDawHost,

        // Names the later parts (016) use; plugin host formats name the DAW that hosts them.

        /// <summary> Host of the meter plugin, whose track name is known (016 ConnectedDawPluginStore). </summary>
        [Description("Metering")]
        Metering = 14,

        [Description("Pro Tools")] AAX = ProTools,
        [Description("Pro Tools")] Avid_ProTools = ProTools,
        [Description("Pro Tools")] NativeAaxProHost = ProTools,
        [Description("Pro Tools")] Mmc = ProTools,
        [Description("Cubase")] VST3 = Cubase,
        [Description("Logic Pro")] AUHostV2 = LogicPro,
        [Description("None")] Unknown = NotSet,
        [Description("None")] None = NotSet,
        [Description("None")] PluginHostNotSet = NotSet,
        [Description("DAW Host")] AnyHost = GenericDawHost,
    }

    /// <summary>
    /// Unknown is 0, so the channel format must be set before it reads as Mono or Stereo.
    /// </summary>
    public enum PluginWrapperFormat
    {
        Unknown = 0,
        Mono,
        Stereo,

        // Formats the later parts (016) use.

        /// <summary> Mono output taken from a 6-bus host (016 SessionDataManager). </summary>
        MonoFrom6Bus = 3,
        /// <summary> Wrapper hosting no plugin (016). </summary>
        HostedNoPlugin = 4,
    }

    /// <summary>
    /// HostNotSet is 0 and is shown as "Unset".
    /// </summary>
    public enum PluginWrapperType
    {
        [Description("Unset")]
        HostNotSet = 0,
        [Description("VST 2")]
        HostVst2,
        [Description("VST 3")]
        HostVst3,
        [Description("AAX")]
        HostAax,
        [Description("AU")]
        HostAu,

        // Names the later parts (016) use for the written wrapper types.

        [Description("AAX")] HostedWrapped = HostAax,
        [Description("AU")] NativeAu3Appex = HostAu,
        [Description("VST 3")] Vst3 = HostVst3,
    }
}
