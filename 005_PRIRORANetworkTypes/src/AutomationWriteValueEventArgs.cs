/*
 * Payload carrying just the inherited SurfaceId; the empty constructor leaves it at its default
 * for deserialization.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract, ProtoContract]
    public class AutomationWriteValueEventArgs : ValueEventArgs
    {
	    public AutomationWriteValueEventArgs()
	    {
	    }

		public AutomationWriteValueEventArgs(short surfaceId)
	    {
		    SurfaceId = surfaceId;
	    }
	}
}
