using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// EventArgs to use an ordered list of path Ids as its value
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude( 100, typeof( ActionPathListValueEventArgs ) )]
    public class PathListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The list of path Ids
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private readonly List<PathId> m_pathIds;
        
        /// <summary>
        /// The list of path Ids
        /// </summary>
        public List<PathId> PathIds
        {
            get { return m_pathIds; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathListValueEventArgs"/> class
        /// </summary>
        /// <param name="pathIds">The list of path Ids</param>
        public PathListValueEventArgs( IEnumerable<PathId> pathIds )
        {
            // The ids are copied into a new list, so later changes to the source do not affect the
            // event. The source must not be null.
            m_pathIds = pathIds.ToList();
        }

        /// <summary>
        /// Deserialization and default construction start with an empty list, not null.
        /// </summary>
        public PathListValueEventArgs() 
            :this( Enumerable.Empty<PathId>() )
        {            
        }

        public override string ToString()
        {
            // The ids are printed space-separated after the base text.
            return base.ToString() + " " + m_pathIds.AsString( false, true, " " );
        }

        /// <summary>
        /// Encapsulates a regularity and a regular
        /// </summary>
        [DataContract]    
        [ProtoContract]
        public struct PathId
        {
            [DataMember]
            [ProtoMember( 1 )]
            private readonly AssignerRegularity m_regularity;

            [DataMember]
            [ProtoMember( 2 )]
            private readonly int m_regular;

            /// <summary>
            /// Gets the regularity which this path refers to
            /// </summary>
            public AssignerRegularity Regularity
            {
                get { return m_regularity; }
            }

            /// <summary>
            /// Gets the regular number which this path refers to
            /// </summary>
            public int Regular
            {
                get { return m_regular; }
            }

            /// <summary>
            /// PathId is an immutable value pair. Its default value holds the enum's zero
            /// regularity and regular 0.
            /// </summary>
            public PathId( AssignerRegularity regularity, int regular )
            {
                m_regularity = regularity;
                m_regular    = regular;
            }
        }
    }
}
