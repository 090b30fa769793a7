/*
 * Carries a sequence number between the plugin and the core as a protobuf message.
 * GetAsAssignerArgs builds a fresh AssignerArgs and fills it, and ConfigureFromAssignerArgs copies
 * the number back.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    [ProtoContract]
    public class PluginAssignerArgs : PluginDataBridge
    {
        [ProtoMember(1)]
        public int SequenceNo = -1;

        public override AssignerArgs GetAsAssignerArgs()
        {
            AssignerArgs res = new AssignerArgs();

            FillAssignerArgsMembers(res);

            return res;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill)
        {
            toFill.SequenceNo = SequenceNo;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args)
        {
            SequenceNo = args.SequenceNo;
        }
    }
}
