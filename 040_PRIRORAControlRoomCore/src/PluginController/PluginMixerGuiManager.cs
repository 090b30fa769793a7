/*
 * Listens to four per-console assigner controls and keeps the Plugin Mixer view models and
 * assigner groups in step with the DAW. Two of the controls report the ordered plugins in the
 * channel-strip and bus-compressor slots, and the other two report which plugin is selected. Each
 * slot-order event becomes a list of regularity/regular pairs. The view models receive only the
 * regularities, and the assigner groups receive the full pairs. Selection events of the expected
 * type go on to the groups, and for bus comp also to the view models. A terminal command can raise
 * a private event that feeds the same bus-comp selection handler.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui;
using PRIRORA.ControlRoomCore.ViewModels.PluginMixer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.CmdInterp;

namespace PRIRORA.ControlRoomCore.PluginController
{
    public class PluginMixerGuiManager
    {
        /// <summary>
        /// Static, so one trace source is shared by every instance of the manager.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginMixerGuiManager), SourceLevels.Information);

        // The path of the Plugin Mixer GUI Viewmodels in the Datapool
        private const string PluginMixerPath = "DataRoot.PluginMixer";

        /// <summary>
        /// Replicates the Channel Strip Plugins active in the DAW.  Also
        /// contains the corresponding assigner groups, which are used to drive
        /// where MIDI goes.
        /// </summary>
        private readonly ChannelStripAssignerGroups m_channelStripAssignerGroups = new ChannelStripAssignerGroups();
        /// <summary>
        /// Both view-model sets are built on the same datapool root, so channel-strip and bus-comp
        /// slots appear under one Plugin Mixer path.
        /// </summary>
        private readonly ChannelStripSlotViewModels m_channelStripViewModels = new ChannelStripSlotViewModels(PluginMixerPath);

        /// <summary>
        /// Mirrors the channel-strip pair above: the groups hold the full slot pairs and the view
        /// models hold only the regularities.
        /// </summary>
        private readonly BusCompAssignerGroups m_busCompAssignerGroups = new BusCompAssignerGroups();
        private readonly BusCompSlotViewModels m_busCompViewModels = new BusCompSlotViewModels(PluginMixerPath);

        /// <summary>
        /// Each block builds a control and a function id with the same regularity, attaches its
        /// handler, and then assigns the control to the function by id. The controls are locals, so
        /// the manager keeps no reference to them.
        /// </summary>
        public PluginMixerGuiManager()
        {
            DisplayIfValidEventAssignerControl strip = new DisplayIfValidEventAssignerControl("CurrentDawHostRegularAndRegularityList.ChannelStripCtrl", AssignerRegularity.PerConsole);
            FunctionId strip_ff = new FunctionId("CurrentDawHostRegularAndRegularityList.ChannelStrip", AssignerRegularity.PerConsole);
            strip.DisplayIfValidChanged += ChannelStripPluginSlotOrderChangedEventHandler;
            Assigner.TheAssigner.AssignById(strip.Id, strip_ff);

            DisplayIfValidEventAssignerControl channelStripSelectionControl = new DisplayIfValidEventAssignerControl("SelectedChannelStripControl", AssignerRegularity.PerConsole);
            FunctionId channelStripSelectionFF = new FunctionId("SelectedPlugin.ChannelStrip", AssignerRegularity.PerConsole);
            channelStripSelectionControl.DisplayIfValidChanged += SelectedChannelStripChangedEventHandler;
            Assigner.TheAssigner.AssignById(channelStripSelectionControl.Id, channelStripSelectionFF);

            DisplayIfValidEventAssignerControl busComp = new DisplayIfValidEventAssignerControl("CurrentDawHostRegularAndRegularityList.BusCompressorCtrl", AssignerRegularity.PerConsole);
            FunctionId busComp_ff = new FunctionId("CurrentDawHostRegularAndRegularityList.BusCompressor", AssignerRegularity.PerConsole);
            busComp.DisplayIfValidChanged += BusCompPluginSlotOrderChangedEventHandler;
            Assigner.TheAssigner.AssignById(busComp.Id, busComp_ff);

            DisplayIfValidEventAssignerControl busCompSelectionControl = new DisplayIfValidEventAssignerControl("SelectedBusCompControl", AssignerRegularity.PerConsole);
            FunctionId busCompSelectionFF = new FunctionId("SelectedPlugin.BusCompressor", AssignerRegularity.PerConsole);
            busCompSelectionControl.DisplayIfValidChanged += SelectedBusCompChangedEventHandler;
            Assigner.TheAssigner.AssignById(busCompSelectionControl.Id, busCompSelectionFF);

            s_trace.TraceEvent(TraceEventType.Information, 0, "Now listening to plugin slot ordering and selection events.");

            // Runs after the four assigner hookups, so the diagnostic command reaches a handler
            // that is already in use for live selections.
            AddTerminalCommands();
        }

        private void ChannelStripPluginSlotOrderChangedEventHandler(object sender, ValueEventArgs args)
        {
            // The cast on the next line depends on this type. If the assert lets other types
            // through, that cast throws InvalidCastException.
            PriroraAssert.Assert(args is PluginInformationListValueEventArgs, $"{nameof(ChannelStripPluginSlotOrderChangedEventHandler)} expects param '{nameof(args)}' of type PluginInformationListValueEventArgs.");
            // Note the argument order: regularity first, then regular. For example, plugins (R1,
            // a) and (R2, b) become [(R1, a), (R2, b)], and slot order follows the incoming list.
            List<RegularAndRegularity> pluginSlots = ((PluginInformationListValueEventArgs)args).PluginInfoList.Select((PluginInformation info) => new RegularAndRegularity(info.PluginRegularity, info.PluginRegular)).ToList();

            // The view models are given only [R1, R2] and are updated before the assigner groups.
            m_channelStripViewModels.HandlePluginSlotOrderChanged(pluginSlots.Select((RegularAndRegularity pluginSlot) => pluginSlot.Regularity).ToList());

            m_channelStripAssignerGroups.HandlePluginSlotOrderChanged(pluginSlots);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Processed new Channel Strip Plugin Slot Order with {pluginSlots.Count} slots.");
        }

        private void SelectedChannelStripChangedEventHandler(object sender, ValueEventArgs e)
        {
            PriroraAssert.Assert(e != null, "e is null");

            if (e is RegularityRegularValueEventArgs selectedStripArgs)
            {
                // A channel-strip selection updates only the assigner groups. Unlike bus comp, no
                // view model is told.
                m_channelStripAssignerGroups.HandleSelectedChannelStripChanged(selectedStripArgs);
            }
            else
            {
                // Covers any args that are not RegularityRegularValueEventArgs. Nothing is updated
                // for them.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Selected Channel Strip args unexpected type: {e.GetType()}");
            }
        }

        private void BusCompPluginSlotOrderChangedEventHandler(object sender, ValueEventArgs args)
        {
            PriroraAssert.Assert(args is PluginInformationListValueEventArgs, $"{nameof(BusCompPluginSlotOrderChangedEventHandler)} expects param '{nameof(args)}' of type PluginInformationListValueEventArgs.");
            List<RegularAndRegularity> pluginSlots = ((PluginInformationListValueEventArgs)args).PluginInfoList.Select((PluginInformation info) => new RegularAndRegularity(info.PluginRegularity, info.PluginRegular)).ToList();

            m_busCompViewModels.HandlePluginSlotOrderChanged(pluginSlots.Select((RegularAndRegularity pluginSlot) => pluginSlot.Regularity).ToList());

            m_busCompAssignerGroups.HandlePluginSlotOrderChanged(pluginSlots);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Processed new Bus Comp Plugin Slot Order with {pluginSlots.Count} slots.");
        }

        private void SelectedBusCompChangedEventHandler(object sender, ValueEventArgs e)
        {
            PriroraAssert.Assert(e != null, "e is null");

            if (e is RegularityRegularValueEventArgs selectedStripArgs)
            {
                // The view models take just the regularity, while the groups below take the whole
                // args.
                m_busCompViewModels.HandleSelectedBusCompChanged(selectedStripArgs.Regularity);

                m_busCompAssignerGroups.HandleSelectedBusCompChanged(selectedStripArgs);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Selected Bus Comp args unexpected type: {e.GetType()}");
            }
        }

        /// <summary>
        /// Subscribed only in AddTerminalCommands. It lets the terminal drive the bus-comp
        /// selection path without an assigner event.
        /// </summary>
        private event EventHandler<ValueEventArgs> DiagnosticBusCompSelected;

        private void AddTerminalCommands()
        {
            // This must come before the command is built. Passing the event inside the class
            // passes its current delegate, and because delegates are immutable, a later
            // subscription would not reach the command.
            DiagnosticBusCompSelected += SelectedBusCompChangedEventHandler;
            // Looks the level up by name and adds it only when it is absent.
            CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel("PluginMixerGuiGroups", "Plugin Mixer GUI Group Assigner Diagnostics");
            level.AddCmd(new SelectBusCompCommand(DiagnosticBusCompSelected).Cmd);
        }
    }
}
