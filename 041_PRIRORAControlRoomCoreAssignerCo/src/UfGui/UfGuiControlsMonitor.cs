/*
 * Keeps the selected layer and, for each layer, the selected layer option and bank, as reported by
 * assigner controls, and publishes them together as one page-selection value. The constructor
 * fills both per-layer dictionaries, binds the page-selection control by id and then subscribes
 * four auto controls per layer regular. Each handler stores its change, returning early when the
 * value is unchanged, and then calls OnUfConfigGroupsChanged. That method snapshots the state
 * under the lock, builds NucleusXPageSelectionValueEventArgs for the selected layer and sends them
 * only when they differ from the control's last display args. Bank handlers flag the value as a
 * bank change; the layer and option handlers do not.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class UfGuiControlsMonitor
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectedNucleusConfigGroupsMonitor", SourceLevels.Information);

        private readonly AssignerRegularity m_layerRegularity;
        private readonly string m_prefix;

        /// <summary>
        /// Selected layer regular; it starts at m_layerRegularity.Min() and changes only when a
        /// layer select reports LedStatus.On for a different layer.
        /// </summary>
        private int m_selectedLayerRegular;
        /// <summary>
        /// Has one entry per layer regular in m_layerRegularity, prefilled with LayerOption.NotSet,
        /// so indexing by any of those regulars always finds an entry.
        /// </summary>
        private readonly Dictionary<int, LayerOption> m_selectedLayerOptionByLayer;
        /// <summary>
        /// Holds the bank for each layer regular, prefilled with initialBank. The soft-key and MIDI
        /// CC bank selects both write here, so the later change wins. Example: soft-key bank 2 and
        /// then MIDI CC bank 5 on layer 1 leave 5 stored.
        /// </summary>
        private readonly Dictionary<int, int> m_selectedBankByLayer;
        private readonly object m_dictionaryDataLock = new object();
        /// <summary>
        /// Sends the combined page-selection value; its LastDisplayEventArgs act as the previous
        /// value for the duplicate check in OnUfConfigGroupsChanged.
        /// </summary>
        private CachedEventAssignerControl m_pageSelectionControl;

        public UfGuiControlsMonitor(FunctionId pageSelectionFunctionId, string prefix, AssignerRegularity layerRegularity, int initialBank)
        {
            m_prefix = prefix;
            m_layerRegularity = layerRegularity;
            m_selectedLayerRegular = m_layerRegularity.Min();
            m_selectedLayerOptionByLayer = AssignerRegularityHelper.AllRegulars(m_layerRegularity).ToDictionary(layerRegular => layerRegular, _ => LayerOption.NotSet);
            m_selectedBankByLayer = AssignerRegularityHelper.AllRegulars(m_layerRegularity).ToDictionary(layerRegular => layerRegular, _ => initialBank);

            // The id copies the function id's regularity, regular and index under a prefixed name,
            // and the next line binds it to that function by id.
            m_pageSelectionControl =
                new CachedEventAssignerControl(
                    new ControlId(
                        m_prefix + "PageSelectionCtrl",
                        pageSelectionFunctionId.Regularity,
                        pageSelectionFunctionId.Regular,
                        pageSelectionFunctionId.Index));
            Assigner.TheAssigner.AssignById(m_pageSelectionControl.Id, pageSelectionFunctionId);
            // Runs last, so no handler can fire before both dictionaries and the page-selection
            // control exist.
            SubscribeToUserActions();
        }

        private void SubscribeToUserActions()
        {
            // The foreach variable is fresh on each iteration, so each lambda below keeps its own
            // layer regular.
            foreach (int layerRegular in AssignerRegularityHelper.AllRegulars(m_layerRegularity))
            {
                // NucleusLayer
                var layerChangedEventHandler = new AutoEventAssignerControl("Automatic", AssignerRegularity.PowerOf2);
                layerChangedEventHandler.DisplayChanged += (sender, e) => LayerChangedEventHandler(e, layerRegular);
                // The layer select is bound by a per-layer name on the page regularity it is made
                // with (UfGuiConfigHelper), while option and bank selects share one name and are
                // told apart by the layer regular.
                Assigner.TheAssigner.AssignByName(layerChangedEventHandler, string.Format("Select {0} Layer {1}", m_prefix, layerRegular), AssignerRegularity.PageRegular, 0, 0);

                // LayerOption
                var layerOptionChangedEventHandler = new AutoEventAssignerControl("Automatic", AssignerRegularity.PowerOf2);
                layerOptionChangedEventHandler.DisplayChanged += (sender, e) => LayerOptionChangedEventHandler(e, layerRegular);
                Assigner.TheAssigner.AssignByName(layerOptionChangedEventHandler, "LayerOptionSelection", m_layerRegularity, layerRegular, 0);

                // DawBank
                var softKeyBankChangedEventHandler = new AutoEventAssignerControl("Automatic", AssignerRegularity.PowerOf2);
                softKeyBankChangedEventHandler.DisplayChanged += (sender, e) => BankChangedEventHandler(e, layerRegular);
                Assigner.TheAssigner.AssignByName(softKeyBankChangedEventHandler, "SoftKeyBankSelection", m_layerRegularity, layerRegular, 0);

                // MidiCcBank
                var midiCcBankChangedEventHandler = new AutoEventAssignerControl("Automatic", AssignerRegularity.PowerOf2);
                // Uses the same handler as the soft-key bank select, so either kind of bank change
                // marks the value as a bank change.
                midiCcBankChangedEventHandler.DisplayChanged += (sender, e) => BankChangedEventHandler(e, layerRegular);
                Assigner.TheAssigner.AssignByName(midiCcBankChangedEventHandler, "MidiCcBankSelection", m_layerRegularity, layerRegular, 0);
            }
        }

        private void LayerChangedEventHandler(System.EventArgs args, int layerRegular)
        {
            var displayChangedEventArgs = args as LedValueEventArgs;
            if (displayChangedEventArgs == null)
            {
                return;
            }

            // Only the On state counts. Off reports, and reselecting the current layer, leave the
            // state unchanged and send nothing.
            if (displayChangedEventArgs.LedStatus != LedStatus.On)
            {
                return;
            }

            if (m_selectedLayerRegular == layerRegular)
            {
                return;
            }

            m_selectedLayerRegular = layerRegular;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "LayerChangedEventHandler calling OnUfConfigGroupsChanged.");
            // Passing false lets UfGuiGroupSwapper swap the header groups as well, because the
            // layer changed.
            OnUfConfigGroupsChanged(false);
        }

        private void LayerOptionChangedEventHandler(System.EventArgs args, int layerRegular)
        {
            var displayChangedEventArgs = args as EnumValueEventArgs<LayerOption>;
            if (displayChangedEventArgs == null)
            {
                return;
            }

            // The compare and the write happen under one lock. The notify happens after the lock
            // is released, and OnUfConfigGroupsChanged takes the lock again for its snapshot.
            lock (m_dictionaryDataLock)
            {
                LayerOption layerOption = displayChangedEventArgs.EnumValue;
                if (m_selectedLayerOptionByLayer[layerRegular] == layerOption)
                {
                    return;
                }

                // A change on a layer that is not selected is still stored, so it takes effect
                // when that layer is selected later.
                m_selectedLayerOptionByLayer[layerRegular] = layerOption;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "LayerOptionChangedEventHandler calling OnUfConfigGroupsChanged.");
            OnUfConfigGroupsChanged(false);
        }

        private void BankChangedEventHandler (System.EventArgs args, int layerRegular)
        {
            var displayChangedEventArgs = args as IntValueEventArgs;
            if (displayChangedEventArgs == null)
            {
                return;
            }

            lock (m_dictionaryDataLock)
            {
                int bank = displayChangedEventArgs.IntValue;
                if (m_selectedBankByLayer[layerRegular] == bank)
                {
                    return;
                }

                m_selectedBankByLayer[layerRegular] = bank;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "BankChangedEventHandler calling OnUfConfigGroupsChanged.");
            // Passing true tells UfGuiGroupSwapper to skip the header swap and redo only the
            // content groups.
            OnUfConfigGroupsChanged(true);
        }

        /// <summary>
        /// This method is public, so the current state can be republished from outside. The default
        /// bankChange of false makes UfGuiGroupSwapper treat the value as a full page change.
        /// </summary>
        public void OnUfConfigGroupsChanged(bool bankChange = false)
        {
            int newSelectedLayer;
            LayerOption newSelectedLayerOption;
            int newSelectedLayerBank;
            NucleusXPageSelectionValueEventArgs lastPageSelectionArgs;

            lock (m_dictionaryDataLock)
            {
                newSelectedLayer = m_selectedLayerRegular;
                // Only the selected layer's option and bank go into the value; the entries for
                // other layers wait in the dictionaries.
                newSelectedLayerOption = m_selectedLayerOptionByLayer[newSelectedLayer];
                newSelectedLayerBank = m_selectedBankByLayer[newSelectedLayer];
                // The as cast yields null when the last display args are of another type.
                lastPageSelectionArgs = m_pageSelectionControl.LastDisplayEventArgs as NucleusXPageSelectionValueEventArgs;
            }

            var pageSelectionArgs = new NucleusXPageSelectionValueEventArgs(
                selectedLayer: newSelectedLayer,
                selectedLayerOption: newSelectedLayerOption,
                selectedSoftKeyBank: newSelectedLayerBank,
                softKeyBankChange: bankChange);

            // Equality with the last args suppresses a send, so repeated triggers with unchanged
            // state do nothing downstream.
            if (!pageSelectionArgs.Equals(lastPageSelectionArgs))
            {
                m_pageSelectionControl.Send(pageSelectionArgs);
            }
        }
    }
}
