using System;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class TextLabelAndRegularEventArgs
        : EventArgs
    {
        /// <summary>
        /// Label may be null or empty; the two mean different things, as described on Label.
        /// </summary>
        public TextLabelAndRegularEventArgs(string label, int regular)
        {
            Label = label;
            Regular = regular;
        }

        /// <summary>
        /// A string label of a text button.
        /// 
        /// null = no text on buttons
        /// empty string = blank text (e.g. floating volume button)
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// (port) regular of the listener function (as opposed to the label index)
        /// </summary>
        public int Regular { get; }
    }
}
