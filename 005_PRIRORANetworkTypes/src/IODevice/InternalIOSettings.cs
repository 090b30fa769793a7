/*
 * Settings for built-in I/O, holding per-channel arrays of ADC, DAC, AES input pair and AES output
 * pair settings, each starting empty.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.IODevice.StageBox;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class InternalIOSettings : DeviceSettings, IHasAdcSettings, IHasDacSettings, IHasAesInputPairSettings, IHasAesOutputPairSettings
    {
        /// <summary>
        /// Capacity limits exposed as constants; the arrays are neither sized nor checked against
        /// them here.
        /// </summary>
        public const int MaxAdcs = 16;
        public const int MaxDacs = 16;
        public const int MaxAesInputs = 8;
        public const int MaxAesOutputs = 8;
        /// <summary>
        /// AES channels are grouped in pairs, so 8 inputs give 4 pair entries; integer division
        /// would drop an odd remainder.
        /// </summary>
        public const int MaxAesInputPairs = MaxAesInputs / 2;
        public const int MaxAesOutputPairs = MaxAesOutputs / 2;

        [DataMember]
        [ProtoMember(1)]
        public AdcSettings[] Adcs { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public DacSettings[] Dacs { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public AesInputPairSettings[] AesInputs { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public AesOutputPairSettings[] AesOutputs { get; set; }

        public InternalIOSettings()
        {
            Adcs = Array.Empty<AdcSettings>();
            Dacs = Array.Empty<DacSettings>();
            AesInputs = Array.Empty<AesInputPairSettings>();
            AesOutputs = Array.Empty<AesOutputPairSettings>();
        }
    }
}
