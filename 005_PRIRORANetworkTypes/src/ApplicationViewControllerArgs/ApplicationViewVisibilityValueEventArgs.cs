using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.AccessControlArgs;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    /// <summary>
    /// The event args for the application view visibility events.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ApplicationViewVisibilityValueEventArgs : ApplicationViewValueEventArgs
    {
        /// <summary>
        /// Indication of the visibility of the view
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appUniqueId">The unique identifier of the application</param>
        /// <param name="name">The name of the application</param>
        /// <param name="visible">True if the view is visible (unblocked)</param>
        /// <param name="screenId">The screen id of the surface</param>
        public ApplicationViewVisibilityValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, bool visible, ScreenID screenId)
            : base(appUniqueId, name, screenId)
        {
            // The base class stores the app id, name and screen.
            IsVisible = visible;
        }

        /// <summary>
        /// Parameterless constructor to support deserialisation. Use the other one.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:UnusedParameter", Justification = "This is here to add support for serialization.")]
        public ApplicationViewVisibilityValueEventArgs()
        {
        }
    }
}
