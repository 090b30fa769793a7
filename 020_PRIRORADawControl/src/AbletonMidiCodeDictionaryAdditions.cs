/*
 * Supplies the McuMidiCodeDictionary base class with one fixed table, so that an instance of this
 * subclass carries the Ableton set of code assignments. Each entry pairs a DawControlMessage with
 * a DawMessageCodeInfo built from an integer code and a nullable flag. Some entries give a hex
 * code with true or false, and others give int.MaxValue with null. The class adds no behaviour of
 * its own: all of its effect comes through the base constructor, which receives the table.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Derives from McuMidiCodeDictionary and changes only what the base is constructed with, so
    /// all lookups behave however the base class treats the table passed in.
    /// </summary>
    public class AbletonMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// Passing the static field into base(...) works because static readonly fields are set
        /// during type initialisation, before any instance constructor runs, so the table is
        /// already filled even though it is declared further down. Every instance shares this one
        /// dictionary object.
        /// </summary>
        public AbletonMidiCodeDictionaryAdditions()
            : base(s_messageToMidiNoteOn)
        {}

        /// <summary>
        /// The collection initializer calls Add for each entry, so listing the same
        /// DawControlMessage twice would throw during type initialisation and no instance could
        /// then be created. The codes given here are all distinct, running from 0x28 up to 0x65 and
        /// stepping through 0x4A to 0x55 one by one, so check a new code against the others before
        /// adding it. Entries holding int.MaxValue and null are still keys in the dictionary,
        /// unlike messages that are not listed at all.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>()
        {
            { DawControlMessage.AssignTrack, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignIO, new DawMessageCodeInfo(0x28, true) },
            { DawControlMessage.AssignPlugin, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignDevice, new DawMessageCodeInfo(0x2B, true) },
            { DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.PageParameterGroupLeft, new DawMessageCodeInfo(0x2C, true) },
            { DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.PageParameterGroupRight, new DawMessageCodeInfo(0x2D, true) },
            { DawControlMessage.F1, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F2, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F3, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F4, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F5, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F6, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F7, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.F8, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.GlobalView, new DawMessageCodeInfo(int.MaxValue, null) }, //Overview screen
            { DawControlMessage.ReturnTracks, new DawMessageCodeInfo(0x33, true) },
            { DawControlMessage.NameVal, new DawMessageCodeInfo(int.MaxValue, null) }, //V-Pots display, may show name of an item, or its value, depending on time elapsed since item was adjusted.  
            { DawControlMessage.AmRead, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewArrSs, new DawMessageCodeInfo(0x4A, true) }, //Maps to 'Detail', which toggles 'clip view mode'
            { DawControlMessage.AmWrite, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewTrackClip, new DawMessageCodeInfo(0x4B, true) }, //Toggles ClipViewMode
            { DawControlMessage.EdUndo, new DawMessageCodeInfo(0x4C, true) },
            { DawControlMessage.AmTouch, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewBrowser, new DawMessageCodeInfo(0x4D, true) },
            { DawControlMessage.AmLatch, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewDetail, new DawMessageCodeInfo(0x4E, true) },
            { DawControlMessage.Redo, new DawMessageCodeInfo(0x4F, true) },
            { DawControlMessage.EdSave, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.Bta, new DawMessageCodeInfo(0x50, true) },
            { DawControlMessage.Draw, new DawMessageCodeInfo(0x51, true) },
            { DawControlMessage.Cancel, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AddLocator, new DawMessageCodeInfo(0x52, false) }, //https://docs.cockos.com/reaper-sdk-dev/dev/apirender/?file=csurf__mackie.html#addgoto_transport_marker_at_current_time
            { DawControlMessage.Enter, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.Follow, new DawMessageCodeInfo(0x53, false) }, //Maps to LOOP on Ableton?
            { DawControlMessage.Marker, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.Prev, new DawMessageCodeInfo(0x54, true) },
            { DawControlMessage.Next, new DawMessageCodeInfo(0x55, true) },
            { DawControlMessage.PunchIn, new DawMessageCodeInfo(0x57, true) },
            { DawControlMessage.PunchOut, new DawMessageCodeInfo(0x58, true) },
            { DawControlMessage.TcClick, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ToStart, new DawMessageCodeInfo(0x59, true) },
            { DawControlMessage.ToEnd, new DawMessageCodeInfo(0x5A, true) },
            { DawControlMessage.CursorMode, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.LaunchClip, new DawMessageCodeInfo(0x64, true) },
            { DawControlMessage.TcScrub, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.LaunchScene, new DawMessageCodeInfo(0x65, false) },
            { DawControlMessage.FootPlay, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.FootRec, new DawMessageCodeInfo(int.MaxValue, null) },
        };
    }
}
