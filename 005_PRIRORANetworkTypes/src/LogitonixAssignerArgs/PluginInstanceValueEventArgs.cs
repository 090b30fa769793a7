/*
 * Reports one plugin instance, with its regularity and regular, host, instantiation time, wrapper
 * type and code version, as a ValueEventArgs payload that both DataContract and protobuf-net
 * carry.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.Enums.DawControl;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class PluginInstanceValueEventArgs : ValueEventArgs
    {
        [DataMember(Name = "Regularity")]
        [ProtoMember(1)]
        public AssignerRegularity Regularity { get; set; }

        [DataMember(Name = "Regular")]
        [ProtoMember(2)]
        public int Regular { get; set; }

        /// <summary>
        /// Protobuf tags here jump from 2 to 4; each tag must stay the same on both ends for
        /// senders and receivers to read each other's messages.
        /// </summary>
        [DataMember(Name = "Host")]
        [ProtoMember(4)]
        public PluginHost Host { get; set; }

        [DataMember(Name = "InstantiationTime")]
        [ProtoMember(5)]
        public long InstantiationTime { get; set; }

        /// <summary>
        /// A DataMember without a Name uses the property name as its contract name.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public PluginWrapperType HostWrapper { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public long PluginCodeVersion { get; set; }

        public PluginInstanceValueEventArgs()
        {
        }

        public PluginInstanceValueEventArgs(AssignerRegularity regularity, int regular, PluginHost host, long instantiationTime,
            PluginWrapperType wrapperType, long codeVersion)
        {
            Regularity = regularity;
            Regular = regular;
            Host = host;
            InstantiationTime = instantiationTime;
            HostWrapper = wrapperType;
            PluginCodeVersion = codeVersion;
        }

        /// <summary>
        /// Builds a fresh RegularAndRegularity from the two properties on every read, so a change
        /// to Regularity or Regular shows up in the next read.
        /// </summary>
        public RegularAndRegularity RegularAndRegularity => new RegularAndRegularity(Regularity, Regular);

        public override string ToString()
        {
            return string.Format("Plugin Instance [Regularity {0}], [Regular {1}], [Host DAW {2}], [Instantiation time {3}] [Wrapper {4}] [Version {5}]",
                Regularity, Regular, Host, InstantiationTime, HostWrapper, PluginCodeVersion);
        }
    }
}
