/*
 * Carries a test harness request to read, write or delete a Dante HC configuration. It holds a
 * port number, name, location text, dual-domain channel count and offset, and a sample rate
 * converter flag. The seven-argument constructor stores values through private setters into
 * private fields, and serializers read and write those fields directly by their attributes.
 * ToString prints one aligned line per value except the action.
 */
#region 

using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

#endregion

namespace PRIRORA.NetworkTypes.TestHarnessArgs
{
    [DataContract]
    [ProtoContract]
    public class TestHarnessDanteHcConfigValueEventArgs : ValueEventArgs
    {
        #region Implementation

        /// <summary>
        /// Serializers target the fields, not the properties. Renaming a field changes its
        /// DataContract member name, and changing a tag changes the protobuf encoding.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_blackLightPort;

        [DataMember]
        [ProtoMember(2)]
        private TestHarnessDanteHcConfigAction m_testHarnessDanteHcConfigAction;

        [DataMember]
        [ProtoMember(3)]
        private string m_danteHcName;

        [DataMember]
        [ProtoMember(4)]
        private string m_localOrRemote;

        #endregion

        #region Data Members

        [DataMember]
        [ProtoMember(5)]
        private ushort m_dualDomainRoutingChannelCount;

        [DataMember]
        [ProtoMember(6)]
        private ushort m_dualDomainRoutingChannelOffset;

        [DataMember]
        [ProtoMember(7)]
        private bool m_hasSampleRateConverter;

        #endregion

        #region Enumerations

        /// <summary>
        /// The enum is nested, so outside code qualifies it with the class name. Read is its zero
        /// value and therefore the action of a parameterless instance.
        /// </summary>
        public enum TestHarnessDanteHcConfigAction
        {
            Read,
            Write,
            Delete
        };

        #endregion


        #region Properties

        public TestHarnessDanteHcConfigAction DanteHcConfigAction
        {
            get { return m_testHarnessDanteHcConfigAction; }
            private set { m_testHarnessDanteHcConfigAction = value; }
        }

        public int BlacklightPortNumber
        {
            get { return m_blackLightPort; }
            private set { m_blackLightPort = value; }
        }

        public string DanteHcName
        {
            get { return m_danteHcName; }
            private set { m_danteHcName = value; }
        }

        /// <summary>
        /// Exposes the value passed as localOrRemote; it is free text and its content is never
        /// checked.
        /// </summary>
        public string Location
        {
            get { return m_localOrRemote; }
            private set { m_localOrRemote = value; }
        }

        /// <summary>
        /// Count and offset are unsigned 16-bit values, so each ranges from 0 to 65535.
        /// </summary>
        public ushort DualDomainChannelCount
        {
            get { return m_dualDomainRoutingChannelCount; }
            private set { m_dualDomainRoutingChannelCount = value; }
        }

        public ushort DualDomainChannelOffset
        {
            get { return m_dualDomainRoutingChannelOffset; }
            private set { m_dualDomainRoutingChannelOffset = value; }
        }

        public bool HasSampleRateConverter
        {
            get { return m_hasSampleRateConverter; }
            private set { m_hasSampleRateConverter = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Stores each argument as given, with no range or null checks; null strings print as empty
        /// brackets in ToString.
        /// </summary>
        public TestHarnessDanteHcConfigValueEventArgs(
            int blacklightPortNumber, 
            TestHarnessDanteHcConfigAction testHarnessDanteHcConfigAction, 
            string danteHcName, 
            string localOrRemote, 
            ushort dualDomainRoutingChannelCount, 
            ushort dualDomainRoutingChannelOffset, 
            bool hasSampleRateConverter)
        {
            BlacklightPortNumber = blacklightPortNumber;
            DanteHcConfigAction = testHarnessDanteHcConfigAction;
            DanteHcName = danteHcName;
            Location = localOrRemote;
            DualDomainChannelCount = dualDomainRoutingChannelCount;
            DualDomainChannelOffset = dualDomainRoutingChannelOffset;
            HasSampleRateConverter = hasSampleRateConverter;
        }

        /// <summary>
        /// Leaves every field at its default (0, Read, null, false) for serializers to fill.
        /// </summary>
        public TestHarnessDanteHcConfigValueEventArgs()
        {

        }
        #endregion


        #region ToString()

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // The labels are padded so that the bracketed values line up in one column.
            s.AppendLine("    Blacklight Port Number     [" + BlacklightPortNumber + "]");
            s.AppendLine("    Dante HC name              [" + DanteHcName + "]");
            s.AppendLine("    Location                   [" + Location + "]");
            s.AppendLine("    Dual Domain Channel Count  [" + DualDomainChannelCount + "]");
            s.AppendLine("    Dual Domain Channel Offset [" + DualDomainChannelOffset + "]");
            s.AppendLine("    Dante HC has SRC           [" + HasSampleRateConverter + "]");
            return s.ToString();
        }

        #endregion

    }
}
