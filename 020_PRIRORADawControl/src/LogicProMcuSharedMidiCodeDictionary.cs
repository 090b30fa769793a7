/*
 * Supplies a fixed table from console control messages to MIDI note numbers for MCU note-on
 * messages, held in one static dictionary. The table is passed to McuMidiCodeDictionary, whose
 * McuMidiNoteOnCode returns the entry, or null for a message that is not listed. RecReady, Solo,
 * Cut, Select and ChVSel sit eight apart at 0, 8, 16, 24 and 32, before AssignTrack at 40. The
 * numbers run up to 120 with gaps. Among these gaps, 62 to 69, 76, 79, 85, 87, 88 and 90 are the
 * ones LogicProMidiCodeDictionaryAdditions uses. Entries given only a code use the one-argument
 * DawMessageCodeInfo constructor.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    public class LogicProMcuSharedMidiCodeDictionary : McuMidiCodeDictionary
    {
        /// <summary>
        /// As per Logic ProControl manual Sept 2018 - Logic 10.4.2 (additional messages are in another class)
        /// </summary>
        static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.RecReady,           new DawMessageCodeInfo( 0,      true) },
            { DawControlMessage.Solo,               new DawMessageCodeInfo( 8,      true) },
            { DawControlMessage.Cut,                new DawMessageCodeInfo(16,      true) },
            { DawControlMessage.Select,             new DawMessageCodeInfo(24,      true) },
            { DawControlMessage.ChVSel,             new DawMessageCodeInfo(32,      true) },

            { DawControlMessage.AssignTrack,        new DawMessageCodeInfo(40,      true) },
            { DawControlMessage.AssignSend,         new DawMessageCodeInfo(41,      true) },
            { DawControlMessage.AssignPanSur,       new DawMessageCodeInfo(42,      true) },
            { DawControlMessage.AssignPlugin,       new DawMessageCodeInfo(43,      true) },
            { DawControlMessage.AssignEQ,           new DawMessageCodeInfo(44,      true) },
            { DawControlMessage.AssignInst,         new DawMessageCodeInfo(45,      true) },

            { DawControlMessage.BanksBankLeft,      new DawMessageCodeInfo(46,      false) },
            { DawControlMessage.BanksBankRight,     new DawMessageCodeInfo(47,      false) },
            { DawControlMessage.BanksChanLeft,      new DawMessageCodeInfo(48,      false) },
            { DawControlMessage.BanksChanRight,     new DawMessageCodeInfo(49,      false) },

            { DawControlMessage.CsFlip,             new DawMessageCodeInfo(50,      true) },
            { DawControlMessage.GlobalView,         new DawMessageCodeInfo(51,      true) },

            { DawControlMessage.NameVal,            new DawMessageCodeInfo(52,      false) },
            { DawControlMessage.SmpteBeats,         new DawMessageCodeInfo(53,      false) },

            { DawControlMessage.F1,                 new DawMessageCodeInfo(54, false) },
            { DawControlMessage.F2,                 new DawMessageCodeInfo(55, false) },
            { DawControlMessage.F3,                 new DawMessageCodeInfo(56, false) },
            { DawControlMessage.F4,                 new DawMessageCodeInfo(57, false) },
            { DawControlMessage.F5,                 new DawMessageCodeInfo(58, false) },
            { DawControlMessage.F6,                 new DawMessageCodeInfo(59, false) },
            { DawControlMessage.F7,                 new DawMessageCodeInfo(60, false) },
            { DawControlMessage.F8,                 new DawMessageCodeInfo(61, false) },

            { DawControlMessage.EdShift,            new DawMessageCodeInfo(70, false) },
            { DawControlMessage.EdOption,           new DawMessageCodeInfo(71, false) },
            { DawControlMessage.EdCtrl,             new DawMessageCodeInfo(72, false) },
            { DawControlMessage.EdAlt,              new DawMessageCodeInfo(73, false) },

            { DawControlMessage.AmRead,             new DawMessageCodeInfo(74,      true) },
            { DawControlMessage.AmWrite,            new DawMessageCodeInfo(75,      true) },
            { DawControlMessage.AmTouch,            new DawMessageCodeInfo(77,      true) },
            { DawControlMessage.AmLatch,            new DawMessageCodeInfo(78,      true) },

            { DawControlMessage.EdSave,             new DawMessageCodeInfo(80,      true) },
            { DawControlMessage.EdUndo,             new DawMessageCodeInfo(81,      true) },
            { DawControlMessage.Cancel,             new DawMessageCodeInfo(82,      false) },
            { DawControlMessage.Enter,              new DawMessageCodeInfo(83,      false) },

            { DawControlMessage.Marker,             new DawMessageCodeInfo(84,      true) },

            { DawControlMessage.TcCycle,            new DawMessageCodeInfo(86,      true) },
            { DawControlMessage.TcClick,            new DawMessageCodeInfo(89,      true) },
            { DawControlMessage.TcRw,               new DawMessageCodeInfo(91,      true) },
            { DawControlMessage.TcFw,               new DawMessageCodeInfo(92,      true) },
            { DawControlMessage.TcStop,             new DawMessageCodeInfo(93,      true) },
            { DawControlMessage.TcPlay,             new DawMessageCodeInfo(94,      true) },
            { DawControlMessage.TcRec,              new DawMessageCodeInfo(95,      true) },

            { DawControlMessage.CursorUp,           new DawMessageCodeInfo(96,      false) },
            { DawControlMessage.CursorDown,         new DawMessageCodeInfo(97,      false) },
            { DawControlMessage.CursorLeft,         new DawMessageCodeInfo(98,      false) },
            { DawControlMessage.CursorRight,        new DawMessageCodeInfo(99,      false) },

            { DawControlMessage.CursorMode,         new DawMessageCodeInfo(100,     true) },
            { DawControlMessage.TcScrub,            new DawMessageCodeInfo(101,     true) },

            { DawControlMessage.FootPlay,           new DawMessageCodeInfo(102,     false) },
            { DawControlMessage.FootRec,            new DawMessageCodeInfo(103,     false) },

            { DawControlMessage.Touched,            new DawMessageCodeInfo(104) },

            { DawControlMessage.MasterFaderTouched, new DawMessageCodeInfo(112) },

            { DawControlMessage.SiTimecode,         new DawMessageCodeInfo(113) },
            { DawControlMessage.SiBarBeats,         new DawMessageCodeInfo(114) },
            { DawControlMessage.SiRudeSolo,         new DawMessageCodeInfo(115) },

            { DawControlMessage.RelayClick,         new DawMessageCodeInfo(118) },

            { DawControlMessage.McuUnknown1,        new DawMessageCodeInfo(120) }
        };

        /// <summary>
        /// The base class keeps the static table by reference, so every instance reads the same
        /// dictionary. A lookup for a message missing here returns null, not InvalidMcuCode.
        /// </summary>
        public LogicProMcuSharedMidiCodeDictionary()
            : base(s_messageToMidiNoteOn)
        {
        }
    }
}
