/*
 * Payload with no fields of its own, marked for data-contract and protobuf serialization.
 */
using System.Runtime.Serialization;
using ProtoBuf;
namespace PRIRORA.NetworkTypes
{
	[DataContract, ProtoContract]
	public class AutomationReleaseValueEventArgs : ValueEventArgs
    {
	    public AutomationReleaseValueEventArgs()
	    {
	    }
	}
}
