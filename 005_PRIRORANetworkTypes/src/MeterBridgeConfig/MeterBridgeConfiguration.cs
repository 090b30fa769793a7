using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using PRIRORA.UtilsLib;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// MeterBridge configuration
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming"), DataContract, ProtoContract]
    public class MeterBridgeConfiguration : FileSerializableObject<MeterBridgeConfiguration>, IXmlDeserializationCallback, ICloneable
    {
        #region Constants

        // Version numbers
        public const int CurrentMajorVersion = 1;
        public const int CurrentMinorVersion = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Field 1 is Bays, so the versions use fields 2 and 3. Changing these numbers breaks
        /// existing protobuf data.
        /// </summary>
        [XmlElement, ProtoMember(2)]
        public int MajorVersion { get; set; }

        [XmlElement, ProtoMember(3)]
        public int MinorVersion { get; set; }

        /// <summary>
        /// This property has no ProtoMember, so it is written only to XML and is lost in a protobuf
        /// round trip.
        /// </summary>
        [XmlElement]
        public int[] ScreenRemappingIndeces { get; set; }

        [DataMember, ProtoMember(1)]
        public BayConfig[] Bays { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public MeterBridgeConfiguration()
        {
            Bays = Array.Empty<BayConfig>();
        }

        /// <summary>
        /// Constructor - with NOT NULL [] indices, the order of the bays in the meter config
        /// will be de-referenced into the correct order based on the section positions
        /// </summary>
        /// <param name="bays">bay configurations</param>
        /// <param name="screenRemappingIndices">the screen remapping indices</param>
        public MeterBridgeConfiguration(BayConfig[] bays, int[] screenRemappingIndices = null)
        {
            Bays = bays;
            MajorVersion = CurrentMajorVersion;
            MinorVersion = CurrentMinorVersion;
            ScreenRemappingIndeces = screenRemappingIndices;
        }
        #endregion

        #region Statics

        /// <summary>
        /// IXmlDeserializationCallback implementation
        /// </summary>
        /// <param name="serializer">serialiser</param>
        public void OnXmlDeserialization(object serializer)
        {
            // Nothing to do here any more
        }

        /// <summary>
        /// Get a bay configuration for the specified screen index.
        /// Returns not null if there is a remapping for a bay index.
        /// </summary>
        /// <param name="index">index of bay (in mapping destination)</param>
        /// <param name="screenRemappingIndices">screen remapping indices object</param>
        /// <returns>bays mapped to their indexes</returns>
        public BayConfig TryGetRemappedBay(int index, int[] screenRemappingIndices)
        {
            // This also returns null when the indices are null, because a null length never equals
            // Bays.Length.
            if (Bays.Length != screenRemappingIndices?.Length)
            {
                return null;    // can't do any remapping
            }

            // The indices hold one-based screen numbers. If index + 1 is not found, IndexOf gives
            // -1 and null is returned.
            int remappedIndex = Array.IndexOf(screenRemappingIndices, index + 1);
            if (remappedIndex < 0)
            {
                return null;
            }
            BayConfig result = Bays[remappedIndex];
            // This changes the shared bay object itself, not a copy.
            result.Id = index + 1;

            return result;
        }

        /// <summary>
        /// Update meter configuration to the current version
        /// </summary>
        public void UpdateForCurrentVersion()
        {
            // Configurations older than version 1 keep their slots in MeterSlots. They are moved
            // into Slots as path meter slots, and MeterSlots is cleared.
            if ( MajorVersion < 1)
            {
                Bays.ForEach( bay =>
                {
                    if ( bay.MeterSlots == null )
                    {
                        return;
                    }
                    bay.Slots = bay.MeterSlots.Select(ConvertToSlotConfig).ToArray();
                    bay.MeterSlots = null;
                } );
            }

            // The version is stamped as current even when no conversion ran.
            MajorVersion = CurrentMajorVersion;
            MinorVersion = CurrentMinorVersion;
        }

        private static SlotConfig ConvertToSlotConfig(MeterSlotConfig msc)
        {
            if (msc == null)
            {
                // A null old slot stays a null entry in the new Slots array.
                return null;
            }

            return new PathMeterSlotConfig(msc.Row, msc.Column, msc.RowSpan, msc.ColumnSpan, msc.SourceRegularity, msc.SourceRegular);
        }

        public MeterBridgeConfiguration GetCopy()
        {
            return (MeterBridgeConfiguration)Clone();
        }

        public object Clone()
        {
            // Only the arrays are copied. The BayConfig objects are shared with the original, so
            // changing a bay changes both configurations.
            var copy = new MeterBridgeConfiguration
            {
                MajorVersion = MajorVersion,
                MinorVersion = MinorVersion,
                ScreenRemappingIndeces = this?.ScreenRemappingIndeces?.ToArray(),
                Bays = this?.Bays?.ToArray()
            };

            return copy;
        }

        #endregion
    }
}
