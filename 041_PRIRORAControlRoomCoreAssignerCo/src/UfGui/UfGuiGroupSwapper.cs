/*
 * Reacts to page-selection values, such as those UfGuiControlsMonitor sends, by swapping function
 * groups from a UfGuiFunctionGroupStore into named swap points of the UF config group tree. A
 * value whose SoftKeyBankChange is false first swaps the layer header's option group, and every
 * valid value then swaps the content groups. Content is built from the inside out: bank groups go
 * into each tile group, the option group goes into the layer group, and finally the MIDI CC layer
 * group and the layer group go into the root config group. A missing group is traced as an error
 * and ends that swap early, leaving swaps already made in place.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class UfGuiGroupSwapper
    {
        /// <summary>
        /// Root of the swapped tree; this class changes only its MIDI CC layer and layer swap
        /// points.
        /// </summary>
        private readonly FunctionGroup m_ufConfigFunctionGroup;
        private readonly string m_layerSwapPoint;
        /// <summary>
        /// Holds the layerOptionSwapPoint argument and names the swap point on the layer group that
        /// receives the option group.
        /// </summary>
        private readonly string m_dawOptionSwapPoint;
        private readonly string m_midiCcBankSwapPoint;
        private readonly string m_midiCcLayerSwapPoint;
        private readonly string m_softKeyBankSwapPoint;
        /// <summary>
        /// Swap point on a layer header group that receives the header option group.
        /// </summary>
        private readonly string m_layerHeaderLayerOptionSwapPoint;
        /// <summary>
        /// Every regular of this regularity is walked when soft-key bank groups are swapped into
        /// tile groups.
        /// </summary>
        private readonly AssignerRegularity m_tileRegularity;
        private readonly UfGuiFunctionGroupStore m_ufGuiFunctionGroupStore;
        private readonly SeverityTraceSource m_trace;

        public UfGuiGroupSwapper(
            FunctionGroup ufConfigFunctionGroup,
            string layerSwapPoint,
            string layerOptionSwapPoint,
            string softKeyBankSwapPoint,
            string layerHeaderLayerOptionSwapPoint,
            string midiCcBankSwapPoint,
            string midiCcLayerSwapPoint,
            AssignerRegularity tileRegularity,
            FunctionId pageSelectionFuncId,
            UfGuiFunctionGroupStore ufGuiFunctionGroupStore,
            SeverityTraceSource trace)
        {
            // All checks run before any field is set or any control is bound.
            PriroraAssert.Assert(ufConfigFunctionGroup != null, "ufConfigFunctionGroup is null.");
            PriroraAssert.Assert(!string.IsNullOrWhiteSpace(layerSwapPoint), "layerSwapPoint is null or whitespace.");
            PriroraAssert.Assert(!string.IsNullOrWhiteSpace(layerOptionSwapPoint), "layerOptionSwapPoint is null or whitespace.");
            PriroraAssert.Assert(!string.IsNullOrWhiteSpace(softKeyBankSwapPoint), "softKeyBankSwapPoint is null or whitespace.");
            PriroraAssert.Assert(!string.IsNullOrWhiteSpace(layerHeaderLayerOptionSwapPoint), "layerHeaderLayerOptionSwapPoint is null or whitespace.");
            PriroraAssert.Assert(tileRegularity != AssignerRegularity.NotSet, "tileRegularity is NotSet.");
            PriroraAssert.Assert(pageSelectionFuncId != null, "pageSelectionFuncId is null.");
            PriroraAssert.Assert(ufGuiFunctionGroupStore != null, "ufGuiFunctionGroupStore is null.");
            PriroraAssert.Assert(trace != null, "trace is null.");

            m_trace = trace;
            m_ufConfigFunctionGroup = ufConfigFunctionGroup;
            m_layerSwapPoint = layerSwapPoint;
            m_dawOptionSwapPoint = layerOptionSwapPoint;
            m_midiCcBankSwapPoint = midiCcBankSwapPoint;
            m_midiCcLayerSwapPoint = midiCcLayerSwapPoint;
            m_softKeyBankSwapPoint = softKeyBankSwapPoint;
            m_layerHeaderLayerOptionSwapPoint = layerHeaderLayerOptionSwapPoint;
            m_tileRegularity = tileRegularity;
            m_ufGuiFunctionGroupStore = ufGuiFunctionGroupStore;

            // Bound by id to the same page-selection function as the monitor's control, so values
            // sent on that function reach UfPageSelectionChangedEventHandler.
            var ufLayerOptionEventHandler = new AutoEventAssignerControl("Automatic", AssignerRegularity.PowerOf2);
            ufLayerOptionEventHandler.DisplayChanged += UfPageSelectionChangedEventHandler;
            Assigner.TheAssigner.AssignById(ufLayerOptionEventHandler.Id, pageSelectionFuncId);
        }

        private void UfPageSelectionChangedEventHandler(object sender, ValueEventArgs e)
        {
            // Any other args type is traced as an error and causes no swap.
            var displayChangedEventArgs = e as NucleusXPageSelectionValueEventArgs;
            if (displayChangedEventArgs == null)
            {
                m_trace.TraceEvent(
                    TraceEventType.Error, 
                    0,
                    $"{nameof(UfGuiGroupSwapper)} received invalid type {e.GetType()}.");
                return;
            }

            // A bank change keeps the layer and the option, so the header groups, which depend
            // only on those, are left as they are.
            if (!displayChangedEventArgs.SoftKeyBankChange)
            {
                SwapHeaderFunctionGroups(
                    displayChangedEventArgs.SelectedLayer,
                    displayChangedEventArgs.SelectedLayerOption);
            }

            // Content is swapped for every valid value, bank change or not, because it also
            // depends on the bank.
            SwapContentFunctionGroups(
                displayChangedEventArgs.SelectedLayer,
                displayChangedEventArgs.SelectedLayerOption,
                displayChangedEventArgs.SelectedSoftKeyBank);
        }

        private void SwapHeaderFunctionGroups(int selectedLayerRegular, LayerOption selectedLayerOption)
        {
            FunctionGroup layerHeaderFunctionGroup;
            // Without the layer's header group nothing can be swapped, so the method stops after
            // tracing.
            if (!m_ufGuiFunctionGroupStore.TryGetLayerHeaderFunctionGroup(selectedLayerRegular, out layerHeaderFunctionGroup))
            {
                m_trace.TraceEvent( 
                    TraceEventType.Error, 
                    0, 
                    $"{nameof(UfGuiGroupSwapper)} failed to find UF Layer Header Config FunctionGroup associated with layer {selectedLayerRegular}.");
                return;
            }

            FunctionGroupId layerHeaderLayerOptionConfigFunctionGroupId;
            // With NotSet, the header swap point receives FunctionGroup.BlankFunctionGroupId
            // instead of a looked-up group id.
            if (selectedLayerOption != LayerOption.NotSet)
            {
                FunctionGroup layerHeaderLayerOptionFunctionGroup;
                if (
                    !m_ufGuiFunctionGroupStore.TryGetLayerHeaderLayerOptionFunctionGroup(
                        selectedLayerRegular,
                        selectedLayerOption,
                        out layerHeaderLayerOptionFunctionGroup))
                {
                    m_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"{nameof(UfGuiGroupSwapper)} failed to find UF Layer Header LayerOption Config FunctionGroup associated with Layer Header {selectedLayerRegular} and LayerOption {selectedLayerOption}.");
                    return;
                }

                // Only the id is passed on; this Swap overload takes an id, while some content
                // swaps pass group objects.
                layerHeaderLayerOptionConfigFunctionGroupId = layerHeaderLayerOptionFunctionGroup.Id;
            }
            else
            {
                layerHeaderLayerOptionConfigFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
            }
            
            //Swap in controls for selected layerheader/layeroption
            layerHeaderFunctionGroup.Swap(
                m_layerHeaderLayerOptionSwapPoint,
                layerHeaderLayerOptionConfigFunctionGroupId);
            
            m_trace.TraceEvent(
                TraceEventType.Information, 
                0, 
                $"{nameof(UfGuiGroupSwapper)} swapping in UF Config Header FunctionGroup with Id {layerHeaderLayerOptionConfigFunctionGroupId} for Layer {selectedLayerRegular}, LayerOption {selectedLayerOption}.");
        }

        private void SwapContentFunctionGroups(int selectedLayerRegular, LayerOption selectedLayerOption, int selectedBankRegular)
        {
            FunctionGroup layerFunctionGroup;
            // A missing layer group ends the content swap before anything is changed.
            if (!m_ufGuiFunctionGroupStore.TryGetLayerFunctionGroup(selectedLayerRegular, out layerFunctionGroup))
            {
                m_trace.TraceEvent( 
                    TraceEventType.Error, 
                    0, 
                    $"{nameof(UfGuiGroupSwapper)} failed to find UF Layer Config FunctionGroup associated with layer {selectedLayerRegular}.");
                return;
            }

            // The MIDI CC option group is fetched for every selected option, not only MidiCc,
            // because it is swapped into the root on each call. If it is missing, nothing is
            // swapped.
            FunctionGroup midiCcLayerFunctionGroup;
            if (!m_ufGuiFunctionGroupStore.TryGetLayerOptionFunctionGroup(selectedLayerRegular, LayerOption.MidiCc, out midiCcLayerFunctionGroup))
            {
                m_trace.TraceEvent( 
                    TraceEventType.Error, 
                    0, 
                    $"{nameof(UfGuiGroupSwapper)} failed to find MidiCc layer FunctionGroup associated with Layer {selectedLayerRegular} on tile {m_tileRegularity}");
                return;
            }

            // Stays blank unless a DAW-based option finds its group. For MidiCc, and for options
            // that are neither MidiCc nor DAW-based, the layer group's option swap point therefore
            // gets the blank id. Example: option MidiCc on layer 1 swaps bank content into the
            // MIDI CC layer group and gives layer 1's option swap point the blank id.
            FunctionGroupId layerOptionFunctionGroupId = FunctionGroup.BlankFunctionGroupId;

            if (selectedLayerOption == LayerOption.MidiCc)
            {
                FunctionGroup midiCcBankSoftKeyFunctionGroup;
                // The selected bank regular serves as the MIDI CC bank regular here, so one bank
                // number from the monitor picks either a soft-key bank or a MIDI CC bank,
                // depending on the option.
                if (!m_ufGuiFunctionGroupStore.TryGetMidiCcBankSoftKeyFunctionGroup(
                    selectedLayerRegular,
                    selectedBankRegular,
                    out midiCcBankSoftKeyFunctionGroup))
                {
                    m_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"{nameof(UfGuiGroupSwapper)} failed to find MidiCc bank FunctionGroup associated with Layer {selectedLayerRegular} on tile {m_tileRegularity}");
                    return;
                }

                //Swap in controls for selected MidiCc bank

                midiCcLayerFunctionGroup.Swap(
                    m_midiCcBankSwapPoint,
                    midiCcBankSoftKeyFunctionGroup);

                m_trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"{nameof(UfGuiGroupSwapper)} swapping in UF MidiCc Config Content FunctionGroup '{midiCcLayerFunctionGroup.Id}' for Layer {selectedLayerRegular}");
            }
            else if (selectedLayerOption.IsDawBased())
            {
                FunctionGroup layerOptionFunctionGroup;
                if (!m_ufGuiFunctionGroupStore.TryGetLayerOptionFunctionGroup(
                    selectedLayerRegular, 
                    selectedLayerOption, 
                    out layerOptionFunctionGroup))
                {
                    m_trace.TraceEvent( 
                        TraceEventType.Error, 
                        0, 
                        $"{nameof(UfGuiGroupSwapper)} failed to find LayerOption Config FunctionGroup associated with Layer {selectedLayerRegular} and LayerOption {selectedLayerOption}.");
                    return;
                }

                layerOptionFunctionGroupId = layerOptionFunctionGroup.Id;

                // A missing tile or bank group returns from inside the loop. Tiles already handled
                // stay swapped, while the layer and root swaps below are skipped.
                foreach (int tileRegular in m_tileRegularity.AllRegulars())
                {
                    FunctionGroup tileFunctionGroup;
                    if (!m_ufGuiFunctionGroupStore.TryGetTileFunctionGroup(selectedLayerRegular, selectedLayerOption, tileRegular, out tileFunctionGroup))
                    {
                        m_trace.TraceEvent( 
                            TraceEventType.Error, 
                            0, 
                            $"{nameof(UfGuiGroupSwapper)} failed to find UF Tile Config FunctionGroup associated with Layer {selectedLayerRegular}, LayerOption {selectedLayerOption} and {m_tileRegularity} {tileRegular}.");
                        return;
                    }
                    
                    //
                    // Swap in controls for selected SoftKeyBank.
                    //
                    FunctionGroup softKeyBankFunctionGroup;
                    if (!m_ufGuiFunctionGroupStore.TryGetSoftKeyBankFunctionGroup(selectedLayerRegular, selectedLayerOption, tileRegular, selectedBankRegular, out softKeyBankFunctionGroup))
                    {
                        m_trace.TraceEvent( 
                            TraceEventType.Error, 
                            0, 
                            $"{nameof(UfGuiGroupSwapper)} failed to find UF SoftKeyBank Config FunctionGroup associated with Layer {selectedLayerRegular}, LayerOption {selectedLayerOption}, {m_tileRegularity} {tileRegular} and SoftKeyBank {selectedBankRegular}.");
                        return;
                    }

                    // Each tile receives the bank group with the same layer, option and bank
                    // regular, keyed by its own tile regular.
                    tileFunctionGroup.Swap(m_softKeyBankSwapPoint, softKeyBankFunctionGroup.Id);
                }
            }

            // The option group goes into the layer group before the layer group itself is swapped
            // into the root.
            layerFunctionGroup.Swap(
                m_dawOptionSwapPoint,
                layerOptionFunctionGroupId);


            // Done on each completed content swap, so the MIDI CC layer swap point holds the
            // selected layer's MIDI CC group.
            m_ufConfigFunctionGroup.Swap(
                m_midiCcLayerSwapPoint,
                midiCcLayerFunctionGroup);

            //Swap in controls for selected layer
            m_ufConfigFunctionGroup.Swap(
                m_layerSwapPoint,
                layerFunctionGroup);

            // For MidiCc, and for other options without a looked-up option group, the id logged
            // here is the blank id.
            m_trace.TraceEvent(
                TraceEventType.Information, 
                0, 
                $"{nameof(UfGuiGroupSwapper)} swapping in UF Config Content FunctionGroup '{layerOptionFunctionGroupId}' for Layer {selectedLayerRegular}, LayerOption {selectedLayerOption} and SoftKeyBank {selectedBankRegular}");
        }
    }
}
