/*
 * Abstract base for one device link that subclasses implement for a specific transport. Callers
 * configure it through the line-control, flow-control, timeout and latency setters, open it, then
 * move bytes with SendBuffer and ReadByteArray. The queue-count properties and Show forward to the
 * abstract members. Equality and hashing use only Identifier, which lets detectors compare device
 * lists from successive scans as sets.
 */
using System;
using System.Threading;

namespace PRIRORA.ValdaRio
{
    public abstract class PriroraDeviceCommunication : IEquatable<PriroraDeviceCommunication>
    {
        #region Public Enumerations, Classes

        public enum WordLength
        {
            Five,
            Six,
            Seven,
            Eight
        }

        public enum StopBits
        {
            One,
            OneHalf,
            Two
        }

        public enum Parity
        {
            None,
            Odd,
            Even,
            Mark,
            Space
        }

        /// <summary>
        /// Immutable bundle of stop bits, parity and word length passed to SetDataCharacteristics.
        /// </summary>
        public class LineControl
        {
            public StopBits StopBits { get; }

            public Parity Parity { get; }

            public WordLength WordLength { get; }

            public LineControl(StopBits stopBits, Parity parity, WordLength wordLength)
            {
                StopBits = stopBits;
                Parity = parity;
                WordLength = wordLength;
            }

            public override string ToString()
            {
                return string.Format("Line Control: StopBits:{0} Parity:{1} WordLength:{2}", StopBits, Parity, WordLength);
            }
        }

        public enum FlowControlType
        {
            None,
            RtsCts,
            DtrDsr,
            XonXoff
        }

        /// <summary>
        /// Immutable flow-control setting passed to SetFlowControl; the XOn and XOff bytes are
        /// stored for every type, including ones other than XonXoff.
        /// </summary>
        public class FlowControl
        {
            public FlowControlType FlowControlType { get; }

            public byte XOn { get; }

            public byte XOff { get; }

            public FlowControl(FlowControlType flowControlType, byte xOn, byte xOff)
            {
                FlowControlType = flowControlType;
                XOn = xOn;
                XOff = xOff;
            }

            public override string ToString()
            {
                return string.Format("Type : {0}, xOn = {1}, xOff = {2}", FlowControlType, XOn, XOff);
            }
        }

        #endregion

        #region Protected Data Members

        protected int m_defaultBaudRate;

        #endregion

        #region Public Properties

        public abstract string Identifier { get; }

        public abstract string Description { get; }

        public abstract bool IsOpen { get; }

        /// <summary>
        /// Null by default, so the base class states no receive buffer limit; subclasses override
        /// to report one.
        /// </summary>
        public virtual uint? MaxRxBytesBufferSize
        {
            get { return null; }
        }

        /// <summary>
        /// Each read queries the device through GetNumRxBytes; the bool result is not checked, so
        /// the value is whatever the subclass writes to the out parameter.
        /// </summary>
        public uint NumRxBytes
        {
            get
            {
                GetNumRxBytes(out var numRxBytes);
                return numRxBytes;
            }
        }

        public uint NumTxBytes
        {
            get
            {
                GetNumTxBytes(out var numTxBytes);
                return numTxBytes;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Two links are equal when they are the same object or share an Identifier; unlike the
        /// object overload, the runtime type is not compared here.
        /// </summary>
        public bool Equals(PriroraDeviceCommunication other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The identifier is enough to qualify as equal
            // since the identifier is unique for a given device instance.

            return Identifier == other.Identifier;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires identical runtime types, so two different subclasses with the same
            // Identifier are unequal through this overload yet equal through the typed Equals
            // above.
            if (obj.GetType() != GetType()) return false;
            return Equals((PriroraDeviceCommunication) obj);
        }

        public override int GetHashCode()
        {
            // Hashes only Identifier, which keeps it consistent with both Equals overloads and
            // lets HashSet membership follow the device identity.
            return Identifier.GetHashCode();
        }

        /// <summary>
        /// Writes a multi-line summary to the console, each line prefixed by preamble; the queue
        /// counts are queried only while the link is open.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine(preamble + GetDebugString(""));
            Console.WriteLine(preamble + "  Identifier " + Identifier);
            Console.WriteLine(preamble + "  Description " + Description);
            Console.WriteLine(string.Format("{0}  IsOpen {1}", preamble, IsOpen));
            if (IsOpen)
            {
                Console.WriteLine(string.Format("{0}  NumRxBytes {1}", preamble, NumRxBytes));
                Console.WriteLine(string.Format("{0}  NumTxBytes {1}", preamble, NumTxBytes));
            }
        }

        public override string ToString()
        {
            return "Identifier " + Identifier + ", Desc " + Description;
        }

        #endregion

        #region Public Abstract Methods

        public abstract bool OpenDevice();

        public abstract bool CloseDevice();

        public abstract bool SetBaudRate(uint baudRate);

        public abstract bool GetNumRxBytes(out uint numRxBytes);

        public abstract bool GetNumTxBytes(out uint numTxBytes);

        /// <summary>
        /// numBytes is a count separate from buffer, and numBytesSent reports the count the
        /// subclass actually sent.
        /// </summary>
        public abstract bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent);

        public abstract bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead);

        public abstract string GetDebugString(string preamble);

        public abstract void ClearIOQueue();

        #endregion

        #region Protected Constructor

        protected PriroraDeviceCommunication()
        {
        }

        #endregion

        #region Public Abstract Configuration Methods

        public abstract bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics);

        public abstract bool SetFlowControl(FlowControl defaultDeviceFlowControl);

        public abstract bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs);

        public abstract bool SetLatencyTimer(byte defaultLatencyMs);

        public abstract bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent);

        public abstract bool Purge();

        #endregion
    }
}
