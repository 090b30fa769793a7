/*
 * File metadata for a saved path preset: the regularity it was saved with and a list of
 * PresetUISection values without repeats. An obsolete single-section member is still serialized
 * under tag 1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class PathPresetFileMetadata : FileMetadata
    {
        [DataMember, ProtoMember(1)]
        [Obsolete("Superseded by SavedPresetUISectionList")]  
        public PresetUISection SavedPresetUISection { get; set; }

        //If the path has been saved including the regular then this will hold the regularity it was saved with (in case the user has changed it and saves)
        [DataMember, ProtoMember(2)]
        public AssignerRegularity SavedPresetPathRegularity { get; set; }

        [DataMember, ProtoMember(3)]
        public List<PresetUISection> SavedPresetUISectionList { get; private set; }

        public PathPresetFileMetadata()
        {
            SavedPresetUISectionList = new List<PresetUISection>();
        }

        /// <summary>
        /// Skips any item the list already Contains, so adding through these methods keeps the list
        /// free of repeats, in order of first addition.
        /// </summary>
        public void AddPresetUISectionToList(PresetUISection sectionToAdd)
        {
            if (SavedPresetUISectionList.Contains(sectionToAdd))
                return;

            SavedPresetUISectionList.Add(sectionToAdd);
        }

        public void AddPresetUISectionsToList(IEnumerable<PresetUISection> sectionsToAdd)
        {
            // Items are added one at a time, so repeats inside the input are dropped as well:
            // existing [A] plus [B, A, B] gives [A, B].
            foreach (var presetUISection in sectionsToAdd)
            {
                AddPresetUISectionToList(presetUISection);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", base.ToString(), SavedPresetPathRegularity, string.Join(",",SavedPresetUISectionList));
        }
    }
}
