using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    [ProtoContract]
    public class PluginEQCurveDataPrepareEventArgs : PluginDataBridge
    {
        [DataMember]
        [ProtoMember(1)]
        public PluginPrepareEventArgs PrepareEventArgs { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public float MinFrequencyHz { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public float MaxFrequencyHz { get; set; }
        [DataMember]
        [ProtoMember(4)]
        public float SuggestedMinDbValue { get; set; }
        [DataMember]
        [ProtoMember(5)]
        public float SuggestedMaxDbValue { get; set; }

        /// <summary>
        /// The result gets both the EQ range values and the members from PrepareEventArgs.
        /// </summary>
        public override AssignerArgs GetAsAssignerArgs()
        {
            EQCurveDataPrepareEventArgs res = new EQCurveDataPrepareEventArgs();

            FillAssignerArgsMembers(res);

            return res;
        }

        /// <summary>
        /// Nothing is read back from the args, so the fields keep their current values.
        /// </summary>
        public override void ConfigureFromAssignerArgs(AssignerArgs args)
        {
            //Stubbed for now: Assume the plugin doesn't query any values
        }

        /// <summary>
        /// The EQ values are set only when toFill is an EQCurveDataPrepareEventArgs. Other types
        /// get only the prepare-args members.
        /// </summary>
        public override void FillAssignerArgsMembers(AssignerArgs toFill)
        {
            //We aren't filling everything in, some values will carry over from the base arg though
            if (toFill is EQCurveDataPrepareEventArgs prepareArgs)
            {
                prepareArgs.MinFrequency = MinFrequencyHz;
                prepareArgs.MaxFrequency = MaxFrequencyHz;
                prepareArgs.SuggestedMinDb = SuggestedMinDbValue;
                prepareArgs.SuggestedMaxDb = SuggestedMaxDbValue;
            }

            // This runs for any type of toFill. If PrepareEventArgs is null, which is its default
            // and is also the result when the field is missing on the wire, the prepare-args
            // members are left unset.
            PrepareEventArgs?.FillAssignerArgsMembers(toFill);
        }
    }
}
