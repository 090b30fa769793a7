/*
 * Describes one application's display state. On top of the identity, screen and alive flag kept by
 * the base type, it adds availability, the screen a channel view is locked to, visibility and a
 * first-registration flag. The full constructor sets every value from its arguments. The short one
 * assumes an alive, available application with no locked screen. Both call MarkAsProgrammaticInput
 * only after their values are set.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System.Runtime.Serialization;
    using System.Text;
    using ProtoBuf;
    using PRIRORA.NetworkTypes;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewDisplayValueEventArgs : ApplicationViewValueEventArgs
    {
        /// <summary>
        /// Protobuf-net writes a subclass's tags inside its own sub-message, so tag 1 here does not
        /// clash with the base type's ApplicationUniqueId tag 1.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public bool IsAvailable { get; private set; }
        
        [DataMember]
        [ProtoMember(2)]
        public ScreenID ChannelViewLockedToScreenId { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Only the short constructor can set this; the full constructor leaves it false.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public bool FirstRegistration { get; private set; }

        #region public constructor

        public ApplicationViewDisplayValueEventArgs(long appUniqueId,
            ScreenViewMenuRootItem name,
            bool alive,
            bool isAvailable,
            ScreenID screenId,
            ScreenID channelViewLockedId,
            bool isVisible)
            : base(appUniqueId, name, screenId, alive)
        {
            IsAvailable = isAvailable;
            ChannelViewLockedToScreenId = channelViewLockedId;
            IsVisible = isVisible;
            MarkAsProgrammaticInput();
        }

        public ApplicationViewDisplayValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId, bool isVisible, bool firstRegistration = false)
            : base(appUniqueId, name, screenId, true)
        {
            IsAvailable = true;
            ChannelViewLockedToScreenId = ScreenID.NotDefined;
            IsVisible = isVisible;
            FirstRegistration = firstRegistration;
            MarkAsProgrammaticInput();
        }

        #endregion

        public ApplicationViewDisplayValueEventArgs()
        {
        }

        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString());
            sb.Append(" ");
            sb.AppendLine(string.Format("IsAvailable: {0}", IsAvailable));
            sb.AppendLine(string.Format("Channel View LockedId: {0}", ChannelViewLockedToScreenId));
            sb.AppendLine(string.Format("IsVisible: {0}, FirstRegistration: {1}", IsVisible, FirstRegistration));
          
            return sb.ToString();
        }
    }
}
