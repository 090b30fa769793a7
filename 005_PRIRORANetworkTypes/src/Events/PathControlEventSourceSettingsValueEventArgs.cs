/*
 * Settings for an event source that acts on path controls: a list of PathControlPathAssignment
 * values naming which path controls respond, and the UserKeyAction to perform. Event tally is
 * passed to the base as false and switch-follows is forwarded, as in the user-key settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Used to store info for each individual action
    /// </summary>
    [DataContract, ProtoContract]
    public class PathControlEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private readonly List<PathControlPathAssignment> m_pathControlPathAssignments;

        [DataMember, ProtoMember(2)] private readonly UserKeyAction m_action;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "PathControlEventSourceSettings"; }
        }

        public List<PathControlPathAssignment> PathControlAssignments
        {
            // Returns the stored list itself. The full constructor keeps the caller's list, so
            // later changes made through either reference are shared.
            get { return m_pathControlPathAssignments; }
        }

        public UserKeyAction Action
        {
            get { return m_action; }
        }

        #endregion

        #region Constructors

        public PathControlEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
            bool state, List<PathControlPathAssignment> pathAssignments, UserKeyAction action,
            bool sourceStatusIsIgnored, bool switchFollowsEventTally)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown,
                sourceStatusIsIgnored, false, switchFollowsEventTally)
        {
            // Stores the given list as is, null included; only the parameterless constructor
            // creates an empty list.
            m_pathControlPathAssignments = pathAssignments;

            m_action = action;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public PathControlEventSourceSettingsValueEventArgs()
        {
            m_pathControlPathAssignments = new List<PathControlPathAssignment>();
        }

        #endregion
    }
}
