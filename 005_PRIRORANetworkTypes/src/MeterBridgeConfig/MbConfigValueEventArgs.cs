/*
 * Two event-argument types that carry a whole meter bridge configuration or a single bay
 * configuration, each as data-contract and protobuf member 1.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    [DataContract, ProtoContract]
    public class MbConfigValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public MeterBridgeConfiguration MeterConfig { get; set; }

        /// <summary>
        /// Leaves MeterConfig null until it is set or deserialized.
        /// </summary>
        public MbConfigValueEventArgs()
        {
            // Default constructor
        }

        public MbConfigValueEventArgs(MeterBridgeConfiguration config)
        {
            MeterConfig = config;
        }
    }

    [DataContract, ProtoContract]
    public class MbBayConfigValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public BayConfig BayConfig { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MbBayConfigValueEventArgs() : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="config">the new config</param>
        public MbBayConfigValueEventArgs(BayConfig config) : base()
        {
            // Stores the reference as given, so the receiver sees any later changes to the same
            // BayConfig.
            BayConfig = config;
        }
    }
}
