/*
 * Publishes a read-only list of text lines describing DAW setup for one product layer, chosen by
 * the LayerOption currently selected for that layer. A static constructor binds one control to the
 * assigner's "Tile Information" function and rebroadcasts every tile list through a static
 * delegate, and each instance joins that delegate in its constructor, so all instances see the
 * same tile updates. Each instance also binds its own control to "LayerOptionSelection" for its
 * layer regularity and regular. Either a changed layer option or a changed count of matching
 * devices triggers UpdateDawSetupInfo, which sends a copy of the table entry for the selected
 * option.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using System.Collections.Generic;
using System.Linq;

/****************************************************************************************************************************
 * It's primary purpose is to provide DAW set-up (that is, auxiliary connectivity) information in a read-only function.
****************************************************************************************************************************/

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class DawSetupInfoAssignerFunction : ReadonlyStringListAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawSetupInfoAssignerFunction), SourceLevels.Information);
        /// <summary>
        /// Initial value shared by every instance; it wraps DawSetupInfoEx.DefaultSetupInfo.
        /// </summary>
        private static readonly StringListValueEventArgs s_defaultValue = new StringListValueEventArgs(DawSetupInfoEx.DefaultSetupInfo);
        private readonly TileType m_deviceExpectedTileType;
        private LayerOption m_selectedLayerOption;
        /// <summary>
        /// Capped count of present tiles of m_deviceExpectedTileType; it starts at 0.
        /// </summary>
        private int m_numDevicesConnected;
        private readonly int m_maxPossibleDevices;
        private readonly Dictionary<LayerOption, List<string>> m_dawSetupInfoByLayerOption;

        public DawSetupInfoAssignerFunction(string functionName, AssignerRegularity layerRegularity, int regular, TileType deviceTileType, int maxDevices) :
            base(functionName, layerRegularity, regular, 0, s_defaultValue, new[] { "DAW Set-up Info" })
        {
            // Only ProductLayerUf8 and ProductLayerUf1 have a table; any other regularity asserts
            // there and yields null.
            m_dawSetupInfoByLayerOption = DawSetupInfoEx.GetSetupInfoForProductLayerRegularity(layerRegularity);
            m_deviceExpectedTileType = deviceTileType;
            m_maxPossibleDevices = maxDevices;
            // Joins the static tile broadcast, so this instance receives every tile list that the
            // static handler forwards.
            TileDevicesChanged += OnTileDevicesChanged;

            var currentLayerOption = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic);

            currentLayerOption.DisplayChanged += LayerOptionChangedEventHandler;
            // Binds to the layer's option selector, so LayerOptionChangedEventHandler sees each
            // newly selected option.
            Assigner.TheAssigner.AssignByName(currentLayerOption, "LayerOptionSelection", layerRegularity, regular, 0);
        }

        private void OnTileDevicesChanged(object sender, TileListValueEventArgs tileListArgs)
        {
            var numDevices = 0;
            foreach (var tileARgs in tileListArgs.TileList)
            {
                // Counts only tiles that are present and of the expected type; other tiles are
                // ignored.
                if (tileARgs.IsPresent && tileARgs.TileType == m_deviceExpectedTileType)
                {
                    numDevices++;
                }
            }

            // For example, with maxDevices 4, five matching tiles give 4 and six tiles also give
            // 4, so the second change triggers no update.
            var newNumDevices = Math.Min(numDevices, m_maxPossibleDevices);

            // Updates are sent only when the capped count differs from the last one, so the first
            // update needs at least one matching tile.
            if (newNumDevices != m_numDevicesConnected)
            {
                m_numDevicesConnected = newNumDevices;
                UpdateDawSetupInfo();
            }
        }

        private void LayerOptionChangedEventHandler(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<LayerOption> newLayerOption)
            {
                var newOption = newLayerOption.EnumValue;
                // Selecting the same option again is ignored.
                if (newOption != m_selectedLayerOption)
                {
                    m_selectedLayerOption = newOption;
                    UpdateDawSetupInfo();
                }
            }
            else
            {
                // Values of any other type are only traced as a warning and otherwise ignored.
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                                   $"Received ValueEventArgs of type {e.GetType()}, expected EnumValueEventArgs<LayerOption>.");
            }
        }

        private void UpdateDawSetupInfo()
        {
            // An option with no table entry sends nothing, so the last sent lines stay in place.
            if (!m_dawSetupInfoByLayerOption.TryGetValue(m_selectedLayerOption, out var newDawSetupInfo))
            {
                return;
            }

            // Sends a copy, so the receiver never holds the shared static list from
            // DawSetupInfoEx.
            var filteredDawSetupInfo = new List<string>(newDawSetupInfo);
            SendValue(filteredDawSetupInfo);
        }

        // -----------------------------
        // Static Assigner Functionality
        // -----------------------------

        private static EventHandler<TileListValueEventArgs> TileDevicesChanged;

        /// <summary>
        /// Runs once per type, before any instance exists, so a single tile listener serves all
        /// instances.
        /// </summary>
        static DawSetupInfoAssignerFunction()
        {
            var deviceInfo2 = new AutoEventAssignerControl("DawSetupInfoAssignerFunction.TileInfoCtrl",
                                                           AssignerRegularity.Module, 0, 0);

            deviceInfo2.DisplayChanged += TileInfoChangedEventHandler;

            Assigner.TheAssigner.AssignByName(deviceInfo2, "Tile Information", AssignerRegularity.NotSet, 0, 0);
        }

        private static void TileInfoChangedEventHandler(object sender, ValueEventArgs e)
        {
            if (e is TileListValueEventArgs tileListArgs)
            {
                // Forwards with a null sender to every subscribed instance.
                TileDevicesChanged?.Invoke(null, tileListArgs);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                                   $"Received ValueEventArgs of type {e.GetType()}, expected TileListValueEventArgs.");
            }
        }
    }
}
