namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// The PluginAssignerFunctionRequest is a class that is used for communication between
    /// the plugin and the control room core. This message is used of any assigning related
    /// request.
    /// Note: This class template should be copied to the project which should receive it (if it does not already exist).
    /// </summary>
    [ProtoContract]
    public class PluginAssignerFunctionRequest
    {
        /// <summary>
        /// Gets or sets the assigner function type.
        /// </summary>
        [ProtoMember(1)]
        public PluginAssignerFunctionType AssignerFunctionType { get; set; }
        /// <summary>
        /// Gets or sets the assigner function identifier.
        /// </summary>
        [ProtoMember(2)]
        public string AssignerFunctionIdentifier { get; set; }
    }
   
}
