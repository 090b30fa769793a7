/*
 * Carries one event destination's settings with three extra values: a regularity, an integer and
 * an inverted flag. Both the DataContract and protobuf attributes cover these fields. The shared
 * routing ids, enabled flag and state are passed to the base type.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class AfvEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly AssignerRegularity m_regularity;
        [DataMember]
        [ProtoMember(2)]
        private readonly int m_regular;
        [DataMember]
        [ProtoMember(3)]
        private bool m_inverted;

        /// <summary>
        /// Returns a fixed settings class name instead of one derived from the type name, so
        /// renaming this class does not change the value.
        /// </summary>
        public override string SettingsClassName => "AfvEventDestinationSettings";

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;
        
        public bool Inverted => m_inverted;

        /// <summary>
        /// Passes ModuleCreationType.Unknown to the base for every instance built here.
        /// </summary>
        public AfvEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state, AssignerRegularity regularity, int regular, bool inverted) : base(eventRoutingId, destinationRoutingId, isEnabled, state, ModuleCreationType.Unknown)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_inverted = inverted;
        } // end public constructor

        public AfvEventDestinationSettingsValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

    } // end class AfvEventDestinationSettingsValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
