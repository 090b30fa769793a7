/*
 * Carries stereo meter readings: level, peak and overload flag for each of left and right. Values
 * are fixed by the constructor, and Equals and GetHashCode use all six, so two readings match only
 * when every field does.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class DawStereoMeterValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Parameters go left level, left peak, left overload, then the same for right, which
        /// differs from the member numbering, where both levels come first.
        /// </summary>
        public DawStereoMeterValueEventArgs(int leftMeterLevel, int leftPeakLevel, bool leftOverloadActive, 
            int rightMeterLevel, int rightPeakLevel, bool rightOverloadActive)
        {
            LeftMeterLevel = leftMeterLevel;
            LeftPeakLevel = leftPeakLevel;
            LeftOverloadActive = leftOverloadActive;
            RightMeterLevel = rightMeterLevel;
            RightPeakLevel = rightPeakLevel;
            RightOverloadActive = rightOverloadActive;
        }

        public DawStereoMeterValueEventArgs()
        {
        }

        [ProtoMember(1), DataMember]
        public int LeftMeterLevel { get; private set; }

        [ProtoMember(2), DataMember]
        public int RightMeterLevel { get; private set; }

        [ProtoMember(3), DataMember]
        public int LeftPeakLevel { get; private set; }

        [ProtoMember(4), DataMember]
        public int RightPeakLevel { get; private set; }

        [ProtoMember(5), DataMember]
        public bool LeftOverloadActive { get; private set; }

        [ProtoMember(6), DataMember]
        public bool RightOverloadActive { get; private set; }
        
        /// <summary>
        /// Rejects a different runtime type even when every reading matches, so a subclass never
        /// equals this class.
        /// </summary>
        public bool Equals(DawStereoMeterValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }
               
            return LeftMeterLevel.Equals(other.LeftMeterLevel) && 
                RightMeterLevel.Equals(other.RightMeterLevel) && 
                LeftPeakLevel.Equals(other.LeftPeakLevel) && 
                RightPeakLevel.Equals(other.RightPeakLevel) && 
                LeftOverloadActive.Equals(other.LeftOverloadActive) && 
                RightOverloadActive.Equals(other.RightOverloadActive);
        }

        public override bool Equals(object obj)
        {
            // Shortcut for the same instance; any other object goes through the typed Equals,
            // where a non-matching type becomes null and gives false.
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            return Equals(obj as DawStereoMeterValueEventArgs);
        }

        /// <summary>
        /// Combines the fields by multiplying by 397 and XOR-ing in the next one; unchecked lets
        /// the product wrap on overflow. With left level 1 and right level 2, the first step gives
        /// 397 ^ 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = LeftMeterLevel;
                hashCode = (hashCode * 397) ^ RightMeterLevel;
                hashCode = (hashCode * 397) ^ LeftPeakLevel;
                hashCode = (hashCode * 397) ^ RightPeakLevel;
                hashCode = (hashCode * 397) ^ (LeftOverloadActive ? 1 : 0);
                hashCode = (hashCode * 397) ^ (RightOverloadActive ? 1 : 0);
                return hashCode;
            }
        }
    }
}
