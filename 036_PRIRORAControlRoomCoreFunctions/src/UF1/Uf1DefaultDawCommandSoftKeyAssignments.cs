/*
 * Holds fixed default function assignments, per layer option, for three kinds of controls:
 * numbered soft keys grouped in banks, secondary transport keys, and a pair of foot switches. Each
 * public getter looks the layer up in one of three static tables. For soft keys it then also looks
 * up the bank. Any miss returns null rather than an empty map. The tables are static readonly
 * fields whose initializers run in textual order, so tables that reference other fields must stay
 * below them. Results wrap the stored dictionaries instead of copying them, so every call for the
 * same layer sees the same underlying entries.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.UF1
{
    /// <summary>
    /// Top-level static class with no access modifier, so it is internal to its assembly. It has no
    /// instance state: all data sits in static readonly dictionaries built once when the type is
    /// first used. No code in the class writes to those dictionaries after they are built.
    /// </summary>
    static class Uf1DefaultDawCommandSoftKeyAssignments
    {
        /// <summary>
        /// Returns the key-number-to-function map for one soft-key bank of the given layer, or null
        /// when the layer has no table or the bank number is absent. Bank numbers start at 1 and go
        /// as high as each layer's table goes. For example, bank 3 of the second bank table below
        /// gives keys 1 to 4 mapped to Group, Click, Drop and Replace. Bank 0 or bank 11 of that
        /// table gives null.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId> GetSoftKeyDefaultFunctions(LayerOption layerOption, int softKeyBank)
        {
            // Starts as null because the inner lookup below may be skipped. Without the
            // initializer the compiler would reject the later null test as a read of an unassigned
            // variable. The method relies on null to mean no bank was found.
            Dictionary<int, FunctionId> result = null;
            // Will hold the layer's bank table: bank number to a map of soft-key number to
            // function.
            Dictionary<int, Dictionary<int, FunctionId>> resultLayerDict;
            // When the layer is absent, TryGetValue sets the out value to null. The returned
            // boolean can therefore be ignored, and the null test on the next line decides what
            // happens.
            s_softKeyDefaultFunctions.TryGetValue(layerOption, out resultLayerDict);
            // The bank is looked up only when the layer has a table. A missing bank leaves result
            // null through TryGetValue's default out value.
            if(resultLayerDict != null)
                resultLayerDict.TryGetValue(softKeyBank, out result);
            // Null, not an empty map, signals that there are no defaults, so callers must test for
            // null before iterating.
            if(result == null)
                return null;
            // The wrapper blocks changes made through the returned object but still refers to the
            // stored dictionary. Each call builds a new wrapper over the same shared data.
            return new System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId>(result);
        }

        /// <summary>
        /// Returns the secondary transport key defaults of one layer, keyed by key number, or null
        /// if the layer is not in the table. The key sets are sparse. Only one layer fills all six
        /// keys 1 to 6. The others skip key 4, key 5, or keys 1 and 2, so callers cannot assume six
        /// entries or contiguous keys.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId> GetSecondaryTransportKeyDefaultFunctions(LayerOption layerOption)
        {
            // No initializer is needed because TryGetValue always assigns its out argument,
            // setting null when the layer is missing.
            Dictionary<int, FunctionId> result;
            s_secondaryTransportKeysDefaultFunctions.TryGetValue(layerOption, out result);
            // A layer absent from the table ends here with null. That includes any layer option
            // other than the nine listed in the table below.
            if (result == null)
                return null;
            // Wraps without copying, so the read-only view reflects the stored dictionary for this
            // layer.
            return new System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId>(result);
        }

        /// <summary>
        /// Returns the defaults for the two foot switches, keyed 1 and 2, for one layer, or null
        /// for a layer not in the table. Only three distinct pairs exist, and several layers share
        /// each one. The returned view for one layer may therefore be backed by the same dictionary
        /// object as the view for another.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId> GetFootSwitchDefaultFunctions(LayerOption layerOption)
        {
            // Assigned by TryGetValue below, null if the layer has no entry.
            Dictionary<int, FunctionId> result;
            s_footSwitchDefaultFunctions.TryGetValue(layerOption, out result);
            // Same null-on-miss rule as the other two getters, so all three behave alike for an
            // unknown layer.
            if (result == null)
                return null;
            // A fresh read-only wrapper per call, still backed by the shared pair dictionary.
            return new System.Collections.ObjectModel.ReadOnlyDictionary<int, FunctionId>(result);
        }

        /// <summary>
        /// Foot switch pair used by four layers. Switch 1 goes to the transport master's foot
        /// stop-play function and switch 2 to its foot record function.
        /// </summary>
        static readonly Dictionary<int, FunctionId> s_normalFootSwitchDefaultFunctions = new Dictionary<int, FunctionId> { { 1, new FunctionId("TransportMaster.FootStopPlay", AssignerRegularity.Both)}, { 2, new FunctionId("TransportMaster.FootRec", AssignerRegularity.Both)} };
        /// <summary>
        /// Pair used by three layers. It maps the switches to the plain transport master play and
        /// record functions instead of the foot-specific ones above.
        /// </summary>
        static readonly Dictionary<int, FunctionId> s_nonFootSwitchFootSwitchDefaultFunctions = new Dictionary<int, FunctionId> { { 1, new FunctionId("TransportMaster.Play", AssignerRegularity.Both)}, { 2, new FunctionId("TransportMaster.Rec", AssignerRegularity.Both)} };
        /// <summary>
        /// Pair used by two layers. It hands both switches to user-assignable functions, A on
        /// switch 1 and B on switch 2.
        /// </summary>
        static readonly Dictionary<int, FunctionId> s_userConfigurableFootSwitchDefaultFunctions = new Dictionary<int, FunctionId> { { 1, new FunctionId("FootUserA", AssignerRegularity.Both)}, { 2, new FunctionId("FootUserB", AssignerRegularity.Both)} };

        /// <summary>
        /// Layer-to-foot-switch table whose values are the three pairs declared just above. This
        /// works only because static initializers run top to bottom. If this field were moved above
        /// those pairs, it would capture nulls, and GetFootSwitchDefaultFunctions would then return
        /// null for every layer.
        /// </summary>
        static readonly Dictionary<LayerOption, Dictionary<int, FunctionId>> s_footSwitchDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, FunctionId>> {
{ LayerOption.ProTools, s_normalFootSwitchDefaultFunctions },
{ LayerOption.LogicPro, s_normalFootSwitchDefaultFunctions },
{ LayerOption.CubaseNuendo, s_userConfigurableFootSwitchDefaultFunctions },
{ LayerOption.AbletonLive, s_nonFootSwitchFootSwitchDefaultFunctions },
{ LayerOption.StudioOne, s_normalFootSwitchDefaultFunctions },
{ LayerOption.LunaICon, s_nonFootSwitchFootSwitchDefaultFunctions },
{ LayerOption.PyramixPentaLink, s_nonFootSwitchFootSwitchDefaultFunctions },
{ LayerOption.MixbusTrackman, s_userConfigurableFootSwitchDefaultFunctions },
{ LayerOption.Reaper, s_normalFootSwitchDefaultFunctions }
        };

        /// <summary>
        /// Secondary transport key defaults, built as a separate dictionary per layer, so no inner
        /// map is shared between layers. Keys run from 1 to 6 with gaps. For example, the third
        /// entry maps keys 1 and 2 to parameter-group left and right and key 3 to the transport
        /// master cycle, leaves key 4 unassigned, and fills keys 5 and 6. Key 3 is the cycle
        /// function for every layer except the first, which uses Loop.
        /// </summary>
        static readonly Dictionary<LayerOption, Dictionary<int, FunctionId>> s_secondaryTransportKeysDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, FunctionId>> {
{ LayerOption.ProTools, new Dictionary<int, FunctionId> { { 1, new FunctionId("Rtz", AssignerRegularity.Both)}, { 2, new FunctionId("End", AssignerRegularity.Both)}, { 3, new FunctionId("Loop", AssignerRegularity.Both)}, { 5, new FunctionId("ToggleEditMixWindow", AssignerRegularity.Both)}, { 6, new FunctionId("TransportWindow", AssignerRegularity.Both)} }},
{ LayerOption.LogicPro, new Dictionary<int, FunctionId> { { 1, new FunctionId("LpPrev", AssignerRegularity.Both)}, { 2, new FunctionId("LpNext", AssignerRegularity.Both)}, { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 4, new FunctionId("Click", AssignerRegularity.Both)}, { 6, new FunctionId("NameVal", AssignerRegularity.Both)} }},
{ LayerOption.CubaseNuendo, new Dictionary<int, FunctionId> { { 1, new FunctionId("ParameterGroupLeft", AssignerRegularity.Both)}, { 2, new FunctionId("ParameterGroupRight", AssignerRegularity.Both)}, { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 5, new FunctionId("NameVal", AssignerRegularity.Both)}, { 6, new FunctionId("EdShift", AssignerRegularity.Both)} }},
{ LayerOption.AbletonLive, new Dictionary<int, FunctionId> { { 1, new FunctionId("ParameterGroupLeft", AssignerRegularity.Both)}, { 2, new FunctionId("ParameterGroupRight", AssignerRegularity.Both)}, { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 5, new FunctionId("BTA", AssignerRegularity.Both)}, { 6, new FunctionId("ReturnTracks", AssignerRegularity.Both)} }},
{ LayerOption.StudioOne, new Dictionary<int, FunctionId> { { 1, new FunctionId("PreviousDevice", AssignerRegularity.Both)}, { 2, new FunctionId("NextDevice", AssignerRegularity.Both)}, { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 4, new FunctionId("Click", AssignerRegularity.Both)}, { 5, new FunctionId("SoloClear", AssignerRegularity.Both)}, { 6, new FunctionId("F7", AssignerRegularity.Both)} }},
{ LayerOption.LunaICon, new Dictionary<int, FunctionId> { { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 4, new FunctionId("Click", AssignerRegularity.Both)}, { 5, new FunctionId("MixerTimelineView", AssignerRegularity.Both)}, { 6, new FunctionId("SpillMainBus", AssignerRegularity.Both)} }},
{ LayerOption.PyramixPentaLink, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewUser", AssignerRegularity.Both)}, { 2, new FunctionId("ViewOutputs", AssignerRegularity.Both)}, { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 5, new FunctionId("EdControl", AssignerRegularity.Both)}, { 6, new FunctionId("EdAlt", AssignerRegularity.Both)} }},
{ LayerOption.MixbusTrackman, new Dictionary<int, FunctionId> { { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 4, new FunctionId("Click", AssignerRegularity.Both)}, { 5, new FunctionId("SoloClear", AssignerRegularity.Both)}, { 6, new FunctionId("EdShift", AssignerRegularity.Both)} }},
{ LayerOption.Reaper, new Dictionary<int, FunctionId> { { 3, new FunctionId("TransportMaster.Cycle", AssignerRegularity.Both)}, { 4, new FunctionId("Click", AssignerRegularity.Both)}, { 5, new FunctionId("SoloClear", AssignerRegularity.Both)}, { 6, new FunctionId("EdShift", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Soft-key banks for the first layer. Banks 1 to 10 hold four keys each, except bank 10,
        /// which has only keys 1 to 3, so its returned map has no entry for key 4. Some functions
        /// sit on more than one key; EdAlt, for example, appears in banks 1, 2 and 8.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_proToolsHuiSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("Pan", AssignerRegularity.Both)}, { 2, new FunctionId("EdAlt", AssignerRegularity.Both)}, { 3, new FunctionId("SendA", AssignerRegularity.Both)}, { 4, new FunctionId("SendB", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("SendC", AssignerRegularity.Both)}, { 2, new FunctionId("SendD", AssignerRegularity.Both)}, { 3, new FunctionId("SendE", AssignerRegularity.Both)}, { 4, new FunctionId("EdAlt", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("DefaultVSelect", AssignerRegularity.Both)}, { 2, new FunctionId("CsMute", AssignerRegularity.Both)}, { 3, new FunctionId("Prev", AssignerRegularity.Both)}, { 4, new FunctionId("Next", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("CsDefault", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("QuickPunch", AssignerRegularity.Both)}, { 4, new FunctionId("AutoSuspend", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdTool", AssignerRegularity.Both)}, { 2, new FunctionId("EdMode", AssignerRegularity.Both)}, { 3, new FunctionId("ToggleEditMixWindow", AssignerRegularity.Both)}, { 4, new FunctionId("StatusWindow", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("TcIn", AssignerRegularity.Both)}, { 2, new FunctionId("TcOut", AssignerRegularity.Both)}, { 3, new FunctionId("TcAudition", AssignerRegularity.Both)}, { 4, new FunctionId("TcPre", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("TcPost", AssignerRegularity.Both)}, { 2, new FunctionId("F1", AssignerRegularity.Both)}, { 3, new FunctionId("F5", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdControl", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("EdAlt", AssignerRegularity.Both)}, { 4, new FunctionId("EdShift", AssignerRegularity.Both)} }},
  { 9, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdSeparate", AssignerRegularity.Both)}, { 2, new FunctionId("EdCut", AssignerRegularity.Both)}, { 3, new FunctionId("EdCopy", AssignerRegularity.Both)}, { 4, new FunctionId("EdPaste", AssignerRegularity.Both)} }},
  { 10, new Dictionary<int, FunctionId> { { 1, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)}, { 2, new FunctionId("CsRdyAll", AssignerRegularity.Both)}, { 3, new FunctionId("TcShuttle", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Ten full banks of four keys for the second layer, with F1 to F8 laid out in order across
        /// banks 9 and 10. Key 4 of bank 1 is SmpteBeats here and in most of the bank tables below.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_logicProMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignSend", AssignerRegularity.Both)}, { 2, new FunctionId("AssignInst", AssignerRegularity.Both)}, { 3, new FunctionId("AssignPlugin", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignEQ", AssignerRegularity.Both)}, { 2, new FunctionId("AssignTrack", AssignerRegularity.Both)}, { 3, new FunctionId("Marker", AssignerRegularity.Both)}, { 4, new FunctionId("Nudge", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("Group", AssignerRegularity.Both)}, { 2, new FunctionId("Click", AssignerRegularity.Both)}, { 3, new FunctionId("Drop", AssignerRegularity.Both)}, { 4, new FunctionId("Replace", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("Solo", AssignerRegularity.Both)}, { 2, new FunctionId("Nudge", AssignerRegularity.Both)}, { 3, new FunctionId("TcScrub", AssignerRegularity.Both)}, { 4, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdControl", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("EdAlt", AssignerRegularity.Both)}, { 4, new FunctionId("EdShift", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdSave", AssignerRegularity.Both)}, { 2, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 3, new FunctionId("Cancel", AssignerRegularity.Both)}, { 4, new FunctionId("Enter", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("GlobalView", AssignerRegularity.Both)}, { 2, new FunctionId("ViewMidiTracks", AssignerRegularity.Both)}, { 3, new FunctionId("ViewInputs", AssignerRegularity.Both)}, { 4, new FunctionId("ViewAudioTracks", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewAudioInst", AssignerRegularity.Both)}, { 2, new FunctionId("ViewAux", AssignerRegularity.Both)}, { 3, new FunctionId("ViewBusses", AssignerRegularity.Both)}, { 4, new FunctionId("ViewOutputs", AssignerRegularity.Both)} }},
  { 9, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 10, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Ten full banks of four keys. Banks 7 and 8 carry F1 to F8. Banks 9 and 10 carry fader
        /// banks 1 to 8 in ascending order, four per bank, so bank 10 key 1 maps to FaderBank5.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_cubaseMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignFxSends", AssignerRegularity.Both)}, { 2, new FunctionId("AssignEQ", AssignerRegularity.Both)}, { 3, new FunctionId("AssignStrip", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignIFxInserts", AssignerRegularity.Both)}, { 2, new FunctionId("AssignVstInstruments", AssignerRegularity.Both)}, { 3, new FunctionId("AssignSendsFxIFx1stInsert", AssignerRegularity.Both)}, { 4, new FunctionId("AssignMasterInsert", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignRouting", AssignerRegularity.Both)}, { 2, new FunctionId("LeftLocator", AssignerRegularity.Both)}, { 3, new FunctionId("RightLocator", AssignerRegularity.Both)}, { 4, new FunctionId("SoloDefeat", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("Prev", AssignerRegularity.Both)}, { 2, new FunctionId("Next", AssignerRegularity.Both)}, { 3, new FunctionId("AddLocator", AssignerRegularity.Both)}, { 4, new FunctionId("Punch", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewProject", AssignerRegularity.Both)}, { 2, new FunctionId("ViewMixer", AssignerRegularity.Both)}, { 3, new FunctionId("Motors", AssignerRegularity.Both)}, { 4, new FunctionId("EdShift", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)}, { 2, new FunctionId("Revert", AssignerRegularity.Both)}, { 3, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 4, new FunctionId("Redo", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }},
  { 9, new Dictionary<int, FunctionId> { { 1, new FunctionId("FaderBank1", AssignerRegularity.Both)}, { 2, new FunctionId("FaderBank2", AssignerRegularity.Both)}, { 3, new FunctionId("FaderBank3", AssignerRegularity.Both)}, { 4, new FunctionId("FaderBank4", AssignerRegularity.Both)} }},
  { 10, new Dictionary<int, FunctionId> { { 1, new FunctionId("FaderBank5", AssignerRegularity.Both)}, { 2, new FunctionId("FaderBank6", AssignerRegularity.Both)}, { 3, new FunctionId("FaderBank7", AssignerRegularity.Both)}, { 4, new FunctionId("FaderBank8", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Only six banks, and bank 6 holds just two keys. Bank 6 therefore yields a map with keys
        /// 1 and 2 only, and bank 7 or higher returns null from GetSoftKeyDefaultFunctions.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_abletonLiveMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("LaunchScene", AssignerRegularity.Both)}, { 2, new FunctionId("AssignSend", AssignerRegularity.Both)}, { 3, new FunctionId("AssignDevice", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignIO", AssignerRegularity.Both)}, { 2, new FunctionId("AddLocator", AssignerRegularity.Both)}, { 3, new FunctionId("Prev", AssignerRegularity.Both)}, { 4, new FunctionId("Next", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewArrSS", AssignerRegularity.Both)}, { 2, new FunctionId("ViewBrowser", AssignerRegularity.Both)}, { 3, new FunctionId("ViewDetail", AssignerRegularity.Both)}, { 4, new FunctionId("ViewTrackClip", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("PunchIn", AssignerRegularity.Both)}, { 2, new FunctionId("PunchOut", AssignerRegularity.Both)}, { 3, new FunctionId("ToStart", AssignerRegularity.Both)}, { 4, new FunctionId("ToEnd", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 2, new FunctionId("Redo", AssignerRegularity.Both)}, { 3, new FunctionId("Follow", AssignerRegularity.Both)}, { 4, new FunctionId("Draw", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("MeterReadout", AssignerRegularity.Both)}, { 2, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Eight full banks of four keys, with F1 to F8 in banks 7 and 8. Bank 9 and beyond return
        /// null for this layer.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_studioOneMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignSend", AssignerRegularity.Both)}, { 2, new FunctionId("NameVal", AssignerRegularity.Both)}, { 3, new FunctionId("AssignPlugin", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignTrack", AssignerRegularity.Both)}, { 2, new FunctionId("Click", AssignerRegularity.Both)}, { 3, new FunctionId("AutoPunch", AssignerRegularity.Both)}, { 4, new FunctionId("Marker", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdShift", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("EdControl", AssignerRegularity.Both)}, { 4, new FunctionId("EdAlt", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)}, { 2, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 3, new FunctionId("Cancel", AssignerRegularity.Both)}, { 4, new FunctionId("Enter", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewRemoteBanks", AssignerRegularity.Both)}, { 2, new FunctionId("ViewAudioTracks", AssignerRegularity.Both)}, { 3, new FunctionId("ViewAudioInst", AssignerRegularity.Both)}, { 4, new FunctionId("ViewFxChannels", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewBusses", AssignerRegularity.Both)}, { 2, new FunctionId("ViewOutputs", AssignerRegularity.Both)}, { 3, new FunctionId("AssignInsertBypass", AssignerRegularity.Both)}, { 4, new FunctionId("SoloClear", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// The smallest bank table: three banks, where bank 3 has a single key, AssignPlugin on key
        /// 1. A request for bank 3 returns a one-entry map, and bank 4 returns null.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_lunaMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("ShowSends", AssignerRegularity.Both)}, { 2, new FunctionId("ShowCues", AssignerRegularity.Both)}, { 3, new FunctionId("Marker", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("Solo", AssignerRegularity.Both)}, { 2, new FunctionId("MixerTimelineView", AssignerRegularity.Both)}, { 3, new FunctionId("SpillMainBus", AssignerRegularity.Both)}, { 4, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignPlugin", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Nine banks. Banks 1 to 8 each fill keys 1 to 4, while bank 9 holds only RecReadyChannel1
        /// on key 1. SmpteBeats sits on key 3 of bank 4 here rather than on key 4 of bank 1.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_pyramixMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("ShowAuxGroups", AssignerRegularity.Both)}, { 2, new FunctionId("ShowAuxBusses", AssignerRegularity.Both)}, { 3, new FunctionId("ShowMixGroups", AssignerRegularity.Both)}, { 4, new FunctionId("ShowEqStriptools", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("ShowDynStriptools", AssignerRegularity.Both)}, { 2, new FunctionId("ShowMicPreSection", AssignerRegularity.Both)}, { 3, new FunctionId("Cancel", AssignerRegularity.Both)}, { 4, new FunctionId("Enter", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("Click", AssignerRegularity.Both)}, { 2, new FunctionId("Drop", AssignerRegularity.Both)}, { 3, new FunctionId("Replace", AssignerRegularity.Both)}, { 4, new FunctionId("Flip", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdShift", AssignerRegularity.Both)}, { 2, new FunctionId("EdSave", AssignerRegularity.Both)}, { 3, new FunctionId("SmpteBeats", AssignerRegularity.Both)}, { 4, new FunctionId("TcScrub", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewMidiTracks", AssignerRegularity.Both)}, { 2, new FunctionId("ViewInputs", AssignerRegularity.Both)}, { 3, new FunctionId("ViewAudioTracks", AssignerRegularity.Both)}, { 4, new FunctionId("ViewAudioInst", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewAux", AssignerRegularity.Both)}, { 2, new FunctionId("ViewBusses", AssignerRegularity.Both)}, { 3, new FunctionId("ViewUser", AssignerRegularity.Both)}, { 4, new FunctionId("ViewOutputs", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }},
  { 9, new Dictionary<int, FunctionId> { { 1, new FunctionId("RecReadyChannel1", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Nine full banks of four keys, with F1 to F8 in banks 8 and 9. Nudge sits on key 4 of
        /// both bank 2 and bank 3, so a lookup from function back to key can find more than one
        /// position.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_mixbusMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignSend", AssignerRegularity.Both)}, { 2, new FunctionId("ShowDynStriptools", AssignerRegularity.Both)}, { 3, new FunctionId("AssignEQ", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("AssignPlugin", AssignerRegularity.Both)}, { 2, new FunctionId("AssignTrack", AssignerRegularity.Both)}, { 3, new FunctionId("Marker", AssignerRegularity.Both)}, { 4, new FunctionId("Nudge", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("Click", AssignerRegularity.Both)}, { 2, new FunctionId("PunchIn", AssignerRegularity.Both)}, { 3, new FunctionId("PunchOut", AssignerRegularity.Both)}, { 4, new FunctionId("Nudge", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdControl", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("EdAlt", AssignerRegularity.Both)}, { 4, new FunctionId("EdShift", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdSave", AssignerRegularity.Both)}, { 2, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 3, new FunctionId("Cancel", AssignerRegularity.Both)}, { 4, new FunctionId("Enter", AssignerRegularity.Both)} }},
  { 6, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewMidiTracks", AssignerRegularity.Both)}, { 2, new FunctionId("ViewInputs", AssignerRegularity.Both)}, { 3, new FunctionId("ViewAudioTracks", AssignerRegularity.Both)}, { 4, new FunctionId("ViewAudioInst", AssignerRegularity.Both)} }},
  { 7, new Dictionary<int, FunctionId> { { 1, new FunctionId("ViewAux", AssignerRegularity.Both)}, { 2, new FunctionId("ViewBusses", AssignerRegularity.Both)}, { 3, new FunctionId("ViewOutputs", AssignerRegularity.Both)}, { 4, new FunctionId("ViewUser", AssignerRegularity.Both)} }},
  { 8, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 9, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Five banks. F1 to F3 appear in bank 1 next to SmpteBeats, and again in bank 4, which
        /// together with bank 5 lays out F1 to F8 in order.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, FunctionId>> s_reaperMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>> {
  { 1, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("SmpteBeats", AssignerRegularity.Both)} }},
  { 2, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdControl", AssignerRegularity.Both)}, { 2, new FunctionId("EdOption", AssignerRegularity.Both)}, { 3, new FunctionId("EdAlt", AssignerRegularity.Both)}, { 4, new FunctionId("EdShift", AssignerRegularity.Both)} }},
  { 3, new Dictionary<int, FunctionId> { { 1, new FunctionId("EdSave", AssignerRegularity.Both)}, { 2, new FunctionId("EdUndo", AssignerRegularity.Both)}, { 3, new FunctionId("Cancel", AssignerRegularity.Both)}, { 4, new FunctionId("Enter", AssignerRegularity.Both)} }},
  { 4, new Dictionary<int, FunctionId> { { 1, new FunctionId("F1", AssignerRegularity.Both)}, { 2, new FunctionId("F2", AssignerRegularity.Both)}, { 3, new FunctionId("F3", AssignerRegularity.Both)}, { 4, new FunctionId("F4", AssignerRegularity.Both)} }},
  { 5, new Dictionary<int, FunctionId> { { 1, new FunctionId("F5", AssignerRegularity.Both)}, { 2, new FunctionId("F6", AssignerRegularity.Both)}, { 3, new FunctionId("F7", AssignerRegularity.Both)}, { 4, new FunctionId("F8", AssignerRegularity.Both)} }}
        };

        /// <summary>
        /// Top-level soft-key table that maps nine layer options to their bank tables. Like the
        /// foot switch table, it must stay after every bank table it references, because a static
        /// field read before its initializer has run is still null, and that layer would then get
        /// null for every bank.
        /// </summary>
        static readonly Dictionary<LayerOption, Dictionary<int, Dictionary<int, FunctionId>>> s_softKeyDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, Dictionary<int, FunctionId>>> {
{ LayerOption.ProTools, s_proToolsHuiSoftKeyDefaultFunctions },
{ LayerOption.LogicPro, s_logicProMcuSoftKeyDefaultFunctions },
{ LayerOption.CubaseNuendo, s_cubaseMcuSoftKeyDefaultFunctions },
{ LayerOption.AbletonLive, s_abletonLiveMcuSoftKeyDefaultFunctions },
{ LayerOption.StudioOne, s_studioOneMcuSoftKeyDefaultFunctions },
{ LayerOption.LunaICon, s_lunaMcuSoftKeyDefaultFunctions },
{ LayerOption.PyramixPentaLink, s_pyramixMcuSoftKeyDefaultFunctions },
{ LayerOption.MixbusTrackman, s_mixbusMcuSoftKeyDefaultFunctions },
{ LayerOption.Reaper, s_reaperMcuSoftKeyDefaultFunctions }
        };
    }
}
