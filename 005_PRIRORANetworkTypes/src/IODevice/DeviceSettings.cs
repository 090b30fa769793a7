/*
 * Base description of one device at an index: its classification, name, id and a set of nullable
 * status flags, with value equality, hashing and a readable summary. Subclasses reach protobuf
 * through the ProtoInclude tags. They reach DataContract through a shared, locked set of known
 * types that callers can extend at runtime. The status members are nullable so that an unset value
 * stays distinct from false, and ToString leaves unset values out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Describes device settings defined for a specific device instance at a specific index.
    /// </summary>
    /// <remarks>
    /// AES-67 stores live inputs as 'receivers' and outputs as 'transmitters'.
    /// </remarks>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(GenericMadiDeviceSettings))]
    [ProtoInclude(101, typeof(LiveRecorderSettings))]
    [ProtoInclude(102, typeof(StageBoxSettingsBase))]
    [ProtoInclude(103, typeof(InternalIOSettings))]
    [KnownType("GetKnownTypes")]
    public class DeviceSettings : IEquatable<DeviceSettings>
    {
        /// <summary>
        /// Serialized through these private backing fields; the Classification and Name properties
        /// carry no serialization attributes of their own.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private Classification m_classification;

        [DataMember]
        [ProtoMember(2)]
        private string m_name;

        public static readonly string DefaultNameToken = string.Empty;
        /// <summary>
        /// Returned to DataContract by GetKnownTypes, starting with the built-in subclasses;
        /// AddKnownTypes can add more.
        /// </summary>
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>
        {
            typeof(GenericMadiDeviceSettings),
            typeof(LiveRecorderSettings),
            typeof(StageBoxSettingsBase),
            typeof(D3232Settings),
            typeof(Ml3232Settings),
            typeof(MlI32Settings),
            typeof(MlO32Settings),
            typeof(InternalIOSettings)
        };

        /// <summary>
        /// Adds the types under a lock on the set itself, the same lock GetKnownTypes takes.
        /// </summary>
        public static void AddKnownTypes(params Type[] types)
        {
            lock (s_knownTypes)
            {
                s_knownTypes.AddRange(types);
            }
        }

        /// <summary>
        /// Named by the KnownType attribute on the class. It returns the live set, not a copy, so
        /// later AddKnownTypes calls show through the returned sequence.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                return s_knownTypes;
            }
        }

        public DeviceSettings()
        {
        }
    
        /// <summary>
        /// Copies every base property, sharing the same Classification instance instead of cloning
        /// it. Subclass copy constructors such as LiveRecorderSettings chain here, and a null
        /// argument throws on the first read.
        /// </summary>
        public DeviceSettings(DeviceSettings other)
        {
            Classification = other.Classification;
            Name = other.Name;
            Id = other.Id;
            Index = other.Index;
            IsOnline = other.IsOnline;
            WasAutodetected = other.WasAutodetected;
            HostHasTx = other.HostHasTx;
            HostHasRx = other.HostHasRx;
        }

        public Classification Classification
        {
            get => m_classification;
            set => m_classification = value;
        }

        public string Name
        {
            get => m_name;
            set => m_name = value;
        }

        [DataMember]
        [ProtoMember(3)]
        public string Id { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public int? Index { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public bool? IsOnline { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public bool? WasAutodetected { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public bool? HostHasTx { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public bool? HostHasRx { get; set; }

        #region IEquatable<DeviceSettings> Members

        /// <summary>
        /// Classifications are compared by name through Classification.Equals, strings ordinally,
        /// and nullable members with lifted ==, where null equals only null. For example, IsOnline
        /// null against false makes the instances unequal. The runtime type is not compared, so a
        /// subclass and a base instance with the same base values are equal here.
        /// </summary>
        public virtual bool Equals(DeviceSettings other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Classification must be null on both instances or equal on both.
            if (Classification == null && other.Classification != null)
                return false;

            // Reached only when this side is non-null, so a null on the other side alone means
            // unequal.
            if (Classification != null)
            {
                if (other.Classification != null)
                {
                    if (!Classification.Equals(other.Classification))
                        return false;
                }
                else
                {
                    return false;
                }
            }

            return string.Equals(Name, other.Name, StringComparison.Ordinal)
                   && string.Equals(Id, other.Id, StringComparison.Ordinal)
                   && Index == other.Index
                   && IsOnline == other.IsOnline
                   && WasAutodetected == other.WasAutodetected
                   && HostHasTx == other.HostHasTx
                   && HostHasRx == other.HostHasRx;
        }

        #endregion

        /// <summary>
        /// XOR of the member hashes, where null references add 0 and a null nullable also hashes to
        /// 0. Every member compared in Equals is included, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (Classification?.GetHashCode() ?? 0) 
                   ^ (Name?.GetHashCode() ?? 0) 
                   ^ (Id?.GetHashCode() ?? 0) 
                   ^ Index.GetHashCode() 
                   ^ IsOnline.GetHashCode() 
                   ^ WasAutodetected.GetHashCode() 
                   ^ HostHasTx.GetHashCode() 
                   ^ HostHasRx.GetHashCode();
        }

        #region System.Object overrides

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // as gives null for any other type, and the typed Equals turns that into false.
            return Equals(obj as DeviceSettings);
        }

        /// <summary>
        /// Only non-null members are printed. For example, classification "X" with Name "A" and
        /// IsOnline true, and everything else null, gives "X [Name: A][Online: True]".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (Classification != null)
            {
                sb.Append(Classification).Append(" ");
            }
            else
            {
                sb.Append("Unspecified classification ");
            }

            if (Name != null)
            {
                sb.Append("[Name: ").Append(Name).Append("]");
            }
            if (Id != null)
            {
                sb.Append("[ID: ").Append(Id).Append("]");
            }
            if (Index != null)
            {
                sb.Append("[Index: ").Append(Index).Append("]");
            }
            if (IsOnline != null)
            {
                sb.Append("[Online: ").Append(IsOnline).Append("]");
            }
            if (WasAutodetected != null)
            {
                sb.Append("[Auto-detected: ").Append(WasAutodetected).Append("]");
            }
            if (HostHasTx != null)
            {
                sb.Append("[TX: ").Append(HostHasTx).Append("]");
            }
            if (HostHasRx != null)
            {
                sb.Append("[RX: ").Append(HostHasRx).Append("]");
            }

            return sb.ToString();
        }

        #endregion
    }
}
