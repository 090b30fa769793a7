/*
 * Carries a snapshot of one destination's labels to LabelsUpdated subscribers and formats it for
 * tracing.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class TextLabelsCacheEventArgs : EventArgs
    {
        private readonly string[] m_labelStrings;

        public TextLabelsCacheEventArgs(string[] labelStrings, LabelDestination destination)
        {
            // The array reference is kept as given; TextLabelsCache passes a fresh ToArray result
            // for each event.
            m_labelStrings = labelStrings;
            LabelDestination = destination;
        }

        public LabelDestination LabelDestination { get; }

        public IReadOnlyCollection<string> Labels
        {
            get { return m_labelStrings; }
        }

        public override string ToString()
        {
            // A null array prints as "null" instead of throwing.
            return string.Format("{0} {1}", LabelDestination, m_labelStrings != null ? m_labelStrings.AsString(false, true) : "null");
        }
    }
}
