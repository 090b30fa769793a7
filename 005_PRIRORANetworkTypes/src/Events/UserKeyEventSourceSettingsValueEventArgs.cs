/*
 * Settings for a user-key event source, carrying only the UserKeyAction to perform on top of the
 * common source settings, with a fixed settings class name.
 */
using System;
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
    public class UserKeyEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private UserKeyAction m_action;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "UserKeyEventSourceSettings"; }
        }

        public UserKeyAction Action
        {
            get { return m_action; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Event tally is passed as false and switch-follows is forwarded, the same pattern as the
        /// path-control settings, which also carry a UserKeyAction. Creation type is passed as
        /// Unknown.
        /// </summary>
        public UserKeyEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
            bool state, UserKeyAction action, bool sourceStatusIsIgnored, bool switchFollowsEventTally)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown,
                sourceStatusIsIgnored, false, switchFollowsEventTally)
        {
            m_action = action;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public UserKeyEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
