/*
 * Publishes track names for one port's DAW channels. For each channel regular it creates a
 * read-only string function for the name and a read-only LED function for whether the track is
 * active. HandleScribbleLabel sends the text to the first and lights the second when the text is
 * non-empty.
 */
using PRIRORA.AssignerLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiTrackNameFunctions
        : IHandlesScribbbleLabels
    //================================
    {
        private readonly int m_portRegular;
        private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_trackActiveFunctions = new Dictionary<int, ReadonlyLedAssignerFunction>();
        private readonly Dictionary<int, ReadonlyStringAssignerFunction> m_labelFunctions = new Dictionary<int, ReadonlyStringAssignerFunction>();

        public HuiTrackNameFunctions(int portRegular, string scribbleFunctionName, string activeFunctionName)
        //------------------------------------------------------------------------------------------
        {
            m_portRegular = portRegular;
            CreateFunctions(scribbleFunctionName, activeFunctionName);
        }

        /// <summary>
        /// Returns a new array on each read, in the dictionary's key order; callers pair it with
        /// labels by index.
        /// </summary>
        public IReadOnlyList<int> LabelRegulars { get { return m_labelFunctions.Keys.ToArray(); } }

        public void HandleScribbleLabel(int regular, string text)
        {
            // Regulars not on this port are ignored.
            if (m_labelFunctions.ContainsKey(regular))
            {
                m_labelFunctions[regular].SendValue(text);
                // Null or empty text turns the LED Off and any other text lights it; for example,
                // "Kick" gives Lit and "" gives Off.
                m_trackActiveFunctions[regular].SendLedStatusToDisplays(string.IsNullOrEmpty(text) ? NetworkTypes.LedStatus.Off : NetworkTypes.LedStatus.Lit);
            }
        }

        private void CreateFunctions(string scribbleFuncName, string activeFuncName)
        {
            foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular))
            {
                m_labelFunctions[regular] = new ReadonlyStringAssignerFunction(scribbleFuncName, NetworkTypes.AssignerRegularity.ControlRoom, regular);
                // The active LED starts Off until a label arrives.
                m_trackActiveFunctions[regular] = new ReadonlyLedAssignerFunction(activeFuncName, NetworkTypes.AssignerRegularity.ControlRoom, regular, 0, NetworkTypes.LedStatus.Off);
            }
        }
    }
}
