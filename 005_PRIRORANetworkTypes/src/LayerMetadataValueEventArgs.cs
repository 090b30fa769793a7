using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Handles value being layer metadata in an event
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class LayerMetadataValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Metdata being sent
        /// </summary>

        [DataMember]
        [ProtoMember( 1 )]
        private List<LayerMetadata> m_metadata;

        /// <summary>
        /// Returns layer metadata 
        /// </summary>
        public List<LayerMetadata> Metdata => m_metadata;

        /// <summary>
        /// Creates layer metadata with the specified list of metadata
        /// </summary>
        /// <param name="metadata">List of metadata to create object with</param>
        public LayerMetadataValueEventArgs( IEnumerable<LayerMetadata> metadata )
        {
            m_metadata = new List<LayerMetadata>( metadata );
        }

        /// <summary>
        /// Creates layer metadata with empty list
        /// </summary>
        public LayerMetadataValueEventArgs()
        {
            m_metadata = new List<LayerMetadata>();
        }
    }
}
