/*
 * Base message for application view events, holding the unique id, name, screen and alive flag
 * that the display, select, setup and visibility messages extend. All setters are private, so
 * subclasses set these values only through the constructors. ToString starts from the
 * ValueEventArgs text and ends each group of values with a line break, and the subclasses append
 * their own values after that.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System.Runtime.Serialization;
    using System.Text;
    using ProtoBuf;
    using PRIRORA.NetworkTypes;

    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(ApplicationViewDisplayValueEventArgs))]
    [ProtoInclude(101, typeof(ApplicationViewSelectValueEventArgs))]
    [ProtoInclude(102, typeof(ApplicationViewSetupValueEventArgs))]
    [ProtoInclude(103, typeof(ApplicationViewVisibilityValueEventArgs))]
    [KnownType(typeof(ApplicationViewDisplayValueEventArgs))]
    [KnownType(typeof(ApplicationViewSelectValueEventArgs))]
    [KnownType(typeof(ApplicationViewSetupValueEventArgs))]
    [KnownType(typeof(ApplicationViewVisibilityValueEventArgs))]
    public class ApplicationViewValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public long ApplicationUniqueId { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public ScreenViewMenuRootItem ApplicationName { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public ScreenID ScreenId { get; private set; }

        [DataMember]
        [ProtoMember(4)]
        public bool IsAlive { get; private set; }

        #region public constructor

        public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId, bool alive)
        {
            ApplicationUniqueId = appUniqueId;
            ApplicationName = appName;
            ScreenId = screenId;
            IsAlive = alive;
        }

        /// <summary>
        /// Same as the four-argument form, with alive fixed to true.
        /// </summary>
        public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId)
        {
            ApplicationUniqueId = appUniqueId;
            ApplicationName = appName;
            ScreenId = screenId;
            IsAlive = true;
        }

        #endregion

        public ApplicationViewValueEventArgs()
        {
        }

        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString());
            sb.Append(" ");
            sb.AppendLine(string.Format("Unique ID: {0},", ApplicationUniqueId));
            sb.AppendLine(string.Format("Application Name: {0}, ScreenId: {1},", ApplicationName, ScreenId));
            sb.AppendLine(string.Format("Alive: {0}", IsAlive));

            return sb.ToString();
        }
    }
}
