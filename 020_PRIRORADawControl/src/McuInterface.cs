/*
 * Connects an MCU-based DAW to the controller. It picks the per-DAW MIDI code lookup, builds the
 * McuProtocolHandler with it, and creates the McuConnectionManager that runs the handshake, then
 * disposes both together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class McuInterface : IDawControlInterface, IDisposable
    {
        private static readonly TraceSource s_trace = new SeverityTraceSource(nameof(McuInterface), SourceLevels.Warning);

        private static readonly McuMidiCodeDictionary s_logicProSharedMidiCodeDictionary = new LogicProMcuSharedMidiCodeDictionary();

        /// <summary>
        /// Each lookup layers DAW-specific additions over one shared dictionary instance, and
        /// because the lookups are static, every McuInterface for the same DAW uses the same one.
        /// </summary>
        private static readonly Dictionary<DawType, McuNoteOnMidiCodeLookup> s_dawTypeToMidiCodeLookup = new Dictionary<DawType, McuNoteOnMidiCodeLookup>
        {
            { DawType.LogicPro, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new LogicProMidiCodeDictionaryAdditions()) },
            { DawType.Cubase, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new CubaseMidiCodeDictionaryAdditions()) },
            { DawType.Ableton, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new AbletonMidiCodeDictionaryAdditions()) },
            { DawType.StudioOne, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new StudioOneMidiCodeDictionaryAdditions()) },
            { DawType.BridgeLuna, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new LunaMidiCodeDictionaryAdditions()) },
            { DawType.Pyramix, new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, new PyramixMidiCodeDictionaryAdditions()) },
        };

        public DawProtocolHandler DawProtocolHandler { get; set; }
        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }

        public McuInterface(bool isMaster, DawType dawType, bool useMcuHandshaking = true)
        {
            PriroraAssert.Assert(DawTypeEx.IsMcuProtocolBased(dawType));
            DawProtocolHandler = new McuProtocolHandler(this, GetControlMessageToMidiLookup(dawType), dawType, isMaster);
            // Setting true moves the new manager from its default Disabled state to Active, but
            // its timer stays parked until StartConnectionHandshaking is called; false leaves it
            // Disabled and raises no event.
            DawControlProtocolConnectionManager = new McuConnectionManager(this)
            {
                ShouldProcessHandshakeMessages = useMcuHandshaking
            };
        }

        private static McuNoteOnMidiCodeLookup GetControlMessageToMidiLookup(DawType dawType)
        {
            if (s_dawTypeToMidiCodeLookup.TryGetValue(dawType, out McuNoteOnMidiCodeLookup lookup))
                return lookup;

            s_trace.TraceEvent(TraceEventType.Error, 0, $"No MIDI message lookup scheme available for {dawType} yet!");
            // An MCU DAW with no entry is logged as an error and falls back to the shared
            // dictionary with no additions instead of failing.
            return new McuNoteOnMidiCodeLookup(s_logicProSharedMidiCodeDictionary, null);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The as casts skip a null or non-disposable member; the connection manager goes
            // first, so its handshake timer is gone before the protocol handler is disposed.
            if (disposing)
            {
                (DawControlProtocolConnectionManager as IDisposable)?.Dispose();
                (DawProtocolHandler as IDisposable)?.Dispose();
            }
        }
    }
}
