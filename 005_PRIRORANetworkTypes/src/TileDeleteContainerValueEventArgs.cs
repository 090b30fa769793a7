using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Event args for tile deletingFrom assignments
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TileDeleteContainerValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Tile deletingFrom assignments container
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private TileDeleteContainer m_tileDeleteContainer;

        /// <summary>
        /// Tile delete container for the event argument 
        /// </summary>
        public TileDeleteContainer TileDeleteContainer
        {
            get => m_tileDeleteContainer;
            set => m_tileDeleteContainer = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileDeleteContainerValueEventArgs"/> class with the specified parameters
        /// </summary>
        /// <param name="tileDeleteContainer">The tile delete container to be held by the arg</param>
        public TileDeleteContainerValueEventArgs( TileDeleteContainer tileDeleteContainer )
        {
            m_tileDeleteContainer = tileDeleteContainer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileDeleteContainerValueEventArgs"/> class with a null container
        /// </summary>
        public TileDeleteContainerValueEventArgs()
        {
        }
    }

    /// <summary>
    /// Container for tile deletingFrom assignments
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TileDeleteContainer
    {
        /// <summary>
        /// Layer indecies for the tile deletingFrom
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private List<int> m_layerRegulars;

        /// <summary>
        /// Bank indecies for the tile deletingFrom
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        private List<int> m_bankRegulars;

        /// <summary>
        /// Path indecies for the tile deletingFrom
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        private List<int> m_pathRegulars;

        
        /// <summary>
        /// Layer indecies for the tile deletingFrom container
        /// </summary>
        public List<int> LayerRegulars
        {
            get => m_layerRegulars;
            set => m_layerRegulars = value;
        }

        /// <summary>
        /// Bank indecies for the tile deletingFrom container
        /// </summary>
        public List<int> BankRegulars
        {
            get => m_bankRegulars;
            set => m_bankRegulars = value;
        }

        /// <summary>
        /// Path indecies for the tile deletingFrom container
        /// </summary>
        public List<int> PathRegulars
        {
            get => m_pathRegulars;
            set => m_pathRegulars = value;
        }

        /// <summary>
        /// Constructor that is given each of the indecies
        /// </summary>
        /// <param name="layerRegulars">Layer regulars</param>
        /// <param name="bankRegulars">Bank regulars</param>
        /// <param name="pathRegulars">Path regulars</param>
        public TileDeleteContainer( List<int> layerRegulars, List<int> bankRegulars, List<int> pathRegulars )
        {
            m_layerRegulars = layerRegulars;
            m_bankRegulars = bankRegulars;
            m_pathRegulars = pathRegulars;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TileDeleteContainer()
        {
            m_layerRegulars = new List<int>();
            m_bankRegulars = new List<int>();
            m_pathRegulars = new List<int>();
        }
    }
}
