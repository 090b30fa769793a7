namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    /// <summary>
    /// The PluginConfigMessage is a class that represents a plugin configuration.
    /// This class contains the relevant properties to create consistently communicate
    /// plugins to the ControlRoom Core via JSON or Uptobuf.
    /// </summary>
    [ProtoContract]
    public class PluginConfigMessage
    {
        /// <summary>
        /// Gets or sets the type of this plugin instance.
        /// </summary>
        /// <value>The plugin.</value>
        [DataMember]
        [ProtoMember(1)]
        public PluginType PluginType { get; set; }

        /// <summary>
        /// Gets or sets the instantiation time.
        /// This may be used when plugins are comming and going during a session to avoid
        /// race conditions where a plugin comes and goes in immediate succession.
        /// </summary>
        /// <value>The instantiation time.</value>
        [DataMember]
        [ProtoMember(2)]
        public long InstantiationTime { get; set; }

        /// <summary>
        /// Gets or sets the daw.
        /// </summary>
        /// <value>The daw.</value>
        [DataMember]
        [ProtoMember(3)]
        public NetworkTypes.Enums.DawControl.PluginHost Daw { get; set; }

        /// <summary>
        /// Gets or sets the plugin code version.
        /// </summary>
        /// <value>The plugin code version.</value>
        [DataMember]
        [ProtoMember(4)]
        public long PluginCodeVersion { get; set; }

        /// <summary>
        /// Gets or sets the type of the host.
        /// </summary>
        /// <value>The type of the host.</value>
        [DataMember]
        [ProtoMember(5)]
        public NetworkTypes.Enums.DawControl.PluginWrapperType HostType { get; set; }

        /// <summary>
        /// Gets or sets the plugin version number which is displayed in the plugin GUI.
        /// </summary>
        /// <value>The plugin version number.</value>
        [DataMember]
        [ProtoMember(6)]
        public string PluginVersionNumber { get; set; }

        /// <summary>
        /// Gets or sets the target view model version.
        /// </summary>
        /// <value>The target view model version.</value>
        [DataMember]
        [ProtoMember(7)]
        public ushort TargetViewModelVersion { get; set;}
    }
}
