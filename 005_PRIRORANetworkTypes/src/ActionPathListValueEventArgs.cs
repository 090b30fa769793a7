using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

// ReSharper disable InheritdocConsiderUsage

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// EventArgs to use a regularity and regular as its value along with an action
    /// </summary>
    [DataContract]
    [ProtoContract]
    // ReSharper disable once UnusedMember.Global
    public class ActionPathListValueEventArgs : PathListValueEventArgs
    {
        /// <summary>
        /// Describes how this list of paths should be incorporated on the consuming class 
        /// </summary>
        public enum ValueAction
        {
            /// <summary>
            /// The new list should replace the current list
            /// </summary>
            Replace = 0,
            /// <summary>
            /// The path ids should be added to the current list, and duplicated should be removed
            /// </summary>
            Add     = 1,
            /// <summary>
            /// Any path Ids in the list should be removed from the current list
            /// </summary>
            Remove  = 2
        }

        /// <summary>
        /// The action which should be taken on the consuming class when value events are received
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private readonly ValueAction m_pathAction;

        /// <summary>
        /// The action which should be taken on the consuming class when value events are received
        /// </summary>
        public ValueAction PathAction
        {
            get { return m_pathAction; }
        }

        /// <summary>
        /// Creates an instance of the ActionPathListValueEventArgs
        /// </summary>
        /// <param name="pathAction">The action which should be taken on the consuming class when value events are received</param>
        /// <param name="pathIds">The list of path Ids associated with this event</param>
        public ActionPathListValueEventArgs( ValueAction pathAction, IEnumerable<PathId> pathIds ) : base( pathIds )
        {
            m_pathAction = pathAction;
        }

        /// <summary>
        /// Replace with an empty list is the default, so an empty default event clears the
        /// consumer's list.
        /// </summary>
        public ActionPathListValueEventArgs()
            :this( ValueAction.Replace, new PathId[0] )
        {
        }

        public override string ToString()
        {
            // The action is appended after the base's path listing.
            return base.ToString() + " " + m_pathAction;
        }
    }
}
