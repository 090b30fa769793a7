using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// Text the DAW shows: a track name, a scribble strip, the timecode. The surface shows at most
    /// maxLength characters of it.
    /// </summary>
    public class LabelDawAssignerFunction : DawAssignerFunction
    {
        private readonly int m_maxLength;
        private readonly bool m_trimText;

        /// <param name="trimText">Drops the spaces the DAW pads the text with before it is
        /// shown.</param>
        public LabelDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage, int maxLength,
                                        DisplayAs displayAs = DisplayAs.DisplayAsString, bool trimText = false)
            : base(functionId, displayAs, legends, TextValueEventArgs.EmptyString, new[] { dawControlMessage }, inputValid: InputValidity.Invalid)
        {
            m_maxLength = maxLength;
            m_trimText = trimText;
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is StringDawControlValue text)
            {
                string label = text.Value ?? string.Empty;
                if (m_trimText)
                {
                    label = label.Trim();
                }
                if (label.Length > m_maxLength)
                {
                    label = label.Substring(0, m_maxLength);
                }
                SendToDisplays(new TextValueEventArgs(label));
            }
        }
    }
}
