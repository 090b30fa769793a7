/*
 * Enum prepare message whose entry names come from a caller-supplied dictionary where possible.
 * Any entry without a non-blank custom name falls back to the enum helper's display name. The
 * names are rebuilt on every ValidEnumEntryNames read, so a dictionary set through
 * SetCustomEntryNames applies from the next read.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public class CustomEntryNamesEnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs<TEnum> where TEnum : struct
    {
        private Dictionary<TEnum, string> m_customEntryNames;

        public CustomEntryNamesEnumPrepareEventArgs()
        {
        }

        public CustomEntryNamesEnumPrepareEventArgs(Dictionary<TEnum, string> customEntryNames)
        {
            // The dictionary is stored by reference; later edits to it change the names produced.
            m_customEntryNames = customEntryNames;
        }


        public override string[] ValidEnumEntryNames => GetEnumEntryNamesFromDictionaryOrHelper(ValidEnumEntries).ToArray();


        public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNamesDictionary)
        {
            m_customEntryNames = customEntryNamesDictionary;
        }


        private IEnumerable<string> GetEnumEntryNamesFromDictionaryOrHelper(IEnumerable<TEnum> validEnumEntries)
        {
            // Names are yielded in ValidEnumEntries order, so each name lines up by index with its
            // entry.
            foreach (TEnum enumEntry in validEnumEntries)
            {
                // A null dictionary, a missing key, or an empty or whitespace name all fall back
                // to the helper's display name.
                if (m_customEntryNames != null
                    && m_customEntryNames.TryGetValue(enumEntry, out string entryName)
                    && !string.IsNullOrWhiteSpace(entryName))
                {
                    yield return entryName;
                }
                else
                {
                    yield return EnumValueHelper<TEnum>.GetEnumValueDisplayName(enumEntry);
                }
            }
        }
    }
}
