/*
 * Captures the cue navigator's state as a serializable event payload: current, selected and next
 * cue ids, the full cue list, many bypass flags, group-active states, lock mode and preview ids.
 * The long constructor copies each argument into a field, and the properties return them
 * unchanged. Arrays and lists are kept by reference, not copied. ToString sums up the state by cue
 * count and by the list positions of the current and selected cues.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class CueNavigatorValueEventArgs : AutomationDisplayValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_currentCueId;

        [DataMember]
        [ProtoMember(2)]
        private int m_selectedCueId;

        /// <summary>
        /// Nullable, unlike the current and selected ids, so it can carry no value; the
        /// parameterless constructor leaves it null.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private int? m_nextCueId;

        [DataMember]
        [ProtoMember(4)]
        private bool m_currentHasChanges;

        [DataMember]
        [ProtoMember(5)]
        private List<CueValueEventArgs> m_cueList;

        [DataMember]
        [ProtoMember(6)]
        private bool m_allSkipped;

        [DataMember]
        [ProtoMember(7)]
        private bool m_skipBypass;

        [DataMember]
        [ProtoMember(8)]
        private bool m_bypassTriggerTimes;

        /// <summary>
        /// The array length is whatever the caller supplied; nothing here checks it against any
        /// number of inputs or outputs.
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        private bool[] m_bypassInputActions;

        [DataMember]
        [ProtoMember(10)]
        private bool m_crossfadeBypass;

        [DataMember]
        [ProtoMember(11)]
        private bool m_groupEditBypass;

        [DataMember]
        [ProtoMember(12)]
        private bool[] m_bypassOutputActions;

        [DataMember]
        [ProtoMember(13)]
        private bool m_transitionBypass;

        [DataMember]
        [ProtoMember(14)]
        private bool m_currentCuesGroupActive;

        [DataMember]
        [ProtoMember(15)]
        private List<bool> m_groupActiveStates;

        [DataMember]
        [ProtoMember(16)]
        private bool m_groupEditAll;

        /// <summary>
        /// Tag 17 sits late even though goBypass is the sixth constructor parameter; the tags, not
        /// the constructor order, fix the wire layout, so new fields should take new numbers.
        /// </summary>
        [DataMember]
        [ProtoMember(17)]
        private bool m_goBypass;

        [DataMember]
        [ProtoMember(18)]
        private bool m_sceneIdBypass;

        /// <summary>
        /// Serialized by its enum value; the parameterless constructor leaves it at the default
        /// value 0.
        /// </summary>
        [DataMember]
        [ProtoMember(19)]
        private CueLockMode m_lockMode;

        [DataMember]
        [ProtoMember(20)]
        private int m_previewSelectedCueId;

        [DataMember]
        [ProtoMember(21)]
        private int m_previewActiveCueId;

        [DataMember]
        [ProtoMember(22)]
        private bool m_previewModeActive;

        public CueNavigatorValueEventArgs(
            int currentCueId,
            int selectedCueId,
            int? nextCueId,
            bool currentHasChanges,
            List<CueValueEventArgs> cueList,
            bool goBypass,
            bool allSkipped,
            bool skipBypass,
            bool bypassTriggerTimes,
            bool[] bypassInputActions,
            bool crossfadeBypass,
            bool groupEditBypass,
            bool[] bypassOutputActions,
            bool transitionBypass,
            bool currentCuesGroupActive,
            List<bool> groupActiveStates,
            bool groupEditAll,
            bool sceneIdBypass,
            CueLockMode lockMode,
            int previewSelectedCueId,
            int previewActiveCueId,
            bool previewModeActive
            )
        {
            // cueList, groupActiveStates and both bool arrays are stored as references, so the
            // payload shares them with the caller, and a later change by the caller alters what
            // gets serialized.
            m_currentCueId = currentCueId;
            m_selectedCueId = selectedCueId;
            m_nextCueId = nextCueId;
            m_currentHasChanges = currentHasChanges;
            m_cueList = cueList;
            m_goBypass = goBypass;
            m_allSkipped = allSkipped;
            m_skipBypass = skipBypass;
            m_bypassTriggerTimes = bypassTriggerTimes;
            m_bypassInputActions = bypassInputActions;
            m_crossfadeBypass = crossfadeBypass;
            m_groupEditBypass = groupEditBypass;
            m_bypassOutputActions = bypassOutputActions;
            m_transitionBypass = transitionBypass;
            m_currentCuesGroupActive = currentCuesGroupActive;
            m_groupActiveStates = groupActiveStates;
            m_groupEditAll = groupEditAll;
            m_sceneIdBypass = sceneIdBypass;
            m_lockMode = lockMode;
            m_previewSelectedCueId = previewSelectedCueId;
            m_previewActiveCueId = previewActiveCueId;
            m_previewModeActive = previewModeActive;
        }

        /// <summary>
        /// Only the two lists are created; both bypass action arrays and the next cue id stay null,
        /// the other ids stay 0 and every flag stays false.
        /// </summary>
        public CueNavigatorValueEventArgs()
        {
            m_cueList = new List<CueValueEventArgs>();
            m_groupActiveStates = new List<bool>();
        }

        public int CurrentCueId { get { return m_currentCueId; } }

        public int SelectedCueId { get { return m_selectedCueId; } }

        public int? NextCueId { get { return m_nextCueId; } }

        public bool CurrentHasChanges { get { return m_currentHasChanges; } }

        public List<CueValueEventArgs> CueList { get { return m_cueList; } }

        public bool AllSkipped { get { return m_allSkipped; } }

        public bool SkipBypass { get { return m_skipBypass; } }

        public bool BypassTriggerTimes { get { return m_bypassTriggerTimes; } }

        public bool[] BypassInputActions { get { return m_bypassInputActions; } }

        public bool CrossfadeBypass { get { return m_crossfadeBypass; } }

        public bool GroupEditBypass { get { return m_groupEditBypass; } }

        public bool[] BypassOutputActions { get { return m_bypassOutputActions; } }

        public bool TransitionBypass { get { return m_transitionBypass; } }

        public bool CurrentCuesGroupActive { get { return m_currentCuesGroupActive; } }

        public List<bool> GroupActiveStates { get { return m_groupActiveStates; } }

        public bool GroupEditAll { get { return m_groupEditAll; } }

        public bool GoBypass { get { return m_goBypass; } }

        public bool SceneIdBypass { get { return m_sceneIdBypass; } }

        public CueLockMode LockMode { get { return m_lockMode; } }

        public int PreviewSelectedCueId { get { return m_previewSelectedCueId; } }

        public int PreviewActiveCueId { get { return m_previewActiveCueId; } }

        public bool PreviewModeActive { get { return m_previewModeActive; } }

        /// <summary>
        /// Prints positions within CueList, not the ids themselves: with cues whose UniqueIds are
        /// 7, 9 and 12 and CurrentCueId 9, it writes "Cur Cue: 1", and an id not in the list gives
        /// -1.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.Append(" [");
            builder.Append("No. of Cues:");
            // CueList must not be null here; a null list passed to the constructor makes this
            // Count read throw.
            builder.Append(CueList.Count);
            builder.Append(" Cur Cue: ");
            // FindIndex stops at the first match, so duplicate UniqueIds report the earliest
            // position.
            builder.Append(CueList.FindIndex(a => a.UniqueId == CurrentCueId));
            builder.Append(" Sel Cue: ");
            builder.Append(CueList.FindIndex(a => a.UniqueId == SelectedCueId));
            builder.Append("]");

            return builder.ToString();
        }
    }
}
