/*
 * Describes one cue as a serializable payload: skip and lock flags, number and ids, trigger time,
 * scene name, crossfade and auto-transition times, group, notes, and its input and output actions.
 * The constructor takes the actions as arrays and turns each array into a dictionary keyed by
 * array position, dropping null slots. The wire form therefore carries only the filled slots while
 * keeping their positions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class CueValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The protobuf tags follow the field declaration order, which differs from the
        /// constructor's parameter order; the tags, not either order, define the wire layout.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_skip;

        [DataMember]
        [ProtoMember(2)]
        private TimecodeInputActionEventArgs m_triggerTime;

        /// <summary>
        /// Keyed by the slot index from the constructor's array, so the keys can be sparse, for
        /// example 0 and 2 with no 1.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private Dictionary<int, InputActionEventArgs> m_inputActions;

        [DataMember]
        [ProtoMember(4)]
        private Dictionary<int, OutputActionLib.OutputActionEventArgs> m_outputActions;

        [DataMember]
        [ProtoMember(5)]
        private string m_cueNumber;

        [DataMember]
        [ProtoMember(6)]
        private int m_uniqueId;

        [DataMember]
        [ProtoMember(7)]
        private int m_routingId;

        [DataMember]
        [ProtoMember(8)]
        private string m_sceneName;

        [DataMember]
        [ProtoMember(9)]
        private double m_crossfadeTime;

        [DataMember]
        [ProtoMember(10)]
        private Timecode m_autoTransitionTime;

        [DataMember]
        [ProtoMember(11)]
        private CueGroupId m_groupId;

        [DataMember]
        [ProtoMember(12)]
        private string m_notes;

        [DataMember]
        [ProtoMember(13)]
        private bool m_locked;

        public CueValueEventArgs(
            bool skip,
            string cueNumber,
            int uniqueId,
            int routingId,
            TimecodeInputActionEventArgs triggerTime,
            InputActionEventArgs[] inputActions,
            OutputActionLib.OutputActionEventArgs[] outputActions,
            string sceneName,
            double crossfadeTime,
            Timecode autoTransitionTime,
            CueGroupId groupId,
            string notes,
            bool locked
        )
        {
            m_skip = skip;
            m_triggerTime = triggerTime;
            m_cueNumber = cueNumber;
            // Precondition: inputActions and outputActions must not be null, since reading Length
            // on a null array throws NullReferenceException.
            m_inputActions = new Dictionary<int, InputActionEventArgs>();

            // Example: inputActions [a, null, c] gives {0: a, 2: c}; each index is unique, so Add
            // can never meet a duplicate key.
            for (int i = 0; i < inputActions.Length; i++)
            {
                InputActionEventArgs value = inputActions[i];
                if (value != null)
                {
                    m_inputActions.Add(i, value);
                }
            }

            m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();

            for (int i = 0; i < outputActions.Length; i++)
            {
                OutputActionLib.OutputActionEventArgs value = outputActions[i];
                if (value != null)
                {
                    m_outputActions.Add(i, value);
                }
            }
            m_uniqueId = uniqueId;
            m_routingId = routingId;
            m_sceneName = sceneName;
            m_crossfadeTime = crossfadeTime;
            m_autoTransitionTime = autoTransitionTime;
            m_groupId = groupId;
            m_notes = notes;
            m_locked = locked;
        }

        /// <summary>
        /// Starts both action dictionaries empty, so InputActions and OutputActions are not null;
        /// the strings and the trigger time stay null, and the numbers stay 0.
        /// </summary>
        public CueValueEventArgs()
        {
            m_inputActions = new Dictionary<int,InputActionEventArgs>();
            m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();
        }

        public bool Skip { get { return m_skip; } }

        public TimecodeInputActionEventArgs TriggerTime { get { return m_triggerTime; } }

        public Dictionary<int, InputActionEventArgs> InputActions { get { return m_inputActions; } }

        public Dictionary<int, OutputActionLib.OutputActionEventArgs> OutputActions { get { return m_outputActions; } }

        public String CueNumber { get { return m_cueNumber; } }

        public int UniqueId { get { return m_uniqueId; } }

        public int RoutingId { get { return m_routingId; } }

        public String SceneName { get { return m_sceneName; } }

        public double CrossfadeTime { get { return m_crossfadeTime; } }

        public Timecode AutoTransitionTime { get { return m_autoTransitionTime; } }

        public CueGroupId GroupId { get { return m_groupId; } }

        public String Notes { get { return m_notes; } }

        public bool Locked { get { return m_locked; } }
    }

}
