/*
 * Carries licence details between processes as data contracts that both DataContract and
 * protobuf-net serializers can write, using the member names and tags set on each property.
 * LicenceDetailDisplayValues holds one licence and defines value equality in which both dates
 * count only to the calendar day and strings compare ordinally with case counting; a looser
 * comparison also ignores version, start date and the perpetual flag.
 * LicenceDetailsListValueEventArgs bundles a list of these records with a console identifier as a
 * ValueEventArgs payload. Properties have private setters, so values come from a constructor or
 * from a serializer.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    [DataContract]
    [ProtoContract]
    public class LicenceDetailDisplayValues
    {
        [DataMember(Name = "Key")]
        [ProtoMember(1)]
        public string Key { get; private set; }

        [DataMember(Name = "Feature")]
        [ProtoMember(2)]
        public string Feature { get; private set; }

        [DataMember(Name = "Version")]
        [ProtoMember(3)]
        public int Version { get; private set; }

        [DataMember(Name = "ExpiryDate")]
        [ProtoMember(4)]
        public DateTime ExpiryDate { get; private set; }

        [DataMember(Name = "Valid")]
        [ProtoMember(5)]
        public bool Valid { get; private set; }

        [DataMember(Name = "Expired")]
        [ProtoMember(6)]
        public bool Expired { get; private set; }

        [DataMember(Name = "StartDate")]
        [ProtoMember(7)]
        public DateTime StartDate { get; private set; }

        [DataMember(Name = "IsPerpetualLicence")]
        [ProtoMember(8)]
        public bool IsPerpetualLicence { get; private set; }
        /// <summary>
        /// Leaves every property at its default: null strings, zero version, default dates and
        /// false flags.
        /// </summary>
        public LicenceDetailDisplayValues()
        {

        }
        /// <summary>
        /// Copies each argument into its property as given; nothing is checked, so null strings and
        /// any dates are accepted.
        /// </summary>
        public LicenceDetailDisplayValues(
            string key,
            string feature,
            int version,
            DateTime expiry,
            bool valid,
            bool expired,
            DateTime start,
            bool perpetual)
        {
            Key = key;
            Feature = feature;
            Version = version;
            ExpiryDate = expiry;
            Valid = valid;
            Expired = expired;
            StartDate = start;
            IsPerpetualLicence = perpetual;
        }

        /// <summary>
        /// Compares member by member and stops at the first mismatch. Key and Feature must match
        /// exactly, including letter case. Dates match when year, month and day agree, so expiries
        /// at 09:00 and 17:30 on the same day compare equal. An object of a derived type never
        /// equals one of this type.
        /// </summary>
        public bool Equals(LicenceDetailDisplayValues other)
        {
            // The null test goes through the overloaded == below, which reaches object.Equals and
            // returns true for a null reference without calling back into this method.
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            if(string.Equals(Key, other.Key, StringComparison.Ordinal))
            {
                if(string.Equals(Feature, other.Feature, StringComparison.Ordinal))
                {
                    if(Version == other.Version)
                    {
                        if(ExpiryDate.Year == other.ExpiryDate.Year)
                        {
                            if(ExpiryDate.Month == other.ExpiryDate.Month)
                            {
                                if(ExpiryDate.Day == other.ExpiryDate.Day)
                                {
                                    if(Valid.Equals(other.Valid))
                                    {
                                        if(Expired.Equals(other.Expired))
                                        {
                                            if(StartDate.Year == other.StartDate.Year)
                                            {
                                                if(StartDate.Month == other.StartDate.Month)
                                                {
                                                    if (StartDate.Day == other.StartDate.Day)
                                                    {
                                                        return IsPerpetualLicence.Equals(other.IsPerpetualLicence);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// obj has static type object here, so == is a reference test; an object of another type
        /// turns into null through as and so yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj == this || Equals(obj as LicenceDetailDisplayValues);
        }

        /// <summary>
        /// Runs the same checks as Equals but skips Version, StartDate and IsPerpetualLicence, so
        /// two records that differ only in those three members compare equal here while Equals
        /// returns false.
        /// </summary>
        public bool Version1ToVersion2Equals(LicenceDetailDisplayValues other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            if (string.Equals(Key, other.Key, StringComparison.Ordinal))
            {
                if (string.Equals(Feature, other.Feature, StringComparison.Ordinal))
                {
                    if (ExpiryDate.Year == other.ExpiryDate.Year)
                    {
                        if (ExpiryDate.Month == other.ExpiryDate.Month)
                        {
                            if (ExpiryDate.Day == other.ExpiryDate.Day)
                            {
                                if (Valid.Equals(other.Valid))
                                {
                                    return Expired.Equals(other.Expired);
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mixes each member in with the multiplier 397, letting overflow wrap inside unchecked.
        /// Dates contribute only their Date part, matching the day-level test in Equals. Strings
        /// hash ignoring case, so records that Equals treats as equal always share a hash, while
        /// keys differing only in case share one without being equal.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Key != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Key) : 0;
                hashCode = (hashCode * 397) ^ (Feature != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Feature) : 0);
                hashCode = (hashCode * 397) ^ Version;
                hashCode = (hashCode * 397) ^ ExpiryDate.Date.GetHashCode();
                hashCode = (hashCode * 397) ^ Valid.GetHashCode();
                hashCode = (hashCode * 397) ^ Expired.GetHashCode();
                hashCode = (hashCode * 397) ^ StartDate.Date.GetHashCode();
                hashCode = (hashCode * 397) ^ IsPerpetualLicence.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates to object.Equals, which returns true for two nulls, false when only one side
        /// is null, and otherwise calls the Equals override above.
        /// </summary>
        public static bool operator ==(LicenceDetailDisplayValues left, LicenceDetailDisplayValues right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LicenceDetailDisplayValues left, LicenceDetailDisplayValues right)
        {
            return !Equals(left, right);
        }
    }

    [DataContract]
    [ProtoContract]
    public class LicenceDetailsListValueEventArgs : ValueEventArgs
    {
        [DataMember(Name = "LicenceDetailList")]
        [ProtoMember(1)]
        public List<LicenceDetailDisplayValues> LicenceDetailList { get; private set; }

        [DataMember(Name = "ConsoleId")]
        [ProtoMember(2)]
        public string ConsoleId { get; private set; }


        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later changes to that list show
        /// here; a null list stays null.
        /// </summary>
        public LicenceDetailsListValueEventArgs(List<LicenceDetailDisplayValues> licences, string consoleId)
        {
            LicenceDetailList = licences;
            ConsoleId = consoleId;
        }

        /// <summary>
        /// Starts with an empty list so LicenceDetailList is not null; ConsoleId stays null.
        /// </summary>
        public LicenceDetailsListValueEventArgs()
        {
            LicenceDetailList = new List<LicenceDetailDisplayValues>();
        }
    }
}
