/*
 * Identifies one plugin instance by regularity and regular, the track it sits on, its slot and a
 * host track index, as a serializable data contract with value equality. DisplayIndex picks the
 * host index when it is positive and the slot otherwise, and the extension methods turn records
 * into RegularityRegularValueEventArgs payloads or short name-and-position labels.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.Enums.DawControl;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class PluginInformation
    {
        public PluginInformation(AssignerRegularity pluginRegularity, int pluginRegular, string trackName, int pluginSlot, int dawTrackIndex)
        {
            PluginRegularity = pluginRegularity;
            PluginRegular = pluginRegular;
            TrackName = trackName;
            PluginSlot = pluginSlot;
            DawTrackIndex = dawTrackIndex;
        }

        /// <summary>
        /// Leaves DawTrackIndex at 0, so DisplayIndex for a record built here falls back to
        /// PluginSlot.
        /// </summary>
        public PluginInformation(RegularAndRegularity pluginRegularAndRegularity, string trackName, int pluginSlot)
        {
            PluginRegularity = pluginRegularAndRegularity.Regularity;
            PluginRegular = pluginRegularAndRegularity.Regular;
            TrackName = trackName;
            PluginSlot = pluginSlot;
        }

        public PluginInformation()
        {
        }

        [DataMember(Name = "PluginRegularity")]
        [ProtoMember(1)]
        public AssignerRegularity PluginRegularity { get; private set; }

        [DataMember(Name = "PluginRegular")]
        [ProtoMember(2)]
        public int PluginRegular { get; private set; }

        [DataMember(Name = "TrackName")]
        [ProtoMember(3)]
        public string TrackName { get; private set; }

        [DataMember(Name = "PluginSlot")]
        [ProtoMember(4)]
        public int PluginSlot { get; private set; }

        [DataMember(Name = "DawTrackIndex")]
        [ProtoMember(5)]
        public int DawTrackIndex { get; private set; }

        /// <summary>
        /// Treats zero and negative DawTrackIndex as unset: with DawTrackIndex 0 and PluginSlot 3
        /// it returns 3, with DawTrackIndex 5 it returns 5.
        /// </summary>
        public int DisplayIndex
        {
            get
            {
                if (DawTrackIndex > 0)
                {
                    return DawTrackIndex;
                }
                else
                {
                    return PluginSlot;
                }
            }
        }

        /// <summary>
        /// Checks all five serialized members; TrackName compares through object.Equals, which is
        /// ordinal and case-sensitive for strings and treats two nulls as equal. A derived-type
        /// instance never equals a base one.
        /// </summary>
        public bool Equals(PluginInformation other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.GetType() != GetType())
            {
                return false;
            }

            if (PluginRegularity.Equals(other.PluginRegularity))
            {
                if (PluginRegular.Equals(other.PluginRegular))
                {
                    if (object.Equals(TrackName, other.TrackName))
                    {
                        if (PluginSlot.Equals(other.PluginSlot))
                        {
                            return DawTrackIndex.Equals(other.DawTrackIndex);
                        }
                    }
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // obj is typed as object, so this is a reference test; any other type becomes null
            // through as and compares unequal.
            if (obj == this)
            {
                return true;
            }
            return Equals(obj as PluginInformation);
        }

        public override int GetHashCode()
        {
            // A null TrackName contributes 0 to the hash.
            int nameHash = TrackName == null ? 0 : TrackName.GetHashCode();

            return (int)PluginRegularity << 20 + PluginRegular << 10 + PluginSlot + DawTrackIndex ^ nameHash;
        }

        /// <summary>
        /// Omits DawTrackIndex, so two records that Equals tells apart can print the same.
        /// </summary>
        public override string ToString()
        {
            return $"[{PluginRegularity} {PluginRegular} '{TrackName}' {PluginSlot}]";
        }
    }

    public static class PluginInformationEx
    {
        /// <summary>
        /// Keeps only the regularity and regular; track name, slot and host index are dropped.
        /// </summary>
        public static RegularityRegularValueEventArgs GetValueEventArgs(this PluginInformation info)
        {
            return new RegularityRegularValueEventArgs(info.PluginRegularity, info.PluginRegular);
        }

        /// <summary>
        /// ConvertAll builds a new list in the same order, one payload per record.
        /// </summary>
        public static List<RegularityRegularValueEventArgs> GetValueEventArgsList(this List<PluginInformation> infos)
        {
            return infos.ConvertAll(i => i.GetValueEventArgs());
        }

        /// <summary>
        /// Uses DisplayIndex for the position, so a record on track "Drums" with slot 3 and no host
        /// index gives [Drums 3].
        /// </summary>
        public static string GetNameAndPosStr(this PluginInformation info)
        {
            return string.Format("[{0} {1}]", info.TrackName, info.DisplayIndex);
        }
    }
}
