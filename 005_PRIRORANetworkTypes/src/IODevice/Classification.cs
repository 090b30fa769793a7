using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Defines the basic information types used to describe a device.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class Classification : IEquatable<Classification>, IDeepCloneable
    {
        /// <summary>
        /// The ProtoMember numbers are wire tags, and already-serialized data depends on them
        /// staying as they are.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly string m_name;

        [DataMember]
        [ProtoMember(2)]
        private readonly bool m_isDaisyChainable;

        /// <summary>
        /// This is a shared instance that stands for no classification and is not daisy chainable.
        /// </summary>
        public static readonly Classification None = new Classification("None");

        public Classification(string name, bool isDaisyChainable = false)
        {
            m_name = name;
            m_isDaisyChainable = isDaisyChainable;
        }

        /// <summary>
        /// Creates a new instance of <see cref="Classification"/> class.
        /// This constructor is only used by Json.Net deserializer.
        /// </summary>
        public Classification()
        {

        }

        /// <summary>
        /// Gets the name of this <see cref="Classification"/> instance.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Subclasses may override this to show a different name, and by default it returns Name.
        /// </summary>
        public virtual string UserFriendlyName => Name;

        public virtual string DefaultName => Name;

        /// <summary>
        /// Gets a value indicating whether this classification is a daisy chainable type.
        /// </summary>
        public bool IsDaisyChainable
        {
            get { return m_isDaisyChainable; }
        }

        #region System.Object equality

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is Classification cl && Equals(cl);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Only the name is hashed, matching Equals, which ignores IsDaisyChainable.
            return m_name.GetHashCode();
        }

        #endregion

        #region IEquatable<Classification> Members

        /// <inheritdoc />
        public bool Equals(Classification other)
        {
            if(other == null)
                return false;

            // Equality depends only on the name and is ordinal, so two classifications that differ
            // only in IsDaisyChainable are equal.
            return string.Equals(m_name, other.m_name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Equality operator for Classification instances.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Classification left, Classification right)
        {
            // ReferenceEquals avoids calling this operator recursively. Two nulls are equal, and
            // null is never equal to an instance.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        /// <summary>
        /// Inequality operator for Classification instances.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Classification left, Classification right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region IDeepCloneable

        /// <inheritdoc />
        public object DeepClone()
        {
            // A shallow copy is enough because the only fields are a readonly string and a bool.
            return MemberwiseClone();
        }

        #endregion
    }
}
