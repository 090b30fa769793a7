/*
 * Holds a gain, a name and six on/off switches as a partial update: every setter also sets a bit
 * in FieldsSet, so a receiver can use FieldIsSet to tell sent values from defaults. The switches
 * are packed into one ushort using the private SwitchParameters bits, whose values differ from the
 * Fields bits for the same setting. Gain writes mic and line gain together, and after
 * deserialization a received line gain replaces the gain when the line-mode switch is on.
 * AppliedGain combines Gain, HighSensitivity and Pad into one effective value.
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
    public class AdcSettings : StageBox.IHasName, IDeepCloneable
    {
        /// <summary>
        /// AppliedGain adds these to Gain: the first when Pad is on, the second when
        /// HighSensitivity is off.
        /// </summary>
        public const double PadGainOffset = -20;
        public const double LowSensitivityGainOffset = -15.1;

        /// <summary>
        /// GainField is the flag the Gain setter marks first; HighSensitivity is stored as the
        /// inverse of the line-mode switch, so its flag is LineMode.
        /// </summary>
        public const Fields GainField = Fields.MicGain;
        public const Fields HighSensitivityField = Fields.LineMode;

        [Flags]
        [Obfuscation(Exclude = true)]
        public enum Fields : ushort
        {
            None = 0x00,
            Name = 0x01,
            MicGain = 0x02,
            LineGain = 0x04,
            LineMode = 0x08,
            PhantomPower = 0x10,
            Attention = 0x20,
            Pad = 0x40,
            Filter = 0x80,
            Limiter = 0x100
        };

        [Flags]
        [Obfuscation(Exclude = true)]
        private enum SwitchParameters : ushort
        {
            LineMode = 0x01,
            PhantomPower = 0x02,
            Attention = 0x04,
            Pad = 0x08,
            Filter = 0x10,
            Limiter = 0x20
        } ;

        [DataMember][ProtoMember(1)] private ushort m_switchParameters;
        [DataMember][ProtoMember(2)] private double m_micGain;
        [DataMember][ProtoMember(3)] private double m_lineGain;

        /// <summary>
        /// Holds the Fields bits for every value assigned through a setter; it starts at None.
        /// </summary>
        [DataMember][ProtoMember(5)]
        private Fields FieldsSet { get; set; }

        [DataMember][ProtoMember(4)] private string m_name;

        public AdcSettings()
        {
            // Required for protobuf deserialization
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                FieldsSet |= Fields.Name;
            }
        }

        public double Gain
        {
            get { return m_micGain; }
            set
            {
                // Mic and line gain always receive the same value and both flags, so every
                // assigned gain also counts as a sent line gain.
                m_micGain = value;
                FieldsSet |= Fields.MicGain;

                m_lineGain = value;
                FieldsSet |= Fields.LineGain;
            }
        }

        /// <summary>
        /// Stored inverted as the line-mode switch: true clears that bit, and a fresh instance with
        /// all bits clear reads as true.
        /// </summary>
        public bool HighSensitivity
        {
            get { return !GetSwitchState(SwitchParameters.LineMode); }
            set
            {
                var lineMode = !value;

                SetSwitchState(SwitchParameters.LineMode, lineMode);
                FieldsSet |= Fields.LineMode;
            }
        }

        public bool PhantomPower
        {
            get { return GetSwitchState(SwitchParameters.PhantomPower); }
            set
            {
                SetSwitchState(SwitchParameters.PhantomPower, value);
                FieldsSet |= Fields.PhantomPower;
            }
        }

        public bool Attention
        {
            get { return GetSwitchState(SwitchParameters.Attention); }
            set
            {
                SetSwitchState(SwitchParameters.Attention, value);
                FieldsSet |= Fields.Attention;
            }
        }

        public bool Pad
        {
            get { return GetSwitchState(SwitchParameters.Pad); }
            set
            {
                SetSwitchState(SwitchParameters.Pad, value);
                FieldsSet |= Fields.Pad;
            }
        }

        public bool Filter
        {
            get { return GetSwitchState(SwitchParameters.Filter); }
            set
            {
                SetSwitchState(SwitchParameters.Filter, value);
                FieldsSet |= Fields.Filter;
            }
        }

        public bool Limiter
        {
            get { return GetSwitchState(SwitchParameters.Limiter); }
            set
            {
                SetSwitchState(SwitchParameters.Limiter, value);
                FieldsSet |= Fields.Limiter;
            }
        }

        public double? AppliedGain
        {
            get
            {
                // Example: Gain 30 with HighSensitivity off and Pad on gives 30 - 15.1 - 20 =
                // -5.1. With none of MicGain, LineMode or Pad flagged the result is null. If only
                // Pad or LineMode was flagged, the unset gain counts as 0.
                if (!DefinesAppliedGain)
                {
                    return null;
                }

                var appliedGain = Gain;

                if (!HighSensitivity)
                {
                    appliedGain += LowSensitivityGainOffset;
                }

                if (Pad)
                {
                    appliedGain += PadGainOffset;
                }

                return appliedGain;
            }
        }

        public bool DefinesAppliedGain => FieldIsSet(Fields.MicGain) || FieldIsSet(Fields.LineMode) ||
                                          FieldIsSet(Fields.Pad);

        #region Protobuf hack

        /// <summary>
        /// The serializer calls this once all members have been read.
        /// </summary>
        [OnDeserialized]
        private void Deserialized(StreamingContext dummy)
        {
            if (GetSwitchState(SwitchParameters.LineMode) && FieldIsSet(Fields.LineGain))
            {
                // Line mode is set and we have a line gain.
                // Copy that instead of mic gain and delete the line gain
                Gain = m_lineGain;
                // This must come after the Gain assignment, because that setter sets the LineGain
                // flag again.
                ClearFlagsInSetFields(Fields.LineGain);
            }
        }

        #endregion

        #region Implementation details

        public bool FieldIsSet(Fields field)
        {
            // HasFlag needs every bit of the argument, so a combination is true only when all of
            // its bits are set, and None is always true.
            return FieldsSet.HasFlag(field);
        }

        private void ClearFlagsInSetFields(Fields fields)
        {
            FieldsSet = FieldsSet & ~fields;
        }

        private bool GetSwitchState(SwitchParameters parameterId)
        {
            return (m_switchParameters & (ushort) parameterId) > 0;
        }

        private void SetSwitchState(SwitchParameters parameterId, bool value)
        {
            // Sets or clears just the one bit; the casts are needed because bitwise operators on
            // ushort produce int.
            m_switchParameters = value
                ? (ushort) (m_switchParameters | (ushort) parameterId)
                : (ushort) (m_switchParameters & ~((ushort) parameterId));
        }

        public object DeepClone()
        {
            var adcSettings = new AdcSettings();

            adcSettings.Name = Name;
            adcSettings.Gain = Gain;
            adcSettings.m_switchParameters = m_switchParameters;

            // The Name and Gain setters above add their own flags, so FieldsSet is overwritten
            // last to copy the source's flags exactly.
            adcSettings.FieldsSet = FieldsSet;

            return adcSettings;
        }

        #endregion
    }
}
