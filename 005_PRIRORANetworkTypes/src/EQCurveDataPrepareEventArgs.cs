using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Prepares a display for an EQ curve: the frequency range the curve spans and the dB range
    /// the plugin suggests showing it in.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EQCurveDataPrepareEventArgs : PrepareEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public float MinFrequency { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public float MaxFrequency { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public float SuggestedMinDb { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public float SuggestedMaxDb { get; set; }

        public override string ToString()
        {
            return base.ToString() + $" Freq={MinFrequency}..{MaxFrequency}Hz Db={SuggestedMinDb}..{SuggestedMaxDb}";
        }
    }
}
