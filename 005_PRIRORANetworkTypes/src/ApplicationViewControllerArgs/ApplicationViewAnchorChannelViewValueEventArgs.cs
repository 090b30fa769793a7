/*
 * Carries whether a channel view is anchored and the screen it is locked to, as a message for both
 * DataContract serialization and protobuf-net. The full constructor sets both values once and they
 * are only read afterwards; ToString prints them on one line.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewAnchorChannelViewValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public bool IsAnchored { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public ScreenID LockedToScreenId { get; private set; }

        public ApplicationViewAnchorChannelViewValueEventArgs(bool anchored, ScreenID lockedScreenId)
        {
            IsAnchored = anchored;
            LockedToScreenId = lockedScreenId;
        }

        public ApplicationViewAnchorChannelViewValueEventArgs()
        {
        }

        public override string ToString()
        {
            return string.Format("IsAnchored {0}, ScreenID {1}", IsAnchored, LockedToScreenId);
        }
    }
}
