/*
 * Holds fixed default function assignments for soft keys, view keys and foot switches, grouped by
 * LayerOption, and hands them out on request. Each of the three public getters looks up a static
 * table by LayerOption, and for soft keys then by bank number. It wraps the inner dictionary it
 * finds in a ReadOnlyDictionary, or returns null when there is no entry. The tables are static
 * readonly fields built by collection initializers when the type is first used, and each inner
 * dictionary maps a 1-based key position to a FunctionId. No code here writes to the tables after
 * initialization, so the shared state is a set of lookups that are only read.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    /// <summary>
    /// A static lookup class with no instance state. All data lives in the private static tables
    /// below, and the three public getters are the only way in. Every FunctionId in these tables is
    /// built with AssignerRegularity.RegularFunction, and its string argument is the only thing
    /// that differs between entries.
    /// </summary>
    internal static class Uf8DefaultDawCommandSoftKeyAssignments
    {
        /// <summary>
        /// A two-level lookup: first the layer's bank table, then that bank's key map. For example,
        /// (LayerOption.LogicProMcu, 2) finds Logic bank 2 and returns seven entries, keys 1 to 5,
        /// 7 and 8, with key 6 absent. (LayerOption.Luna, 3) returns null because Luna defines only
        /// banks 1, 2 and 5. Bank numbers are dictionary keys, not array indexes, so 0, negative or
        /// too-large values just miss and give null rather than throwing.
        /// </summary>
        public static ReadOnlyDictionary<int, FunctionId> GetSoftKeyDefaultFunctions(LayerOption layerOption, int softKeyBank)
        {
            // Starts as null so that the null check below still sees a miss when the layer is not
            // found and the inner TryGetValue never runs.
            Dictionary<int, FunctionId>? softKeyDefaultFunctions = null;

            // A layer with no soft-key table skips the bank lookup entirely and leaves the
            // variable null.
            if (s_softKeyDefaultFunctions.TryGetValue(layerOption, out var bankDefaults))
            {
                // On a miss, TryGetValue sets the out variable to null, so a missing bank ends in
                // the same null return as a missing layer. This call would throw
                // NullReferenceException if a layer's entry in s_softKeyDefaultFunctions were
                // itself null, which is why that table's declaration order below matters.
                bankDefaults.TryGetValue(softKeyBank, out softKeyDefaultFunctions);
            }

            // Null, not an empty dictionary, is the signal that no defaults exist for this layer
            // and bank, so callers must check for it before they enumerate or index the result.
            if (softKeyDefaultFunctions == null)
                return null;

            // ReadOnlyDictionary wraps the shared static map instead of copying it. Callers cannot
            // add, remove or replace entries through the result, and each call allocates only the
            // small wrapper. Two calls with the same arguments return different wrapper objects
            // over the same dictionary.
            return new ReadOnlyDictionary<int, FunctionId>(softKeyDefaultFunctions);
        }


        /// <summary>
        /// A one-level lookup of a layer's view-key defaults, with key positions 1 to 3. A layer
        /// may leave a position out: LogicProMcu defines only keys 2 and 3, so a caller indexing
        /// key 1 on that result gets KeyNotFoundException, while TryGetValue or ContainsKey reports
        /// the key as missing.
        /// </summary>
        public static ReadOnlyDictionary<int, FunctionId> GetViewKeyDefaultFunctions(LayerOption layerOption)
        {
            // The bool result is ignored on purpose. A miss leaves the out variable null, and the
            // next check catches that.
            s_viewKeyDefaultFunctions.TryGetValue(layerOption, out var viewKeyDefaultFunctions);

            // Any LayerOption without an entry in s_viewKeyDefaultFunctions returns null here, the
            // same way the soft-key getter handles a missing layer.
            if (viewKeyDefaultFunctions == null)
                return null;
            // The wrapper sits over the inner map created at type initialization, so the view-key
            // defaults seen by every caller stay the same for the life of the process.
            return new ReadOnlyDictionary<int, FunctionId>(viewKeyDefaultFunctions);
        }

        /// <summary>
        /// Returns the foot-switch defaults for a layer, keyed 1 and 2 for the two switches.
        /// Several layers share one map instance, so for example ProToolsHui and Reaper get
        /// separate wrappers over the same dictionary with identical entries. A layer not listed in
        /// s_footSwitchDefaultFunctions returns null.
        /// </summary>
        public static ReadOnlyDictionary<int, FunctionId> GetFootSwitchDefaultFunctions(LayerOption layerOption)
        {
            // As in the view-key getter, the bool result is not needed because a miss sets the out
            // variable to null.
            s_footSwitchDefaultFunctions.TryGetValue(layerOption, out var footSwitchDefaultFunctions);

            // The only failure case is an unlisted layer. Every map stored in
            // s_footSwitchDefaultFunctions has both keys 1 and 2, so a found result always holds
            // two entries.
            if (footSwitchDefaultFunctions == null)
                return null;
            // Wrapping keeps callers from changing a map that several layers share, where one
            // caller's edit would otherwise show up under every layer that uses it.
            return new ReadOnlyDictionary<int, FunctionId>(footSwitchDefaultFunctions);
        }
        #region Foot Switch Defaults
        /// <summary>
        /// Shared by ProToolsHui, LogicProMcu, StudioOneMcu and Reaper through
        /// s_footSwitchDefaultFunctions. It must stay declared before that table: static field
        /// initializers run in textual order, and declaring it later would store null for those
        /// four layers.
        /// </summary>
        private static readonly Dictionary<int, FunctionId> s_normalFootSwitchDefaultFunctions = new Dictionary<int, FunctionId>()
        {
            {1,new FunctionId("TransportMaster.FootStopPlay", AssignerRegularity.RegularFunction)},
            {2,new FunctionId("TransportMaster.FootRec", AssignerRegularity.RegularFunction)},
        };
        /// <summary>
        /// Shared by AbletonLiveMcu, Luna and Pyramix. The two switches map to the plain transport
        /// Play and Rec functions rather than the FootStopPlay and FootRec entries in the map
        /// above. Like that map, it must stay above s_footSwitchDefaultFunctions.
        /// </summary>
        private static readonly Dictionary<int, FunctionId> s_nonFootSwitchFootSwitchDefaultFunctions = new Dictionary<int, FunctionId>()
        {
            {1,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
            {2,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
        };
        /// <summary>
        /// Shared by CubaseMcu and Mixbus. The switches map to FootUserA and FootUserB instead of
        /// transport functions. It must also be declared before the layer table that references it.
        /// </summary>
        private static readonly Dictionary<int, FunctionId> s_userConfigurableFootSwitchDefaultFunctions = new Dictionary<int, FunctionId>()
        {
            {1,new FunctionId("FootUserA", AssignerRegularity.RegularFunction)},
            {2,new FunctionId("FootUserB", AssignerRegularity.RegularFunction)},
        };

        /// <summary>
        /// The layer-to-map table read by GetFootSwitchDefaultFunctions. It stores references to
        /// the three maps above, not copies, so changing an entry in one of those maps changes the
        /// defaults of every layer that points at it. A duplicate layer key here would make the
        /// initializer's Add throw, which surfaces as TypeInitializationException on first use of
        /// any member of this class, including the soft-key and view-key getters.
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<int, FunctionId>> s_footSwitchDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, FunctionId>>()
        {
            {LayerOption.ProToolsHui,s_normalFootSwitchDefaultFunctions},
            {LayerOption.LogicProMcu,s_normalFootSwitchDefaultFunctions},
            {LayerOption.CubaseMcu,s_userConfigurableFootSwitchDefaultFunctions},
            {LayerOption.AbletonLiveMcu,s_nonFootSwitchFootSwitchDefaultFunctions},
            {LayerOption.StudioOneMcu,s_normalFootSwitchDefaultFunctions},
            {LayerOption.Luna,s_nonFootSwitchFootSwitchDefaultFunctions},
            {LayerOption.Pyramix,s_nonFootSwitchFootSwitchDefaultFunctions},
            {LayerOption.Mixbus,s_userConfigurableFootSwitchDefaultFunctions},
            {LayerOption.Reaper,s_normalFootSwitchDefaultFunctions},
        };
        #endregion

        #region View Key Defaults
        /// <summary>
        /// The view-key table read by GetViewKeyDefaultFunctions. Unlike the foot-switch table,
        /// each layer gets its own inline map, so editing one layer's entry affects only that
        /// layer. The same function name can appear under several layers, such as ViewAux and
        /// GlobalView for both LogicProMcu and Mixbus, and each of those entries comes from its own
        /// constructor call.
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<int, FunctionId>> s_viewKeyDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, FunctionId>>()
        {
            {LayerOption.ProToolsHui,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ToggleEditMixWindow", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportWindow", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("StatusWindow", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.LogicProMcu,new Dictionary<int, FunctionId>
                {
                    {2,new FunctionId("ViewAux", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("GlobalView", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.CubaseMcu,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ViewMixer", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EditWindow", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("SoloDefeat", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.AbletonLiveMcu,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("BTA", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewArrSS", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ReturnTracks", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.StudioOneMcu,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.Luna,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("MixerTimelineView", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("SpillMainBus", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("Solo", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.Pyramix,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.Mixbus,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("SoloClear", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewAux", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("GlobalView", AssignerRegularity.RegularFunction)},
                }},
            {LayerOption.Reaper,new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("SoloClear", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                }}
        };
        #endregion


        #region Soft Key Defaults


        /// <summary>
        /// Soft-key banks for ProToolsHui: banks 1 to 4, each a full map of keys 1 to 8. This layer
        /// has no bank 5, so GetSoftKeyDefaultFunctions(LayerOption.ProToolsHui, 5) returns null.
        /// The outer key is the bank number the caller passes, and the inner key is the key
        /// position within that bank.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_proToolsHuiSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Loop", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Rtz", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("End", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("QuickPunch", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("Prev", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("Next", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TcAudition", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TcPre", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TcIn", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("TcOut", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("TcPost", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdOption", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdAlt", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("AutoSuspend", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdTool", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdMode", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdSeparate", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("EdCut", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("EdCopy", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("EdPaste", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("TcShuttle", AssignerRegularity.RegularFunction)},
                }},
        };

        /// <summary>
        /// Soft-key banks for LogicProMcu: banks 1 to 5. Bank 1 fills only keys 1 to 6, and bank 2
        /// skips key 6. Empty positions are simply missing from the returned map, with no
        /// placeholder FunctionId, so callers must expect fewer than eight entries per bank.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_logicProMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("Drop", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("Replace", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("Marker", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("Solo", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Nudge", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdOption", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdAlt", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("EdSave", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ViewMidiTracks", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewInputs", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ViewAudioTracks", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("ViewAudioInst", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("ViewAux", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("ViewBusses", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ViewOutputs", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ViewUser", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for CubaseMcu: banks 1 to 5. Bank 3 fills only keys 1 to 5 and bank 4
        /// only keys 1 to 4, so those results hold five and four entries. Banks 1, 2 and 5 each
        /// hold all eight keys.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_cubaseMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("LeftLocator", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("RightLocator", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Prev", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("Next", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("AddLocator", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("Punch", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("SoloDefeat", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ViewProject", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ViewMixer", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdSave", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("Revert", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("Redo", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Motors", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("SmpteBeats", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("NameVal", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("AssignVstInstruments", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };

        /// <summary>
        /// Soft-key banks for AbletonLiveMcu: only banks 1 to 3, so banks 4 and 5 return null. Bank
        /// 2 skips key 5, and bank 3 skips keys 5 and 8, leaving six entries in bank 3.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_abletonLiveMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Prev", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Next", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ViewBrowser", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewDetail", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ViewTrackClip", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("ViewArrSS", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("AddLocator", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ToStart", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ToEnd", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("Redo", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("PunchIn", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("PunchOut", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("Follow", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Draw", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for StudioOneMcu: banks 1 to 5. Bank 1 skips key 7 and bank 2 skips key
        /// 4. Bank 3 holds only keys 1, 2, 7 and 8, so a caller laying out eight positions sees a
        /// gap in the middle of that bank.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_studioOneMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Marker", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("AutoPunch", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("SoloClear", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("EdOption", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("EdAlt", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdSave", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("NameVal", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("SmpteBeats", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ViewAudioTracks", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("ViewAudioInst", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("ViewFxChannels", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("ViewBusses", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ViewOutputs", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ViewRemoteBanks", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for Luna. The bank numbers themselves have gaps: only 1, 2 and 5 exist,
        /// so banks 3 and 4 return null even though bank 5 is defined. Bank 2 holds keys 1, 4, 5
        /// and 6, and bank 5 holds keys 1 and 2.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_lunaMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("Marker", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("Solo", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("SmpteBeats", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("SpillMainBus", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("MixerTimelineView", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for Pyramix: banks 1 to 5. Enter and Cancel sit on keys 7 and 8 in each
        /// of banks 1 to 3. Banks 2 and 3 skip key 6. In bank 4, ViewUser and ViewOutputs are on
        /// keys 7 and 8, the reverse of the LogicProMcu and Mixbus bank 4 order.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_pyramixMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("Drop", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("Replace", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("Flip", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdSave", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("SmpteBeats", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ViewMidiTracks", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewInputs", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ViewAudioTracks", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("ViewAudioInst", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("ViewAux", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("ViewBusses", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ViewUser", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ViewOutputs", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for Mixbus, laid out like LogicProMcu except in bank 2, where keys 2, 3
        /// and 5 hold PunchIn, PunchOut and SoloClear. This is a separate set of dictionaries, so
        /// editing either layer's table does not change the other.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_mixbusMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                }},
            {2, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("PunchIn", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("PunchOut", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("Marker", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("SoloClear", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Nudge", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("EdControl", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("EdOption", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("EdAlt", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("EdShift", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("EdSave", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("EdUndo", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Cancel", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("Enter", AssignerRegularity.RegularFunction)},
                }},
            {4, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("ViewMidiTracks", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("ViewInputs", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("ViewAudioTracks", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("ViewAudioInst", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("ViewAux", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("ViewBusses", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("ViewOutputs", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("ViewUser", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };
        /// <summary>
        /// Soft-key banks for Reaper: only banks 1, 3 and 5, so banks 2 and 4 return null. Click
        /// appears twice, on key 7 of bank 1 and key 1 of bank 3. Duplicate function names across
        /// banks or keys are allowed because only the key positions must be unique within a map.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, FunctionId>> s_reaperMcuSoftKeyDefaultFunctions = new Dictionary<int, Dictionary<int, FunctionId>>()
        {
            {1, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("TransportMaster.Rw", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TransportMaster.Fw", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("TransportMaster.Stop", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("TransportMaster.Play", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("TransportMaster.Rec", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("TransportMaster.Cycle", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                }},
            {3, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("Click", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("TcScrub", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("SoloClear", AssignerRegularity.RegularFunction)},
                }},
            {5, new Dictionary<int, FunctionId>
                {
                    {1,new FunctionId("F1", AssignerRegularity.RegularFunction)},
                    {2,new FunctionId("F2", AssignerRegularity.RegularFunction)},
                    {3,new FunctionId("F3", AssignerRegularity.RegularFunction)},
                    {4,new FunctionId("F4", AssignerRegularity.RegularFunction)},
                    {5,new FunctionId("F5", AssignerRegularity.RegularFunction)},
                    {6,new FunctionId("F6", AssignerRegularity.RegularFunction)},
                    {7,new FunctionId("F7", AssignerRegularity.RegularFunction)},
                    {8,new FunctionId("F8", AssignerRegularity.RegularFunction)},
                }},
        };

        /// <summary>
        /// The top-level table read by GetSoftKeyDefaultFunctions, with one bank table per layer
        /// and no sharing. It must stay declared after the nine per-layer tables: because static
        /// initializers run in textual order, an earlier declaration would store null for each
        /// layer, and the bank lookup would then throw NullReferenceException. A layer missing here
        /// makes every bank request for that layer return null.
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<int, Dictionary<int, FunctionId>>> s_softKeyDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, Dictionary<int, FunctionId>>>()
        {
            {LayerOption.ProToolsHui,s_proToolsHuiSoftKeyDefaultFunctions},
            {LayerOption.LogicProMcu,s_logicProMcuSoftKeyDefaultFunctions},
            {LayerOption.CubaseMcu,s_cubaseMcuSoftKeyDefaultFunctions},
            {LayerOption.AbletonLiveMcu,s_abletonLiveMcuSoftKeyDefaultFunctions},
            {LayerOption.StudioOneMcu,s_studioOneMcuSoftKeyDefaultFunctions},
            {LayerOption.Luna,s_lunaMcuSoftKeyDefaultFunctions},
            {LayerOption.Pyramix,s_pyramixMcuSoftKeyDefaultFunctions},
            {LayerOption.Mixbus,s_mixbusMcuSoftKeyDefaultFunctions},
            {LayerOption.Reaper,s_reaperMcuSoftKeyDefaultFunctions},
        };
        #endregion
    }
}
