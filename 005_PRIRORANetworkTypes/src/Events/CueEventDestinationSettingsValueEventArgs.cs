/*
 * Carries one event destination's settings plus a cue id and an input action index. The routing
 * ids, enabled flag and state are held by the base type, and both serialisers read the same tagged
 * fields.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class CueEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        /// <summary>
        /// Protobuf tags 1 and 2 are numbered within this type's own fields, so they must stay
        /// fixed once data has been exchanged.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_cueUniqueId;
        
        [DataMember]
        [ProtoMember(2)]
        private int m_inputActionIndex;

        public override string SettingsClassName => "CueEventDestinationSettings";

        public int CueUniqueId => m_cueUniqueId;
        
        public int InputActionIndex => m_inputActionIndex;

        /// <summary>
        /// The base always receives ModuleCreationType.Unknown from this constructor.
        /// </summary>
        public CueEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state, int cueUniqueId, int inputActionIndex) : base(eventRoutingId, destinationRoutingId, isEnabled, state, ModuleCreationType.Unknown)
        {
            m_cueUniqueId = cueUniqueId;
            m_inputActionIndex = inputActionIndex;
        } // end public constructor

        public CueEventDestinationSettingsValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

    } // end class CueEventDestinationSettingsValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
