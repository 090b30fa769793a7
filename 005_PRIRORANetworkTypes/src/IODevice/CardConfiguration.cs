using System;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Provides configuration information for a specific RedNet Card based on its index and a range of <see cref="PortConfiguration"/> objects.
    /// </summary>
    [DataContract]
    public class CardConfiguration : IEquatable<CardConfiguration>
    {
        /// <summary>
        /// The Name arguments set the wire names, so a field can be renamed without changing
        /// serialized data, but changing a Name string changes what is exchanged.
        /// </summary>
        [DataMember(Name = "Index")]
        private int m_index;

        [DataMember(Name = "Name")]
        private readonly string m_name;

        [DataMember(Name = "Ports")]
        private readonly PortConfiguration[] m_portConfigurations;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardConfiguration"/> class with the specified values.
        /// </summary>
        /// <param name="index">The index in range 0-2 of the RedNet Card.</param>
        /// <param name="name">The name of the card.</param>
        /// <param name="portConfigurations">An array of <see cref="PortConfiguration"/> objects that provide detailed per port settings information.</param>
        public CardConfiguration(int index, string name, PortConfiguration[] portConfigurations)
        {
            m_index = index;
            m_portConfigurations = portConfigurations;
            m_name = name;
        }

        /// <summary>
        /// Gets the index in range 0-2 of this <see cref="CardConfiguration"/> on the Network Bridge.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return m_index; }
        }

        /// <summary>
        /// Gets the name of this <see cref="CardConfiguration"/> as a string.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Creates and returns a deep-clone of the <see cref="PortConfiguration"/> objects stored in this object.
        /// </summary>
        /// <returns>A deep-clone of the port configuration objects stored in this instance.</returns>
        public PortConfiguration[] PortConfigurations
        {
            // Each read builds a fresh deep copy of every port, so callers cannot alter the stored
            // ports, and reading this in a loop copies the whole array each time.
            get { return m_portConfigurations.DeepClones().ToArray(); }
        }

        #region System.Object equality members

        /// <inheritdoc />
        public bool Equals(CardConfiguration other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The name is compared ordinally, so the comparison is case-sensitive and ignores
            // culture.
            if (!Index.Equals(other.Index) || !Name.Equals(other.Name, StringComparison.Ordinal))
                return false;

            // The other card's ports are read through the cloning property, while this card's
            // array is read directly.
            var otherPortConfigurations = other.PortConfigurations;
            // Lengths are checked first because Zip stops at the shorter sequence and would
            // otherwise pass arrays of different sizes.
            if (!m_portConfigurations.Length.Equals(otherPortConfigurations.Length)
                || m_portConfigurations.Zip(otherPortConfigurations, (myPort, otherPort) => new { myPort, otherPort }).Any(pair => !pair.myPort.Equals(pair.otherPort)))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (!(obj is CardConfiguration otherPortConfig))
            {
                return false;
            }

            return Equals(otherPortConfig);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // XOR makes the hash independent of port order, and two ports with equal hashes cancel
            // each other out.
            var hash = (Name.GetHashCode()) ^ Index.GetHashCode();

            foreach (var portConfiguration in PortConfigurations)
            {
                hash ^= portConfiguration.GetHashCode();
            }

            return hash;
        }

        #endregion
    }
}
