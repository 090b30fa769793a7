/*
 * Contract for plugin wire types: build a new AssignerArgs, fill a given one, or read values back
 * from one.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    public abstract class PluginDataBridge
    {
        public abstract AssignerArgs GetAsAssignerArgs();

        public abstract void FillAssignerArgsMembers(AssignerArgs toFill);

        public abstract void ConfigureFromAssignerArgs(AssignerArgs args);
    }
}
