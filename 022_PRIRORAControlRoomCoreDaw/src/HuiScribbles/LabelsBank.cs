/*
 * Stores one text label per DAW channel regular of a port. Each label starts at a default that is
 * null or empty, depending on the constructor flag. Labels are read and written by regular, can
 * all be reset together, and can be queried for the non-empty ones.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class LabelsBank
        //=================
    {
        /// <summary>
        /// Mutable holder, so a label can change without replacing its dictionary entry.
        /// </summary>
        private class Wrapper
        {
            public string Label { get; set; }
            public int Key { get; set; }
        }
        private readonly Dictionary<int, Wrapper> m_labels = new Dictionary<int, Wrapper>();

        public LabelsBank(int portRegular, bool useNullStringsAsDefault)
        {
            DefaultLabelValue = useNullStringsAsDefault ? null : String.Empty;
            LabelKeys = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular);
            foreach (var labelKey in LabelKeys)
            {
                m_labels[labelKey] = new Wrapper { Label = DefaultLabelValue, Key = labelKey };
            }
        }

        public IEnumerable<int> LabelKeys { get; }
        public string DefaultLabelValue { get; }
        /// <summary>
        /// Throws InvalidOperationException if the port yields no regulars, since Max then has no
        /// element to return.
        /// </summary>
        public int HighestLabelRegular { get { return m_labels.Keys.Max(); }  }

        public string GetLabel(int key)
        {
            if (m_labels.ContainsKey(key))
            {
                return m_labels[key].Label;
            }
            // An unknown key throws rather than returning the default.
            throw new ArgumentException("Bad key for GetLabel: " + key, nameof(key));
        }

        public void SetLabel(int key, string label)
        {
            if (m_labels.ContainsKey(key))
            {
                m_labels[key].Label = label;
            }
            else
            {
                throw new ArgumentException("Bad key for SetLabel: " + key, nameof(key));
            }
        }

        public void SetAllToDefault()
        {
            // SetLabel changes only the Wrapper and not the dictionary, so setting labels while
            // enumerating m_labels leaves the collection unmodified.
            m_labels.ForEach(kvp => SetLabel(kvp.Key, DefaultLabelValue));
        }

        public IReadOnlyCollection<string> CurrentLabels
        {
            get { return m_labels.Values.Select(v => v.Label).ToList(); }
        }

        public HashSet<int> GetNonEmptyLabelKeys()
        {
            // Null and empty labels both count as empty.
            return m_labels.Where(v => !String.IsNullOrEmpty(v.Value.Label)).Select(x => x.Key).ToHashSet();
        }
    }
}
