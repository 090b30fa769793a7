/*
 * Carries an array of dB values and a nested PluginValueEventArgs. GetAsAssignerArgs builds an
 * EQCurveDataValueEventArgs from the dB array and lets the nested args fill the shared members.
 * ConfigureFromAssignerArgs is empty, so nothing is read back from AssignerArgs.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    [ProtoContract]
    public class PluginEQCurveDataValueEventArgs : PluginDataBridge
    {
        [DataMember]
        [ProtoMember(1)]
        float[] m_dBValues;

        public IEnumerable<float> DBValues => m_dBValues; //This will be populated by receiver logic in plugin side as the request for data specifies an actual frequency


        /// <summary>
        /// Created up front so FillAssignerArgsMembers can call into it without a null check.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override void FillAssignerArgsMembers(AssignerArgs toFill)
        {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        public override AssignerArgs GetAsAssignerArgs()
        {
            // The dB array is handed over as it stands, including when it is null.
            EQCurveDataValueEventArgs res = new EQCurveDataValueEventArgs(m_dBValues);

            FillAssignerArgsMembers(res);

            return res;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args)
        { }
    }
}
