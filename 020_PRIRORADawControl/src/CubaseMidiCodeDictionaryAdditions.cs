/*
 * Hands the McuMidiCodeDictionary base class a fixed table that gives the Cubase set of codes for
 * DawControlMessage values. Each entry either carries a hex code with a true or false flag, or
 * carries int.MaxValue with null. The type has no other members, so its whole effect lies in which
 * table the base is constructed with.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Built the same way as the Ableton additions, but the same message often gets a different
    /// code here. EdUndo is 0x46 rather than 0x4C, Redo is 0x47 rather than 0x4F, and Prev and Next
    /// are 0x58 and 0x5A rather than 0x54 and 0x55. The two tables therefore cannot be merged into
    /// one without conflicts.
    /// </summary>
    public class CubaseMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// The static table is filled during type initialisation, before this constructor runs, so
        /// passing it to base(...) is valid. All instances share that one dictionary.
        /// </summary>
        public CubaseMidiCodeDictionaryAdditions() : base(s_messageToMidiNoteOn)
        {}

        /// <summary>
        /// Add is called for each entry, so a repeated key throws during type initialisation. The
        /// codes are distinct within this table: for example, FaderBank1 to FaderBank8 take 0x3E to
        /// 0x45 in order. A code used here is taken even where the Ableton table gives it to
        /// another message, such as 0x4C, which is EdUndo there and AssignSendsFxIFx1stInsert here.
        /// PageParameterGroupLeft and PageParameterGroupRight use 0x30 and 0x31 with false, where
        /// the Ableton table gives them 0x2C and 0x2D with true.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.AssignTrack, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignRouting, new DawMessageCodeInfo(0x28, true) },
            { DawControlMessage.AssignSend, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignFxSends, new DawMessageCodeInfo(0x29, true) }, 
            { DawControlMessage.AssignPlugin, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignIFxInserts, new DawMessageCodeInfo(0x2B, true) },

            { DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignStrip, new DawMessageCodeInfo (0x2D, true) },

            { DawControlMessage.BanksChanLeft, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.BanksChanRight, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.PageParameterGroupLeft, new DawMessageCodeInfo(0x30, false) },
            { DawControlMessage.PageParameterGroupRight, new DawMessageCodeInfo(0x31, false) },

            { DawControlMessage.GlobalView, new DawMessageCodeInfo(int.MaxValue, null) }, //from Cubase.
            { DawControlMessage.WsEdit, new DawMessageCodeInfo(0x33, true) },
            { DawControlMessage.FaderBank1, new DawMessageCodeInfo(0x3E, false) },
            { DawControlMessage.FaderBank2, new DawMessageCodeInfo(0x3F, false) },
            { DawControlMessage.FaderBank3, new DawMessageCodeInfo(0x40, false) },
            { DawControlMessage.FaderBank4, new DawMessageCodeInfo(0x41, false) },

            { DawControlMessage.FaderBank5, new DawMessageCodeInfo(0x42, false) },
            { DawControlMessage.FaderBank6, new DawMessageCodeInfo(0x43, false) },
            { DawControlMessage.FaderBank7, new DawMessageCodeInfo(0x44, false) }, //Cubase: Read automation.
            { DawControlMessage.FaderBank8, new DawMessageCodeInfo(0x45, false) },

            { DawControlMessage.EdUndo, new DawMessageCodeInfo(0x46, false) },
            { DawControlMessage.EdOption, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.Redo, new DawMessageCodeInfo(0x47, false) },
            { DawControlMessage.EdCtrl, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.EdSave, new DawMessageCodeInfo(0x48, false) },
            { DawControlMessage.EdAlt, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.Revert, new DawMessageCodeInfo(0x49, false) },

            { DawControlMessage.AssignSendsFxIFx1stInsert, new DawMessageCodeInfo(0x4C, true) },
            { DawControlMessage.AmTouch, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewProject, new DawMessageCodeInfo(0x4D, false) },
            { DawControlMessage.AmLatch, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewMixer, new DawMessageCodeInfo(0x4E, false) },
            { DawControlMessage.Motors, new DawMessageCodeInfo(0x4F, true) },
            { DawControlMessage.AssignVstInstruments, new DawMessageCodeInfo(0x50, true) },
            { DawControlMessage.AssignMasterInsert, new DawMessageCodeInfo(0x51, true) },

            { DawControlMessage.Cancel, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.SoloDefeat, new DawMessageCodeInfo(0x52, false) },
            { DawControlMessage.Enter, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.EdShift, new DawMessageCodeInfo(0x53, false) },
            { DawControlMessage.Marker, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.LeftLocator, new DawMessageCodeInfo(0x54, false) },
            { DawControlMessage.RightLocator, new DawMessageCodeInfo(0x55, false) },
            { DawControlMessage.Punch, new DawMessageCodeInfo(0x57, true) },
            { DawControlMessage.Prev, new DawMessageCodeInfo(0x58, false) },
            { DawControlMessage.TcClick, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AddLocator, new DawMessageCodeInfo(0x59, true) },
            { DawControlMessage.Next, new DawMessageCodeInfo(0x5A, false) },
            { DawControlMessage.FootPlay, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.FootRec, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.FootUserA, new DawMessageCodeInfo(0x66, false) },
            { DawControlMessage.FootUserB, new DawMessageCodeInfo(0x67, false) },
        };
    }
}
