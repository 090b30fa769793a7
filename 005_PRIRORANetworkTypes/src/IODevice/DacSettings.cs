/*
 * Holds a DAC's name and gain and records in FieldsSet which of them have been assigned since the
 * last clear. The flags are serialized alongside the values.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class DacSettings : IHasName, IDeepCloneable
    {
        [DataMember]
        [ProtoMember(1)]
        private string m_name;
        public string Name
        {
            get => m_name;
            set
            { 
                m_name = value;
                // Each setter ORs in its bit, so assigning even the current value marks the field
                // as set.
                FieldsSet |= Fields.Name;
            }
        }

        [DataMember]
        [ProtoMember(2)]
        private double m_gain;
        public double Gain
        {
            get => m_gain;
            set
            {
                m_gain = value;
                FieldsSet |= Fields.Gain;
            }
        }

        /// <summary>
        /// The gain limits exist only as constants here; the Gain setter neither clamps nor checks
        /// against them.
        /// </summary>
        public const double MinGain = -20;
        public const double MaxGain = 26.05;

        [DataMember]
        [ProtoMember(3)]
        public Fields FieldsSet { get; private set; }

        public bool FieldIsSet(Fields field)
        {
            return FieldsSet.HasFlag(field);
        }

        public void ClearSetFieldFlags()
        {
            FieldsSet = Fields.None;
        }

        [Flags]
        [Obfuscation(Exclude = true)]
        public enum Fields : byte
        {
            None=0,
            Name=1,
            Gain=2
        }

        public DacSettings()
        { }
    
        public object DeepClone()
        {
            // The initializer runs both setters, which add the Name and Gain bits. FieldsSet is
            // then overwritten, so the clone keeps the source's exact flags.
            return new DacSettings {
                Name = Name,
                Gain = Gain,
                FieldsSet = FieldsSet,
            };
        }
    }
}
