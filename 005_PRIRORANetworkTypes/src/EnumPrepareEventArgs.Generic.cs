using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Restricts an enum choice to a subset. A null subset means every declared value is valid.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs where TEnum : struct
    {
        [DataMember]
        [ProtoMember(1)]
        private TEnum[] m_validEnumEntries;


        public override Type EnumType => typeof(TEnum);

        public override Type EnumValueEventArgsType => typeof(EnumValueEventArgs<TEnum>);

        public TEnum[] ValidEnumEntries
        {
            // When the subset is null, every call builds a fresh array of all enum values,
            // each value once although the enum may give it several names.
            get => m_validEnumEntries ?? Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Distinct().ToArray();
            // Stores a copy so later changes to the caller's array do not alter the payload.
            set => m_validEnumEntries = value == null ? null : (TEnum[])value.Clone();
        }

        public override string[] ValidEnumEntryNames => ValidEnumEntries.Select(EnumValueHelper<TEnum>.GetEnumValueDisplayName).ToArray();


        // Parameterless constructor for serialization.
        public EnumPrepareEventArgs()
        {
            m_validEnumEntries = null;
        }


        public EnumPrepareEventArgs(TEnum[] validEntries) => ValidEnumEntries = validEntries;
    }
}
