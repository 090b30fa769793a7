/*
 * Reports a test harness measurement reading as a serializable value event: a real value plus a
 * status of idle, in progress or ready.
 */
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TestHarnessArgs
{
    [DataContract]
    [ProtoContract]
    public class TestHarnessDscopeReadingValueEventArgs:ValueEventArgs
    {
        #region Enumerations

        public enum DscopeReadingStatus
        {
            ReadingIdle,
            ReadingInProgress,
            ReadingReady
        }

        #endregion


        #region Properties

        [DataMember]
        [ProtoMember(1)]
        public DscopeReadingStatus ReadStatus { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public double RealValue { get; private set; }

        #endregion


        #region Construction

        /// <summary>
        /// readStatus defaults to ReadingIdle, so a caller that passes only a value reports an idle
        /// reading.
        /// </summary>
        public TestHarnessDscopeReadingValueEventArgs(double realValue, DscopeReadingStatus readStatus = DscopeReadingStatus.ReadingIdle)
        {
            ReadStatus = readStatus;
            RealValue = realValue;
        }

        public TestHarnessDscopeReadingValueEventArgs()
        {

        }
        #endregion


        #region ToString()

        public override string ToString()
        {
            // Appends the value with six fixed decimals in invariant culture after the base text,
            // so 0.5 prints as 0.500000.
            return base.ToString() + ", real value " + RealValue.ToString("F6",CultureInfo.InvariantCulture) + ", read status " + ReadStatus;
        }
 
        #endregion
    }
}
