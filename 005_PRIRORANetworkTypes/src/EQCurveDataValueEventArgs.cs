using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The dB values of an EQ curve, one per frequency point of the display. The array may be
    /// null when the plugin sent none.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EQCurveDataValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public float[] DbValues { get; private set; }

        public EQCurveDataValueEventArgs(float[] dbValues)
        {
            DbValues = dbValues;
        }

        public EQCurveDataValueEventArgs()
        {
        }

        public override object Clone()
        {
            var clone = (EQCurveDataValueEventArgs)base.Clone();
            clone.DbValues = (float[])DbValues?.Clone();
            return clone;
        }

        public override string ToString()
        {
            return base.ToString() + $" Points={DbValues?.Length ?? 0}";
        }
    }
}
