using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Empty event arguments class for ResetAllPanels events on the network.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ResetValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.ResetValueEventArgs"/> class with
        /// the base constructor
        /// </summary>
        public ResetValueEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.ResetValueEventArgs"/> class with
        /// the given surface id
        /// </summary>
        /// <param name="surfaceId">surface id of device to reset</param>
        public ResetValueEventArgs( short surfaceId )
            : base()
        {
            // SurfaceId is inherited from ValueEventArgs. No other data is sent, so the surface id
            // is the entire payload.
            SurfaceId = surfaceId;
        }

    }

}
