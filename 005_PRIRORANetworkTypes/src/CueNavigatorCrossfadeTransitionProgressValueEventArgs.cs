/*
 * Reports one cue's unique id together with its crossfade and transition progress as a
 * serializable event payload; the constructor sets the three values and the properties only read
 * them.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class CueNavigatorCrossfadeTransitionProgressValueEventArgs : AutomationDisplayValueEventArgs
    {
        /// <summary>
        /// Tags 1 to 3 identify these fields on the protobuf wire; renumbering them stops peers
        /// that use the old numbers from reading them.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_uniqueId;

        [DataMember]
        [ProtoMember(2)]
        private double m_crossfadeProgress;

        [DataMember]
        [ProtoMember(3)]
        private double m_transitionProgress;

        public CueNavigatorCrossfadeTransitionProgressValueEventArgs(int uniqueId, double crossfadeProgress,
            double transitionProgress)
        {
            m_uniqueId = uniqueId;
            m_crossfadeProgress = crossfadeProgress;
            m_transitionProgress = transitionProgress;
        }

        /// <summary>
        /// Leaves the id at 0 and both progress values at 0.0.
        /// </summary>
        public CueNavigatorCrossfadeTransitionProgressValueEventArgs()
        {
        }

        public int UniqueId { get { return m_uniqueId; } }

        public double CrossfadeProgress { get { return m_crossfadeProgress; } }

        public double TransitionProgress { get { return m_transitionProgress; } }
    }
}
