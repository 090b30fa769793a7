/*
 * Event payload for one cue: its unique id, its input actions keyed by their position in the
 * source list, and an array of routing uids.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class InputActionsListValueEventArgs : ValueEventArgs
    {
        public const int UnconfiguredRoutingUid = -1;

        [DataMember, ProtoMember(1)] private int m_cueUniqueId;
        [DataMember, ProtoMember(2)] private Dictionary<int, InputActionEventArgs> m_inputActions;
        [DataMember, ProtoMember(3)] private readonly int[] m_routingUids;

        public InputActionsListValueEventArgs(int cueUniqueId, List<InputActionEventArgs> inputActions, int[] routingUids)
        {
            m_cueUniqueId = cueUniqueId;
            m_inputActions = new Dictionary<int, InputActionEventArgs>();
            // Null entries are skipped but the index still advances, so [a, null, b] becomes {0:
            // a, 2: b}; keys keep each action's original position and can have gaps. inputActions
            // must be non-null.
            for (int index = 0; index < inputActions.Count; index++)
            {
                var inputAction = inputActions[index];
                if (inputAction != null)
                {
                    m_inputActions.Add(index, inputAction);
                }
            }

            // The array is stored by reference, and RoutingUids returns it unchanged.
            m_routingUids = routingUids;
        }

        /// <summary>
        /// Gives an empty dictionary and an empty array, so neither property is null on a fresh
        /// instance.
        /// </summary>
        public InputActionsListValueEventArgs()
        {
            m_inputActions = new Dictionary<int, InputActionEventArgs>();
            m_routingUids = new int[] { };
        }

        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        public Dictionary<int, InputActionEventArgs> InputActions
        {
            get { return m_inputActions; }
        }

        public int[] RoutingUids
        {
            get { return m_routingUids; }
        }
    }
}
