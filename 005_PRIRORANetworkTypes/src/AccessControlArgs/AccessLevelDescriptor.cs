using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// A set of Access Level data that can be manipulated in the UI
    /// </summary>
    [ProtoContract]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "In the same file to allow for common operations.")]
    public class AccessLevelDescriptor
    {
        /// <summary>
        /// Unique identifier of the access level
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; set; }

        /// <summary>
        /// Backing field for the Name property
        /// </summary>
        [ProtoMember(2)]
        private string m_name;

        /// <summary>
        /// The Name property
        /// </summary>
        public string Name
        {
            get => m_name;

            set
            {
                // Setting a value equal to the current one still raises the change event.
                m_name = value;

                // signal that the name has changed. Clients can invoke methods on collections using this indirecty
                OnAccessLevelChanged();
            }
        }

        /// <summary>
        /// Backing field for the Password property
        /// </summary>
        [ProtoMember(3)]
        private string m_password;

        /// <summary>
        /// The Password property
        /// </summary>
        public string Password
        {
            get => m_password;

            set
            {
                // A null password is allowed through here, unlike the empty string the constructor
                // sets.
                m_password = value;

                // signal that the password has changed. Clients can invoke methods on collections using this indirectly
                OnAccessLevelChanged();
            }
        }

        /// <summary>
        /// Indicates if the access level may be deleted
        /// </summary>
        [ProtoMember(4)]
        public bool CanBeDeleted { get; set; }

        /// <summary>
        /// Indicates if the access level may be renamed
        /// </summary>
        [ProtoMember(5)]
        public bool CanBeRenamed { get; set; }

        /// <summary>
        /// Indicates if the access level may be reordered in the displayed list
        /// </summary>
        [ProtoMember(6)]
        public bool CanBeReorderedInList { get; set; }

        /// <summary>
        /// Indicates if the set of features in the access level may be altered
        /// </summary>
        [ProtoMember(7)]
        public bool CanChangeEnabledFeatures { get; set; }

        /// <summary>
        /// The set of features that are enabled in this access level
        /// </summary>
        [ProtoMember(8)]
        public HashSet<AccessControlledFeature> EnabledAccessControlledFeatures { get; set; }

        /// <summary>
        /// Indicates if the password for this access level is required
        /// </summary>
        [ProtoMember(9)]
        public bool RequiresPassword { get; set; }

        /// <summary>
        /// The event to notify when a node has been changed (for UI support)
        /// </summary>
        public event EventHandler AccessLevelChanged;

        /// <summary>
        /// Parameterless constructor. Generates a unique ID for this access level
        /// </summary>
        public AccessLevelDescriptor()
        {
            // Each new descriptor gets a fresh id; deserialisation then overwrites it with the id
            // sent.
            Id = Guid.NewGuid();
            EnabledAccessControlledFeatures = new HashSet<AccessControlledFeature>();
            // Set through the property so the change event fires, though no handler can be
            // attached yet.
            Password = "";
        }

        /// <summary>
        /// Constructor where the name of the access level can be supplied
        /// </summary>
        public AccessLevelDescriptor(string name)
            : this()
        {
            // Name is set after the chained constructor has filled the id, feature set and
            // password.
            Name = name;
        }

        /// <summary>
        /// Adds the supplied feature to the access level if it is allowed
        /// </summary>
        /// <param name="newFeature">The new feature to give to an access level</param>
        public void AddFeature(AccessControlledFeature newFeature)
        {
            // When changes are locked the call does nothing and raises no event.
            if (!CanChangeEnabledFeatures)
            {
                return;
            }

            // Adding a feature already present leaves the set as it is but still raises the change
            // event.
            EnabledAccessControlledFeatures.Add(newFeature);

            // signal that the feature set has changed : not strictly necessary, but might be useful for clients
            OnAccessLevelChanged();
        }

        /// <summary>
        /// Removes the supplied feature from the access level if it is allowed
        /// </summary>
        /// <param name="featureToRemove">The feature to remove from an access level</param>
        public void RemoveFeature(AccessControlledFeature featureToRemove)
        {
            if (!CanChangeEnabledFeatures)
            {
                return;
            }

            // Removing a feature not present does nothing to the set but still raises the change
            // event.
            EnabledAccessControlledFeatures.Remove(featureToRemove);

            // signal that the feature set has changed : not strictly necessary, but might be useful for clients
            OnAccessLevelChanged();
        }

        /// <summary>
        /// Render this acl descriptor
        /// </summary>
        public override string ToString()
        {
            string opener = base.ToString() + "[" + Environment.NewLine;

            string id = "Id: " + Id.ToString() + Environment.NewLine;

            string name = "Name: " + Name + Environment.NewLine;

            // The password is never written out, only a placeholder.
            string pw = "Pswd:<Hidden>" + Environment.NewLine;

            string delete = "CanBeDeleted: " + CanBeDeleted.ToString() + Environment.NewLine;

            string rename = "CanBeRenamed: " + CanBeRenamed.ToString() + Environment.NewLine;

            string reorder = "CanBeReorderedInList: " + CanBeReorderedInList.ToString() + Environment.NewLine;

            string canChange = "CanChangeEnabledFeatures: " + CanChangeEnabledFeatures.ToString() + Environment.NewLine;

            // Features are listed in set order, each followed by a space; an empty set gives "{}".
            string features = EnabledAccessControlledFeatures.Aggregate(string.Empty, (current, enabledFeature) => current + enabledFeature.ToString() + " ");
            features = "EnabledAccessControlledFeatures = {" + features + "}" + Environment.NewLine;

            string closer = "]" + Environment.NewLine;

            return opener + "    " + id + "    " + name + "    " + pw + "    " + delete + "    " + rename + "    " + reorder + "    " + canChange + "    " + features + closer;
        }

        /// <summary>
        /// Private event signalling helper function for UI (should only affect view models and not network data synchronisation)
        /// </summary>
        protected virtual void OnAccessLevelChanged()
        {
            // Only local handlers hear this; the event is not sent over the network.
            AccessLevelChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
