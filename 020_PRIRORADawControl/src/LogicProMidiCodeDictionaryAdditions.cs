/*
 * Holds message codes kept apart from LogicProMcuSharedMidiCodeDictionary: the View buttons at 62
 * to 69, and AmTrim, Group, Nudge, TcDrop, TcReplace and TcSolo at 76, 79, 85, 87, 88 and 90. Each
 * of these is a number the shared table leaves unused, so no note number appears in both tables.
 * Lookups go through McuMidiCodeDictionary and return null for anything not listed.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    public class LogicProMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// As per Logic ProControl manual Sept 2018 - but only messages in the official PRIRORA comms protocol (i.e. not all of them) 
        /// </summary>
        static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.ViewMidiTracks,     new DawMessageCodeInfo(62,      false) },
            { DawControlMessage.ViewInputs,         new DawMessageCodeInfo(63,      false) },
            { DawControlMessage.ViewAudioTracks,    new DawMessageCodeInfo(64,      false) },
            { DawControlMessage.ViewAudioInst,      new DawMessageCodeInfo(65,      false) },
            { DawControlMessage.ViewAux,            new DawMessageCodeInfo(66,      false) },
            { DawControlMessage.ViewBusses,         new DawMessageCodeInfo(67,      false) },
            { DawControlMessage.ViewOutputs,        new DawMessageCodeInfo(68,      false) },
            { DawControlMessage.ViewUser,           new DawMessageCodeInfo(69,      false) },

            { DawControlMessage.AmTrim,             new DawMessageCodeInfo(76,      true) },

            { DawControlMessage.Group,              new DawMessageCodeInfo(79,      true) },

            { DawControlMessage.Nudge,              new DawMessageCodeInfo(85,      true) },

            { DawControlMessage.TcDrop,             new DawMessageCodeInfo(87,      true) },
            { DawControlMessage.TcReplace,          new DawMessageCodeInfo(88,      true) },
            { DawControlMessage.TcSolo,             new DawMessageCodeInfo(90,      true) },
        };

        /// <summary>
        /// Every instance shares the one static table by reference.
        /// </summary>
        public LogicProMidiCodeDictionaryAdditions()
            : base(s_messageToMidiNoteOn)
        {
        }
    }
}
