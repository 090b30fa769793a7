/*
 * Wraps one AutomationActionType as a ValueEventArgs payload that DataContract and protobuf-net
 * carry under the name ActionType and tag 1, and ToString gives a readable line naming the action.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class AutomationActionEventArgs : ValueEventArgs
    {
        [DataMember(Name = "ActionType")]
        [ProtoMember(1)]
        public AutomationActionType ActionType { get; set; }

        public AutomationActionEventArgs()
        {
        }

        public AutomationActionEventArgs(AutomationActionType actionType)
        {
            ActionType = actionType;
        }

        public override string ToString()
        {
            return string.Format("Automation Action [AutomationActionType {0}]", ActionType);
        }
    }
}
