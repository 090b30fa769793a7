/*
 * Bundles a scene filter payload with per-regularity protect-enabled flags as a serializable event
 * payload. The flags form a nested dictionary from AssignerRegularity to an inner map of int key
 * to bool, stored exactly as passed in.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ProtectFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private SceneFilterValueEventArgs m_sceneFilterValueEventArgs;

        [DataMember]
        [ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<int, bool>> m_protectEnabledStates;

        public ProtectFilterValueEventArgs(SceneFilterValueEventArgs sceneFilterValueEventArgs, Dictionary<AssignerRegularity, Dictionary<int, bool>> protectEnabledStates)
        {
            m_sceneFilterValueEventArgs = sceneFilterValueEventArgs;
            m_protectEnabledStates = protectEnabledStates;
        }

        /// <summary>
        /// Cannot be called from outside the class; it creates an empty outer dictionary but leaves
        /// the scene filter payload null.
        /// </summary>
        private ProtectFilterValueEventArgs()
        {
            m_protectEnabledStates = new Dictionary<AssignerRegularity, Dictionary<int,bool>>();
        }

        public SceneFilterValueEventArgs SceneFilterValueEventArgs { get { return m_sceneFilterValueEventArgs; } }

        public Dictionary<AssignerRegularity, Dictionary<int, bool>> ProtectEnabledStates { get { return m_protectEnabledStates; } }
    }
}
