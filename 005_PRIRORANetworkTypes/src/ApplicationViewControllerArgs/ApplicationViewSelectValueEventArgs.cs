/*
 * Carries an application's Show flag for a given screen, together with the base type's identity,
 * screen and alive values.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System.Runtime.Serialization;
    using ProtoBuf;
    using PRIRORA.NetworkTypes;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewSelectValueEventArgs : ApplicationViewValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public bool Show { get; private set; }

        #region public constructor

        public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId, bool show, bool alive)
            : base(appUniqueId, name, screenId, alive)
        {
            Show = show;
        }

        /// <summary>
        /// Short form for the common case: the application is alive and shown.
        /// </summary>
        public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId)
            : base(appUniqueId, name, screenId, true)
        {
            Show = true;
        }

        #endregion

        public ApplicationViewSelectValueEventArgs()
        {
        }

        /// <summary>
        /// The base text ends with a line break, so " Show=..." starts on a new line, after the
        /// alive line.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + string.Format(" Show={0}", Show);
        }
    }
}
