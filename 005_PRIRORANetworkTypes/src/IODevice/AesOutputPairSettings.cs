/*
 * Holds an SRC switch, a clock choice and a rate choice as a partial update. Each setter records
 * its bit in FieldsSet, DeepClone copies the values and the flags, and ToString prints only the
 * values whose flag is set.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class AesOutputPairSettings : IDeepCloneable
    {
        /// <summary>
        /// Unlike the input-pair flags, this enum uses the default int size.
        /// </summary>
        [Flags]
        [Obfuscation(Exclude = true)]
        public enum Fields
        {
            None = 0x00,
            SrcEnabled = 0x01,
            ClockSelection = 0x02,
            RateSelection = 0x04
        };

        [Obfuscation(Exclude = true)]
        public enum ClockSelection
        {
            /// <summary>
            /// Input is another name for FromRx with the same value 1, so printing either value may
            /// show either name.
            /// </summary>
            Internal,
            FromRx,
            Input = FromRx,
        };

        [Obfuscation(Exclude = true)]
        public enum Rate
        {
            /// <summary>
            /// Default is 0, so an instance whose rate was never set reads as Default.
            /// </summary>
            Default,
            X1,
            X2,
            X4
        };

        [DataMember][ProtoMember(1)] private bool m_srcEnabled;
        [DataMember][ProtoMember(2)] private ClockSelection m_clock;
        [DataMember][ProtoMember(3)] private Rate m_rateSelection;

        public AesOutputPairSettings()
        {
        }

        [DataMember]
        [ProtoMember(4)]
        public Fields FieldsSet { get; private set; }

        public bool SrcEnabled
        {
            get { return m_srcEnabled; }
            set
            {
                m_srcEnabled = value;
                FieldsSet |= Fields.SrcEnabled;
            }
        }

        public ClockSelection Clock
        {
            get { return m_clock; }
            set
            {
                m_clock = value;
                FieldsSet |= Fields.ClockSelection;
            }
        }

        public Rate RateSelection
        {
            get { return m_rateSelection; }
            set
            {
                m_rateSelection = value;
                FieldsSet |= Fields.RateSelection;
            }
        }

        /// <summary>
        /// True only when every bit of the argument is set.
        /// </summary>
        public bool FieldIsSet(Fields field)
        {
            return FieldsSet.HasFlag(field);
        }

        public object DeepClone()
        {
            var aesOutputPairSettings = new AesOutputPairSettings();

            aesOutputPairSettings.SrcEnabled = SrcEnabled;
            aesOutputPairSettings.Clock = Clock;
            aesOutputPairSettings.RateSelection = RateSelection;

            // Copied last because the three setters above mark all flags regardless of the source.
            aesOutputPairSettings.FieldsSet = FieldsSet;

            return aesOutputPairSettings;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("AES output pair settings");
            // Example: with only Clock set to Internal the result is "AES output pair settings
            // [clock: Internal]"; with no flags set it is just the prefix.
            if (FieldIsSet(Fields.SrcEnabled))
            {
                sb.Append($" [SRC in: {SrcEnabled}]");
            }

            if (FieldIsSet(Fields.ClockSelection))
            {
                sb.Append($" [clock: {Clock}]");
            }

            if (FieldIsSet(Fields.RateSelection))
            {
                sb.Append($" [rate: {RateSelection}]");
            }

            return sb.ToString();
        }
    }
}
