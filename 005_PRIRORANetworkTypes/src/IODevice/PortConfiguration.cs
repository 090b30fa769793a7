/*
 * Serializable configuration of one port: its index, its redundancy settings and the devices
 * attached to it. Equality compares the index, the redundancy and the device list element by
 * element in order, and hashing folds in the same members. DeepClone gives the copy its own device
 * array.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    public class PortConfiguration : IEquatable<PortConfiguration>, IDeepCloneable
    {
        /// <summary>
        /// Serialized under the name IndexOnCard, so renaming the field does not change the name in
        /// the data.
        /// </summary>
        [DataMember(Name = "IndexOnCard")]
        private readonly int m_indexInRange;

        [DataMember(Name = "Devices")]
        private DeviceSettings[] m_devicesSettings;

        /// <summary>
        /// With EmitDefaultValue false, a zero sample rate or a default PortLock is not written.
        /// With IsRequired false, input that lacks these members still loads.
        /// </summary>
        [DataMember(Name = "SampleRate", IsRequired = false, EmitDefaultValue = false)]
        private int m_deprecatedSampleRate;

        [DataMember(Name = "PortLock", IsRequired = false, EmitDefaultValue = false)]
        private PortLock m_deprecatedPortLock;

        #region Readonly accessors

        public int IndexInRange => m_indexInRange;

        /// <summary>
        /// Redundancy is a struct, so this getter returns a copy; to change one of its members,
        /// assign a whole new value.
        /// </summary>
        [DataMember]
        public Redundancy Redundancy { get; set; }

        public DeviceSettings[] DevicesSettings
        {
            get => m_devicesSettings;
            set => m_devicesSettings = value;
        }

        #endregion

        #region Ctor

        public PortConfiguration(int indexInRange)
        {
            m_indexInRange = indexInRange;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Order-sensitive comparison: null equals only null, the counts must match, then Zip pairs
        /// the elements and compares each with Equals. For example, [A, B] against [B, A] is
        /// unequal.
        /// </summary>
        private static bool CollectionsAreEqual<T>(System.Collections.Generic.ICollection<T> firstCollection, System.Collections.Generic.ICollection<T> secondCollection)
                    where T : IEquatable<T>
        {
            if (firstCollection == null)
                return (secondCollection == null);

            if (secondCollection == null || firstCollection.Count != secondCollection.Count)
                return false;

            if (firstCollection.Zip(secondCollection, (firstElement, secondElement) => new { firstElement, secondElement })
                    .Any(pair => !pair.firstElement.Equals(pair.secondElement)))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IEquatable<PortConfiguration> Members

        /// <inheritdoc />
        public bool Equals(PortConfiguration other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Uses Redundancy's typed Equals, which covers scheme, enabled flag, rank, status,
            // read-only flag and resources status.
            if (!IndexInRange.Equals(other.IndexInRange) || !Redundancy.Equals(other.Redundancy))
            {
                return false;
            }

            if (CollectionsAreEqual(m_devicesSettings, other.DevicesSettings) == false)
                return false;

            return true;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (!(obj is PortConfiguration otherPortConfig))
            {
                return false;
            }

            return Equals(otherPortConfig);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // XOR makes the hash independent of device order while staying consistent with Equals:
            // equal ports always hash alike. A null device array adds nothing.
            var hash = (IndexInRange.GetHashCode()) ^ Redundancy.GetHashCode();

            if (m_devicesSettings != null)
            {
                foreach (var deviceSettings in m_devicesSettings)
                {
                    hash ^= deviceSettings.GetHashCode();
                }
            }

            return hash;
        }

        #endregion

        #region IDeepCloneable

        public object DeepClone()
        {
            // The copy gets its own DevicesSettings array (the elements themselves are not cloned),
            // while Redundancy is a struct and is copied by value. The deprecated fields are not carried over.
            return new PortConfiguration(IndexInRange)
            {
                Redundancy = Redundancy,
                DevicesSettings = (DeviceSettings[])DevicesSettings?.Clone(),
            };
        }
        #endregion
    }
}
