/*
 * Carries only an application name. The unique id is 0, the screen is NotDefined, and the base
 * three-argument constructor sets the alive flag to true. It adds no serialized members of its
 * own.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System.Runtime.Serialization;
    using ProtoBuf;
    using PRIRORA.NetworkTypes;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewSetupValueEventArgs : ApplicationViewValueEventArgs
    {
        public ApplicationViewSetupValueEventArgs(ScreenViewMenuRootItem name)
            : base(0L, name, ScreenID.NotDefined)
        {
        }

        public ApplicationViewSetupValueEventArgs()
        {
        }
    }
}
