/*
 * Swaps function groups into swap points named at construction, in response to NucleusX page
 * selection args. The constructor binds a control to the "NucleusXPageSelection" FunctionId, and
 * its DisplayChanged handler receives the selected layer, LayerOption and soft key bank. Header
 * groups are swapped only when the change is not a soft key bank change, while content groups are
 * swapped every time. Groups are looked up through NucleusXConfigFunctionGroups. A failed lookup
 * is logged as an error and stops that swap.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public class NucleusXGroupSwapper
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(NucleusXGroupSwapper), SourceLevels.Information);
        private readonly FunctionGroup m_nucleusXConfigFunctionGroup;
        private readonly string m_layerSwapPoint;
        private readonly string m_layerOptionSwapPoint;
        private readonly string m_softKeyBankSwapPoint;
        private readonly string m_layerHeaderLayerOptionSwapPoint;

        /// <summary>
        /// Throws ArgumentNullException for a null monitor. The function group and the swap point
        /// names are stored as given, without checks.
        /// </summary>
        public NucleusXGroupSwapper(FunctionGroup nucleusXConfigFunctionGroup, string layerSwapPoint,
            string layerOptionSwapPoint,
            string softKeyBankSwapPoint, string layerHeaderLayerOptionSwapPoint,
            NucleusXConfigGroupsMonitor monitor)
        {
            if (monitor == null)
            {
                throw new ArgumentNullException(nameof(monitor),
                    $"Attempting to create {nameof(NucleusXGroupSwapper)} with null param '{nameof(NucleusXConfigGroupsMonitor)} {nameof(monitor)}'.");
            }

            m_nucleusXConfigFunctionGroup = nucleusXConfigFunctionGroup;
            m_layerSwapPoint = layerSwapPoint;
            m_layerOptionSwapPoint = layerOptionSwapPoint;
            m_softKeyBankSwapPoint = softKeyBankSwapPoint;
            m_layerHeaderLayerOptionSwapPoint = layerHeaderLayerOptionSwapPoint;

            var nucleusXPageSelectionAssignerControl =
                new AutoEventAssignerControl("Automatic", AssignerRegularity.NucleusXLayerSelection);
            nucleusXPageSelectionAssignerControl.DisplayChanged += NucleusXPageSelectionChangedEventHandler;
            // The FunctionId matches the one NucleusXConfigGroupsMonitor creates its page
            // selection function with.
            Assigner.TheAssigner.AssignById(nucleusXPageSelectionAssignerControl.Id,
                new FunctionId("NucleusXPageSelection",
                    AssignerRegularity.Layer1Selection));
        }

        private void NucleusXPageSelectionChangedEventHandler(object sender, ValueEventArgs e)
        {
            var selectionArgs =
                e as LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs;
            // Args of any other type are logged with their runtime type and ignored.
            if (selectionArgs == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Received invalid type {e.GetType()}.");
                return;
            }

            // A soft key bank change leaves the header as it is, since SwapHeaderFunctionGroups
            // takes no bank.
            if (!selectionArgs.SoftKeyBankChange)
            {
                SwapHeaderFunctionGroups(selectionArgs.SelectedLayer, selectionArgs.SelectedLayerOption);
            }

            SwapContentFunctionGroups(selectionArgs.SelectedLayer, selectionArgs.SelectedLayerOption,
                selectionArgs.SelectedSoftKeyBank);
        }

        /// <summary>
        /// Puts a window into the selected layer's header group at
        /// m_layerHeaderLayerOptionSwapPoint. The window is the header LayerOption group for that
        /// layer and option, or the blank group id when the option is Off. If either lookup fails,
        /// the header is left unchanged.
        /// </summary>
        private void SwapHeaderFunctionGroups(int selectedLayerRegular,
            LayerOption selectedLayerOption)
        {
            FunctionGroup layerHeaderFunctionGroup;
            if (!NucleusXConfigFunctionGroups.TryGetLayerHeaderFunctionGroup(selectedLayerRegular,
                out layerHeaderFunctionGroup))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"Failed to find NucleusX Layer Header Config FunctionGroup associated with layer {selectedLayerRegular}.");
                return;
            }

            FunctionGroupId headerLayerOptionWindowFunctionGroupId;
            if (selectedLayerOption != LayerOption.Off)
            {
                FunctionGroup layerHeaderLayerOptionFunctionGroup;
                if (!NucleusXConfigFunctionGroups.TryGetLayerHeaderLayerOptionFunctionGroup(selectedLayerRegular,
                    selectedLayerOption, out layerHeaderLayerOptionFunctionGroup))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        $"Failed to find NucleusX Layer Header LayerOption Config FunctionGroup associated with Layer Header {selectedLayerRegular} and LayerOption {selectedLayerOption}.");
                    return;
                }

                headerLayerOptionWindowFunctionGroupId = layerHeaderLayerOptionFunctionGroup.Id;
            }
            else
            {
                headerLayerOptionWindowFunctionGroupId =
                    FunctionGroup.BlankFunctionGroupId;
            }

            layerHeaderFunctionGroup.Swap(m_layerHeaderLayerOptionSwapPoint,
                headerLayerOptionWindowFunctionGroupId);
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"Swapping in Nucleus X Config Header FunctionGroup with Id {headerLayerOptionWindowFunctionGroupId} for Layer {selectedLayerRegular}, LayerOption {selectedLayerOption}.");
        }

        /// <summary>
        /// Swaps from the inside out: soft key bank groups into each tile group, then the option
        /// window into the layer group, then the layer group into m_nucleusXConfigFunctionGroup at
        /// m_layerSwapPoint. Any failed lookup returns before the last two swaps, so the config
        /// group keeps its previous layer group. Tiles already swapped in the loop stay swapped.
        /// </summary>
        private void SwapContentFunctionGroups(int selectedLayerRegular, LayerOption selectedLayerOption,
            int selectedSoftKeyBankRegular)
        {
            FunctionGroup layerFunctionGroup;
            if (!NucleusXConfigFunctionGroups.TryGetLayerFunctionGroup(selectedLayerRegular, out layerFunctionGroup))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"Failed to find NucleusX Layer Config FunctionGroup associated with layer {selectedLayerRegular}.");
                return;
            }

            FunctionGroupId layerOptionWindowFunctionGroupId;
            // Options for which IsDawBased() is false get the blank group id, and their tiles get
            // no swaps.
            if (!selectedLayerOption.IsDawBased())
            {
                layerOptionWindowFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
            }
            else
            {
                FunctionGroup layerOptionFunctionGroup;
                if (!NucleusXConfigFunctionGroups.TryGetLayerOptionFunctionGroup(selectedLayerRegular,
                    selectedLayerOption, out layerOptionFunctionGroup))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        $"Failed to find NucleusX LayerOption Config FunctionGroup associated with Layer {selectedLayerRegular} and LayerOption {selectedLayerOption}.");
                    return;
                }

                // Every tile uses the same selected bank regular; with four tiles, for example,
                // the loop makes four tile lookups and four bank lookups.
                layerOptionWindowFunctionGroupId = layerOptionFunctionGroup.Id;

                //Swap the SoftKeyBank FunctionGroup into each Tile FunctionGroup
                foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXTile))
                {
                    FunctionGroup tileFunctionGroup;
                    if (!NucleusXConfigFunctionGroups.TryGetTileFunctionGroup(selectedLayerRegular,
                        selectedLayerOption, tileRegular, out tileFunctionGroup))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"Failed to find NucleusX Tile Config FunctionGroup associated with Layer {selectedLayerRegular}, LayerOption {selectedLayerOption} and Tile {tileRegular}.");
                        return;
                    }

                    FunctionGroup softKeyBankFunctionGroup;
                if (!NucleusXConfigFunctionGroups.TryGetSoftKeyBankFunctionGroup(selectedLayerRegular,
                        selectedLayerOption, tileRegular, selectedSoftKeyBankRegular, out softKeyBankFunctionGroup))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"Failed to find NucleusX SoftKeyBank Config FunctionGroup associated with Layer {selectedLayerRegular}, LayerOption {selectedLayerOption}, Tile {tileRegular} and SoftKeyBank {selectedSoftKeyBankRegular}.");
                        return;
                    }

                    // The group swapped in is the one for this layer, option, tile and bank, so
                    // changing the bank changes it on every tile in one pass.
                    tileFunctionGroup.Swap(m_softKeyBankSwapPoint, softKeyBankFunctionGroup);
                }
            }

            layerFunctionGroup.Swap(m_layerOptionSwapPoint, layerOptionWindowFunctionGroupId);

            m_nucleusXConfigFunctionGroup.Swap(m_layerSwapPoint, layerFunctionGroup);

            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"Swapping in Nucleus X Config Content FunctionGroup '{layerOptionWindowFunctionGroupId}' for Layer {selectedLayerRegular}, LayerOption {selectedLayerOption} and SoftKeyBank {selectedSoftKeyBankRegular}");
        }
    }
}
