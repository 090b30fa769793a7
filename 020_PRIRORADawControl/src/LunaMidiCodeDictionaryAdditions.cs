/*
 * Holds a small table that differs from LogicProMcuSharedMidiCodeDictionary. AssignSend, AssignEQ,
 * F1 and F2 are listed with InvalidMcuCode (int.MaxValue), so a lookup for them returns an entry
 * with that code instead of null. The numbers those four messages have in the shared table (41,
 * 44, 54, 55) are given here to ShowSends, ShowCues, MixerTimeline and SpillMain.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// As per Luna 3.3.2 v00.30 MCU implemetation (see luna-dk-user-manual.pdf)
    /// </summary>
    public class LunaMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// TcSolo, AmTrim and Group use the same numbers (90, 76, 79) as in
        /// LogicProMidiCodeDictionaryAdditions.
        /// </summary>
        static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.AssignSend,         new DawMessageCodeInfo(InvalidMcuCode) },
            { DawControlMessage.AssignEQ,           new DawMessageCodeInfo(InvalidMcuCode) },
            { DawControlMessage.F1,                 new DawMessageCodeInfo(InvalidMcuCode) },
            { DawControlMessage.F2,                 new DawMessageCodeInfo(InvalidMcuCode) },

            // Lunas 'Function keys'...
            { DawControlMessage.MixerTimeline,      new DawMessageCodeInfo(54, false) },
            { DawControlMessage.SpillMain,          new DawMessageCodeInfo(55, true) },

            { DawControlMessage.ShowCues,           new DawMessageCodeInfo(44, true) },
            { DawControlMessage.ShowSends,          new DawMessageCodeInfo(41, true) },

            { DawControlMessage.TcSolo,             new DawMessageCodeInfo(90, true) },

            { DawControlMessage.AmTrim,             new DawMessageCodeInfo(76, true) },

            { DawControlMessage.Group,              new DawMessageCodeInfo(79, true) }
        };

        public LunaMidiCodeDictionaryAdditions()
            : base(s_messageToMidiNoteOn)
        {
        }
    }
}
