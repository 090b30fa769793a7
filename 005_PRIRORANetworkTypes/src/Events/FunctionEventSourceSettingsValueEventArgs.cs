/*
 * Settings for an event source bound to a network function. Rather than holding a
 * NetworkFunctionId object, it stores that id's name, regularity, regular, index and location as
 * separate serialisable fields, and FunctionId rebuilds an id from them on each read. It also
 * carries a display name and an ignore-regular flag, and forwards both the status-ignored and
 * event-tally flags to the base.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Used to store info for each individual action
    /// </summary>
    [DataContract, ProtoContract]
    public class FunctionEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        /// <summary>
        /// Starts empty, so the name is not null when either constructor runs without a function
        /// id.
        /// </summary>
        [DataMember, ProtoMember(1)] private readonly string m_name = "";
        [DataMember, ProtoMember(2)] private readonly AssignerRegularity m_regularity;
        [DataMember, ProtoMember(3)] private readonly int m_regular;
        [DataMember, ProtoMember(4)] private readonly int m_index;
        [DataMember, ProtoMember(5)] private readonly AssignerFunctionLocation m_location;
        [DataMember, ProtoMember(6)] private readonly string m_displayName;
        [DataMember, ProtoMember(7)] private readonly bool m_ignoreRegular;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "FunctionEventSourceSettings"; }
        }

        public NetworkFunctionId FunctionId
        {
            // Each read builds a new NetworkFunctionId from the stored fields, so two reads give
            // separate instances with equal values.
            get { return new NetworkFunctionId(m_name, m_regularity, m_regular, m_index, m_location); }
        }

        public string DisplayName
        {
            get { return m_displayName; }
        }

        public bool IgnoreRegular
        {
            get { return m_ignoreRegular; }
        }

        #endregion

        #region Constructors

        public FunctionEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
            bool state, NetworkFunctionId functionId, string displayName, bool ignoreRegular,
            bool sourceStatusIsIgnored, bool sourceIsEventTally)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown,
                sourceStatusIsIgnored, sourceIsEventTally)
        {
            // With a null functionId the id fields keep their initial values: an empty name, and
            // default regularity, regular, index and location.
            if (null != functionId)
            {
                m_name = functionId.Name;
                m_regularity = functionId.Regularity;
                m_regular = functionId.Regular;
                m_index = functionId.Index;
                m_location = functionId.Location;
            }

            m_displayName = displayName;
            m_ignoreRegular = ignoreRegular;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public FunctionEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
