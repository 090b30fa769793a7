/*
 * Base class that keeps one temporary-display scribble per channel of a port, keyed by channel
 * regular, and exposes the default and temporary label handlers that subclasses assign. Subclasses
 * fill the map by calling CreateNameValueScribbleFunctions in their constructors. The text setters
 * silently ignore regulars that have no scribble.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System.Collections.Generic;
    using AssignerLib;
    using NetworkTypes;

    public class NameValueLabelGenerator
    {
        public IHandlesScribbbleLabels DefaultNameValueScribHandler { get; protected set; }
        public IHandlesScribbbleLabels TempNameValueScribHandler { get; protected set; }
        protected int PortRegular { get; }
        protected Dictionary<int, TempTimedDisplayScribble> ScribbleFunctions { get; } = new Dictionary<int, TempTimedDisplayScribble>();

        public NameValueLabelGenerator(int port)
        {
            PortRegular = port;
        }

        internal void SetDefaultNameText(int regular, string nameText)
        {
            if (ScribbleFunctions.TryGetValue(regular, out TempTimedDisplayScribble scribbleValues))
            {
                scribbleValues.SetDefaultText(nameText);
            }
        }

        internal void SetTempNameText(int regular, string nameText)
        {
            if (ScribbleFunctions.TryGetValue(regular, out TempTimedDisplayScribble scribbleValues))
            {
                // Temporary text stays up for 3000 ms, unless the hold switch keeps it on screen.
                scribbleValues.SetTemporaryText(nameText, 3000);
            }
        }

        protected void CreateNameValueScribbleFunctions(string scribbleFuncName)
        {
            // Every subclass uses the HuiChannelMode regularity here, and only the function name
            // differs; a duplicate channel regular would make Dictionary.Add throw.
            foreach (int chanRegular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(PortRegular))
            {
                TempTimedDisplayScribble scribbles = new TempTimedDisplayScribble(scribbleFuncName, Regularity.Daw.DefaultClientGroup.HuiChannelMode.Regularity, chanRegular);
                ScribbleFunctions.Add(chanRegular, scribbles);
            }
        }
    }
}
