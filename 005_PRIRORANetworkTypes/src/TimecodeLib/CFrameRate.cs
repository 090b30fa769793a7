/*
 * Represents a timecode frame rate of 24, 25 or 30 frames per second, with or without drop frame,
 * and precomputes frames per day and frames dropped per minute for timecode arithmetic. Both value
 * constructors end in CalcVariables, which fills those two derived fields from the rate and the
 * flag. Equality, hashing and the operators look only at the rate and the drop flag. AsDouble
 * turns a drop-frame rate into its value divided by 1.001.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class CFrameRate : ICloneable
    {
        /// <summary>
        /// Built through the enum constructor, which never reads this field, so its initialization
        /// doesn't depend on itself; the value is 25 fps without drop frame.
        /// </summary>
        public static readonly CFrameRate DefaultFrameRate = new CFrameRate(eFrameRate.FPS25);

        [DataMember][ProtoMember(1)]
        private readonly int m_frameRate;

        [DataMember][ProtoMember(2)]
        private readonly bool m_isDropFrame;

        /// <summary>
        /// Derived in CalcVariables but also serialized, along with the drop count below.
        /// </summary>
        [DataMember][ProtoMember(3)]
        private int m_framesPerDay;

        [DataMember][ProtoMember(4)]
        private int m_dropFramesPerMin;


        /// <summary>
        /// Any rate other than 24, 25 or 30 is replaced by the default, and the caller's drop flag
        /// is replaced as well: new CFrameRate(60, true) gives 25 non-drop.
        /// </summary>
        public CFrameRate(int frameRate, bool isDropFrame)
        {
            m_frameRate = frameRate;
            m_isDropFrame = isDropFrame;

            switch (m_frameRate)
            {
                case 24:
                case 25:
                case 30:
                    break;
                default:
                    m_frameRate = DefaultFrameRate.FrameRate;
                    m_isDropFrame = DefaultFrameRate.IsDropFrame;
                    break;
            }
            CalcVariables();
        }

        /// <summary>
        /// Accepts exactly one rate flag; None or combined flags such as Standard throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CFrameRate(eFrameRate frameRate)
        {
            switch (frameRate)
            {
                case eFrameRate.FPS24:
                    m_frameRate = 24;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS25:
                    m_frameRate = 25;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS30:
                    m_frameRate = 30;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS24df:
                    m_frameRate = 24;
                    m_isDropFrame = true;
                    break;
                case eFrameRate.FPS25df:
                    m_frameRate = 25;
                    m_isDropFrame = true;
                    break;
                case eFrameRate.FPS30df:
                    m_frameRate = 30;
                    m_isDropFrame = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("frameRate");
            }
            CalcVariables();
        }

        /// <summary>
        /// Leaves every field at its default: rate 0, no drop frame, zero counts.
        /// </summary>
        public CFrameRate()
        {   
        }

        public int FrameRate
        {
            get { return m_frameRate; }
        }

        public bool IsDropFrame
        {
            get { return m_isDropFrame; }
        }

        public int FramesPerDay
        {
            get { return m_framesPerDay; }
            private set { m_framesPerDay = value; }
        }

        public int DropFramesPerMin
        {
            get { return m_dropFramesPerMin; }
            private set { m_dropFramesPerMin = value; }
        }

        /// <summary>
        /// Drop-frame rates are divided by 1.001, so 30 DF gives about 29.97 and 24 DF about
        /// 23.976.
        /// </summary>
        public double AsDouble()
        {
            if (!m_isDropFrame)
            {
                return m_frameRate;
            }
            return m_frameRate/1.001;
        }

        /// <summary>
        /// Any rate outside 24, 25 and 30, such as the 0 left by the parameterless constructor,
        /// maps to FPS25.
        /// </summary>
        public eFrameRate ToEnum()
        {
            switch (FrameRate)
            {
                case 24:
                    return IsDropFrame ? eFrameRate.FPS24df : eFrameRate.FPS24;
                case 25:
                    return IsDropFrame ? eFrameRate.FPS25df : eFrameRate.FPS25;
                case 30:
                    return IsDropFrame ? eFrameRate.FPS30df : eFrameRate.FPS30;
                default:
                    return eFrameRate.FPS25;
            }
        }

        private void CalcVariables()
        {
            // Non-drop 25 fps gives 25*86400 = 2,160,000 frames per day.
            FramesPerDay = FrameRate * 60 * 60 * 24;

            if (IsDropFrame)
            {
                // Rounds to 2 for each of 24, 25 and 30 (30*0.066666 = 1.99998). The day total
                // then loses drop*1296 frames because 24*6*9 = 1296, so for 30 DF it is 2,592,000
                // - 2,592 = 2,589,408.
                DropFramesPerMin = (int)Math.Round(FrameRate * 0.066666);
                FramesPerDay -= DropFramesPerMin * 24 * 6 * 9;
            }
        }

        public override string ToString()
        {
            // Gives, for example, "30 DF" or "25".
            return FrameRate + (IsDropFrame ? " DF" : "");
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            var compareWith = obj as CFrameRate;
            if (ReferenceEquals(compareWith, null))
            {
                return false;
            }
            // Uses the overloaded == below, which compares the rate and the drop flag, not
            // references.
            return this == compareWith;
        }

        public bool Equals(CFrameRate p)
        {
            return (this == p);
        }

        /// <summary>
        /// Equal instances share the rate and the flag and so the same AsDouble, which keeps the
        /// hash consistent with ==.
        /// </summary>
        public override int GetHashCode()
        {
            return AsDouble().GetHashCode();
        }

        /// <summary>
        /// All fields are value types, so the shallow copy shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// ReferenceEquals avoids recursing into this operator; two nulls are equal, while a single
        /// null is not.
        /// </summary>
        public static bool operator ==(CFrameRate a, CFrameRate b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return (a.FrameRate == b.FrameRate && a.IsDropFrame == b.IsDropFrame);
        }

        public static bool operator !=(CFrameRate a, CFrameRate b)
        {
            return !(a == b);
        }
    }
}
