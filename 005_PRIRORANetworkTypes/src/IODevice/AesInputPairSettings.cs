/*
 * Holds two per-pair booleans as a partial update: each setter also records its bit in FieldsSet,
 * which FieldIsSet tests and DeepClone copies.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class AesInputPairSettings : IDeepCloneable
    {
        [DataMember][ProtoMember(1)] private bool m_srcEnabled;
        [DataMember][ProtoMember(2)] private bool m_lockStatus;

        public AesInputPairSettings()
        {
        }

        /// <summary>
        /// Only the setters and DeepClone change these bits, so a new instance reports nothing as
        /// set.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public Fields FieldsSet { get; private set; }

        [Flags]
        [Obfuscation(Exclude = true)]
        public enum Fields : byte
        {
            None = 0x00,
            SrcEnabled = 0x01,
            LocksStatus = 0x02
        } ;

        /// <summary>
        /// A combined argument is true only when every bit in it is set.
        /// </summary>
        public bool FieldIsSet(Fields field)
        {
            return FieldsSet.HasFlag(field);
        }

        public bool SrcEnabled
        {
            get { return m_srcEnabled; }
            set
            {
                m_srcEnabled = value;
                FieldsSet |= Fields.SrcEnabled;
            }
        }

        public bool LockStatus
        {
            get { return m_lockStatus; }
            set
            {
                m_lockStatus = value;
                FieldsSet |= Fields.LocksStatus;
            }
        }

        public object DeepClone()
        {
            var aesInputPairSettings = new AesInputPairSettings();

            aesInputPairSettings.SrcEnabled = SrcEnabled;
            aesInputPairSettings.LockStatus = LockStatus;

            // Assigned after the setters above, which would otherwise leave both flags set even
            // when the source had neither.
            aesInputPairSettings.FieldsSet = FieldsSet;

            return aesInputPairSettings;
        }
    }
}
