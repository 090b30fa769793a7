/*
 * Device settings for a live recorder, adding a recorder number and a rehearse-mode flag, both
 * nullable so an unset value stays distinct.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class LiveRecorderSettings : DeviceSettings, IDeepCloneable
    {
        public const int NotInUse = 0;

        public LiveRecorderSettings()
        {
        }

        public LiveRecorderSettings(LiveRecorderSettings other) : base(other)
        {
            RecorderNumber = other.RecorderNumber;
            RehearseModeEngaged = other.RehearseModeEngaged;
        }

        [DataMember]
        [ProtoMember(1)]
        public int? RecorderNumber { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public bool? RehearseModeEngaged { get; set; }

        public object DeepClone()
        {
            // Built through the copy constructor, which copies the base and recorder members but
            // shares the Classification instance.
            return new LiveRecorderSettings(this);
        }
    }
}
