using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// Name, password, and allowed execute features of a particular access control level value
    /// </summary>
    [DataContract]
    [ProtoContract]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "In the same file to allow for common operations.")]
    public class AccessControlLevelValues
    {
        /// <summary>
        /// Unique identifier of the access control level
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        /// <summary>
        /// Name of the access control level
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string Name { get; private set; }

        /// <summary>
        /// Password to access the level
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Password { get; private set; }

        /// <summary>
        /// Indicates if a password is required to access the level
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public bool RequiresPassword { get; private set; }

        /// <summary>
        /// Dictionary of enabled features
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        private Dictionary<AccessControlledFeature, bool> Features { get; }

        /// <summary>
        /// Constructs the AccessControlLevelValue object
        /// </summary>
        public AccessControlLevelValues(Guid id, string name, string pwd, bool pwdRequired, Dictionary<AccessControlledFeature, bool> features)
        {
            // Name is stored as given and may be null; only the password is defaulted.
            Id = id;
            Name = name;
            // A null password becomes empty so the field always holds a string on the wire.
            Password = pwd ?? string.Empty;
            RequiresPassword = pwdRequired;
            // The dictionary is held as given, not copied; null here makes IsFeatureEnabled fail.
            Features = features;
        }

        /// <summary>
        /// Parameterless Constructor, use for serialization
        /// </summary>
        public AccessControlLevelValues()
        {
            // Deserialisation fills this dictionary in place, because the property has no setter.
            Features = new Dictionary<AccessControlledFeature, bool>();
        }

        /// <summary>
        /// Indicates if the AccessControlledFeature is enabled in this AccessControlLevelValue
        /// </summary>
        public bool IsFeatureEnabled(AccessControlledFeature feature)
        {
            // A feature missing from the dictionary counts as disabled, so a level saved before a
            // feature existed grants no access to it.
            return ((IReadOnlyDictionary<AccessControlledFeature, bool>)Features).TryGetValueOrDefault(feature, false);
        }

        /// <summary>
        /// Indicates if an AccessControlledFeature represented by its string value is enabled in this AccessControlLevelValue
        /// </summary>
        public bool IsFeatureEnabled(string feature)
        {
            // The name must match a display name exactly, with case; an unknown name returns false
            // without a lookup.
            return AccessControlFeatures.GetAccessControlledFeature(feature, out AccessControlledFeature enumValue) && IsFeatureEnabled(enumValue);
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The password is left out so log output never exposes it.
            sb.Append($"Unique ID: {Id}, ");

            // do not show password
            sb.Append($"Name: {Name}, Password: <Hidden>, RequiresPassword : {RequiresPassword}");

            return sb.ToString();
        }
    }
}
