/*
 * Serializable payloads that pair an adapter identifier with an LED value, plus a list payload
 * carrying several such pairs. Both carry the same members under DataContract and protobuf
 * contracts. The single-adapter type is filled through its two setter methods and compares by
 * value. The list type hands out a read-only view of the list it was given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class AdapterConnectionStatusLedValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private string m_adapterUniqueIdentifier;
        [DataMember, ProtoMember(2)] private LedValueEventArgs m_ledValue;

        /// <summary>
        /// The unique identifier for the adapter.
        /// </summary>
        public string AdapterUniqueIdentifier
        {
            get { return m_adapterUniqueIdentifier; }
        }

        /// <summary>
        /// The LED value.
        /// </summary>
        public LedValueEventArgs LedValue
        {
            get { return m_ledValue; }
        }

        public void SetLedValueEventArgs(LedValueEventArgs args)
        {
            m_ledValue = args;
        }

        public void SetAdapterIdentifier(string adapterIdentifier)
        {
            m_adapterUniqueIdentifier = adapterIdentifier;
        }

        /// <summary>
        /// Equality needs the exact same runtime type, so a subclass instance never equals a base
        /// instance. The two fields go through static object.Equals, which treats two nulls as
        /// equal and otherwise defers to each field's own Equals.
        /// </summary>
        public bool Equals(AdapterConnectionStatusLedValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }


            if (other.GetType() != GetType())
            {
                return false;
            }

            return Equals(m_adapterUniqueIdentifier, other.AdapterUniqueIdentifier) &&
                   Equals(m_ledValue, other.LedValue);
        }

        public override bool Equals(object obj)
        {
            // Reference identity short-circuits. Any other object goes through the typed overload,
            // where a failed cast arrives as null and gives false.
            if (obj == this)
            {
                return true;
            }

            return Equals(obj as AdapterConnectionStatusLedValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Multiplies the two field hashes, with a null field counting as 0. For example,
            // hashes 3 and 5 give 15, while a null identifier gives 0 whatever the LED value.
            return (AdapterUniqueIdentifier?.GetHashCode() ?? 0) * (LedValue?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return $"{AdapterUniqueIdentifier} {LedValue}";
        }
    }

    [DataContract, ProtoContract]
    public class AdaptersConnectionStatusListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private List<AdapterConnectionStatusLedValueEventArgs> m_adaptersConnectionStatus;

        public AdaptersConnectionStatusListValueEventArgs() : this(new List<AdapterConnectionStatusLedValueEventArgs>())
        {
        }

        public AdaptersConnectionStatusListValueEventArgs(
            List<AdapterConnectionStatusLedValueEventArgs> adaptersConnectionStatus)
        {
            m_adaptersConnectionStatus = adaptersConnectionStatus;
        }

        /// <summary>
        /// List of adapter LED connection status values.
        /// </summary>
        public IReadOnlyList<AdapterConnectionStatusLedValueEventArgs> AdaptersConnectionStatus
        {
            // AsReadOnly wraps the stored list without copying, so later changes to it show
            // through. A null list passed to the constructor makes this getter throw.
            get { return m_adaptersConnectionStatus.AsReadOnly(); }
        }
    }
}
