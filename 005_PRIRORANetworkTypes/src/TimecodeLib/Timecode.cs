#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    #region Timecode

    /// <summary>
    /// A specific Timecode value
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class Timecode : IInputActionData, IComparable, IOutputActionData, ICloneable
    {
        #region Class Instance Members
        /// <summary>
        /// All state of the timecode is stored in the frame number.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_frameNumber;
        #endregion

        #region Public Construction

        /// <summary>
        /// Default Contstructor for serialization.
        /// </summary>
        private Timecode() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Timecode" /> class.
        /// </summary>
        public Timecode(CFrameRate frameRate, byte hours, byte minutes, byte seconds, byte frames)
        {
            // Set clips each field to its range, so out-of-range bytes give the nearest valid
            // timecode, not an exception.
            PriroraAssert.Assert(frameRate != null);
            Set(frameRate, hours, minutes, seconds, frames);
        }

        /// <summary>
        /// For setting Timecode are a time value represented as a colon delimited string
        /// Valid formats include
        /// "00:00:00:00"
        /// "0:0:0:0"
        /// </summary>
        /// <param name="frameRate"></param>
        /// <param name="timeAsString"></param>
        public Timecode(CFrameRate frameRate, string timeAsString)
        {
            PriroraAssert.Assert(frameRate != null);

            // Each field must parse as a byte. Convert.ToByte throws on non-numeric text or values
            // above 255, and a null string throws before any check.
            var data = timeAsString.Split(':');

            // Eleven characters is the length of "HH:MM:SS:FF". Single-digit fields such as
            // "0:0:0:0" are accepted, as long as there are exactly four parts.
            if (timeAsString.Length > 11 || data.Length != 4)
            {
                throw new System.ArgumentException("Invalid Timecode format. Time must be colon delimted time of form HH:MM:SS:FF", "timeAsString");
            }

            Set(frameRate,
                Convert.ToByte(data[0], CultureInfo.InvariantCulture),
                Convert.ToByte(data[1], CultureInfo.InvariantCulture),
                Convert.ToByte(data[2], CultureInfo.InvariantCulture),
                Convert.ToByte(data[3], CultureInfo.InvariantCulture));
        }
        #endregion

        /// <summary>
        /// Numbers this instance.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> Numbers
        {
            // Yields a single fixed value whatever the timecode holds.
            get
            {
                yield return 1;
            }
        }

        /// <summary>
        /// The frame count since 00:00:00:00 at the rate used to build this value. It is the only
        /// stored state, so the rate must be known again to turn it back into hours, minutes,
        /// seconds and frames.
        /// </summary>
        public int FrameNumber
        {
            get
            {
                return m_frameNumber;
            }
        }

        #region Public Interface

        /// <summary>
        /// Sets the specified hours.
        /// </summary>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="hours">The hours.</param>
        /// <param name="minutes">The minutes.</param>
        /// <param name="seconds">The seconds.</param>
        /// <param name="frames">The frames.</param>
        public void Set(CFrameRate frameRate, byte hours, byte minutes, byte seconds, byte frames)
        {
            // The name says Set, but nothing is stored here. The stored frame number is written at
            // the end of the ValidateTimecode chain.
            ValidateTimecode(frameRate, hours, minutes, seconds, frames);
        }

        private static byte Clip(byte val, byte limit)
        {
            if (val > limit)
                return limit;
            else
                return val;
        }

        /// <summary>
        /// Validates the timecode and give a new valid time code based on the input
        /// </summary>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="hours">The hours.</param>
        /// <param name="minutes">The minutes.</param>
        /// <param name="seconds">The seconds.</param>
        /// <param name="frames">The frames.</param>
        private void ValidateTimecode(CFrameRate frameRate, byte hours, byte minutes, byte seconds, byte frames)
        {
            hours = Clip(hours, 23);
            minutes = Clip(minutes, 59);
            seconds = Clip(seconds, 59);
            // The highest frame label is one less than the rate. At 25 fps, frames are clipped to
            // 0..24.
            frames = Clip(frames, (byte)(frameRate.FrameRate - 1));

            // Handle the case that would yield negative frame number as specified in the specification.
            if (frameRate.IsDropFrame &&
                (minutes % 10) != 0 && 
                seconds == 0 && 
                frames < frameRate.DropFramesPerMin)
            {
                // This cannot underflow, because minutes % 10 != 0 guarantees minutes is at least
                // 1.
                minutes -= 1;
                seconds = 59;
                frames = (byte)(frameRate.FrameRate -1);
            }

            FrameNumberFromTime(frameRate, hours, minutes, seconds, frames);

        }

        /// <summary>
        /// Calculate from the time inputs to the atomic frame number.
        /// </summary>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="hours">The hours.</param>
        /// <param name="minutes">The minutes.</param>
        /// <param name="seconds">The seconds.</param>
        /// <param name="frames">The frames.</param>
        private void FrameNumberFromTime(CFrameRate frameRate, byte hours, byte minutes, byte seconds, byte frames)
        {
            // The plain count at the nominal rate. Example at 25 fps: 01:00:00:00 gives 25*3600 =
            // 90000.
            m_frameNumber = frameRate.FrameRate * 60 * 60 * hours +
                            frameRate.FrameRate * 60 * minutes +
                            frameRate.FrameRate * seconds +
                            frames;

            if (frameRate.IsDropFrame)
            {
                int dropFrames = frameRate.DropFramesPerMin;
                int totalMins = hours * 60 + minutes;
                // Every minute drops frames except each tenth one. Example: 10 total minutes gives
                // 10 - 1 = 9 dropping minutes, so 9 * DropFramesPerMin frames are taken off.
                int dropMinsExcluded = totalMins - totalMins / 10;
                m_frameNumber = m_frameNumber - dropFrames * dropMinsExcluded;
            }
        }

        /// <summary>
        /// Forwards the one frame.
        /// </summary>
        public void ForwardOneFrame()
        {
            // There is no upper bound or wrap at 24 hours here. The count can pass the largest
            // value that Set can produce.
            m_frameNumber++;
        }

        /// <summary>
        /// Backs the one frame.
        /// </summary>
        public void BackOneFrame()
        {
            // Frame 0 is the floor. Stepping back from it leaves the value unchanged rather than
            // going negative.
            if (m_frameNumber == 0)
                return;

            m_frameNumber--;
        }

        /// <summary>
        /// Tests the equality of objects of the Time type
        /// </summary>
        /// <param name="Object">The Object which to compare</param>
        /// <returns>Boolean indicating result of comparison</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            Timecode Timecode_obj = obj as Timecode;
            if (Timecode_obj == null) return false;
            // Uses the operator == below, so equality depends only on the frame number. The frame
            // rate is not stored, so values built at different rates can compare equal.
            return this == Timecode_obj;
        }

        /// <summary>
        /// Tests the equality of objects of the Time type
        /// </summary>
        /// <param name="Object">The Object which to compare</param>
        /// <returns>Boolean indicating result of comparison</returns>
        public bool Equals(Timecode p)
        {

            // If parameter is null return false:
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return this == p;

        }

        public override int GetHashCode()
        {
            // Hashes the same field that equality compares, so equal timecodes always hash alike.
            return this.FrameNumber.GetHashCode();
        }

        public object Clone()
        {
            // The only field is an int, so a memberwise copy is fully independent of the original.
            return (Timecode)this.MemberwiseClone();
        }

        /// <summary>
        /// Tests the FrameNumber-wise equality of Timecodes objects
        /// </summary>
        /// <param name="a">The Timecode object to compare</param>
        /// <param name="b">The Timecode object to compare</param>
        /// <returns>Boolean indicating result of comparison</returns>
        public static bool operator ==(Timecode a, Timecode b)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.FrameNumber == b.FrameNumber;
        }

        /// <summary>
        /// Tests the inequality of objects of the Time type
        /// </summary>
        /// <param name="a">The Timecode object to compare</param>
        /// <param name="b">The Timecode object to compare</param>
        /// <returns>Boolean indicating result of comparison</returns>
        public static bool operator !=(Timecode a, Timecode b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Implements the operator &gt;=.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator >=(Timecode a, Timecode b)
        {
            // If both are null (or the same instance), return true.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }


            // This is reached only with two non-null, distinct instances, so the operators called
            // here never meet null.
            return ((a == b) || (a > b));
        }

        /// <summary>
        /// Implements the operator &lt;=.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator <=(Timecode a, Timecode b)
        {
            // If both are null (or the same instance), return true.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }


            return ((a == b) || (a < b));
        }

        /// <summary>
        /// Implements the operator &gt;.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator >(Timecode a, Timecode b)
        {
            // If one is null, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Any null operand gives false, so for a null operand both < and > are false, while >=
            // and <= are true only when both are null.
            return (a.FrameNumber > b.FrameNumber);
        }

        /// <summary>
        /// Implements the operator &lt;.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator <(Timecode a, Timecode b)
        {
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return (a.FrameNumber < b.FrameNumber);
        }

        /// <summary>
        /// Compares an object to this Timecode
        /// </summary>
        /// <param name="Object">The Object compare to</param>
        /// <returns>Difference in frames</returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            Timecode otherTimecode = obj as Timecode;
            if (otherTimecode == null)
                return 1; // ie. greater than, the other is smaller

            // Returns the frame difference rather than -1/0/1. This is only a sign test for
            // sorting, and the subtraction could overflow for frame numbers far apart.
            return (this.FrameNumber - otherTimecode.FrameNumber);
        }

        /// <summary>
        /// The caller must pass the same rate the value was built with, because the stored frame
        /// number carries no rate.
        /// </summary>
        public int ToMilliseconds(CFrameRate frameRate)
        {
            TimeFromTimecode time = new TimeFromTimecode(frameRate, this);
            return time.ToMilliseconds();
        }

        /// <summary>
        /// Converts to string using default frame rate
        /// </summary>
        /// <returns>The timecode as a string</returns>
        public override string ToString()
        {
            // This always formats at 25 fps, so a value built at another rate prints a different
            // clock time than the one it was set from.
            TimeFromTimecode t = new TimeFromTimecode(new CFrameRate(eFrameRate.FPS25), this);
            return t.ToString();
        }

        /// <summary>
        /// Converts to string using specified frame rate
        /// </summary>
        /// <returns>The timecode as a string</returns>
        public string ToString(eFrameRate frameRate)
        {
            return new TimeFromTimecode(new CFrameRate(frameRate), this).ToString();
        }
        #endregion

        #region Deserialization Event Receivers

        /// <summary>
        /// This method is called before the deserialization of this class's data
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // Nothing to do currently, but here if needed
        }

        /// <summary>
        /// This method is called after the deserialization of this class's data
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeseriaised(StreamingContext context)
        {
        }

        #endregion
    }

    #endregion
}
