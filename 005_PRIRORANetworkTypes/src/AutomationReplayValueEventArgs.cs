/*
 * Payload whose only data is the inherited SurfaceId, which the second constructor sets from a
 * short id.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract, ProtoContract]
	public class AutomationReplayValueEventArgs : ValueEventArgs
    {
	    public AutomationReplayValueEventArgs()
	    {
	    }

		public AutomationReplayValueEventArgs(short surfaceId)
		{
			SurfaceId = surfaceId;
		}
    }
}
