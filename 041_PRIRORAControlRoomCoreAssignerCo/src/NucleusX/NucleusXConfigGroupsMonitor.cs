/*
 * Tracks which NucleusX layer is selected and, for each layer, its LayerOption and soft key bank.
 * Assigner controls created in SubscribeToUserActions update this state. Each control's
 * DisplayChanged handler filters the args by type, skips unchanged values, stores the new value
 * and calls OnNucleusConfigGroupsChanged. That method snapshots the selected layer's three values
 * under m_dictionaryDataLock and builds a NucleusXPageSelectionValueEventArgs. It passes the args
 * to SetSelections on m_nucleusXPageSelectionAssignerFunction only when they differ from the last
 * displayed value. No user change is tracked until SubscribeToUserActions has been called.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Functions.NucleusX;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public class NucleusXConfigGroupsMonitor
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("SelectedNucleusConfigGroupsMonitor", SourceLevels.Information);
        /// <summary>
        /// Created with FunctionId "NucleusXPageSelection" at Layer1Selection, the same id
        /// NucleusXGroupSwapper binds its control to. Its initial args hold the minimum layer and
        /// soft key bank regulars, LayerOption.Off and no soft key bank change, which match the
        /// field defaults below.
        /// </summary>
        private readonly NucleusXPageSelectionAssignerFunction m_nucleusXPageSelectionAssignerFunction = new NucleusXPageSelectionAssignerFunction(
                new FunctionId("NucleusXPageSelection", AssignerRegularity.Layer1Selection),
                new LogitonixAssignerArgs.
                        NucleusXPageSelectionValueEventArgs(AssignerRegularityHelper.Min(AssignerRegularity.NucleusXLayer),
                        LayerOption.Off,
                            AssignerRegularityHelper.Min(AssignerRegularity.NucleusXSoftKeyBank),
                        false));

        //Selected layer config state
        private int m_selectedLayerRegular = AssignerRegularityHelper.Min(AssignerRegularity.NucleusXLayer);

        //Selected LayerOption at each Layer in Config
        private readonly Dictionary<int, LayerOption> m_selectedLayerOptionByLayer = AssignerRegularityHelper
            .AllRegulars(AssignerRegularity.NucleusXLayer).ToDictionary(layerRegular => layerRegular, _ => LayerOption.Off);

        //Selected SoftKeyBank at each Layer in Config
        private readonly Dictionary<int, int> m_selectedSoftKeyBankByLayer = AssignerRegularityHelper
            .AllRegulars(AssignerRegularity.NucleusXLayer).ToDictionary(layerRegular => layerRegular,
                _ => AssignerRegularityHelper.Min(AssignerRegularity.NucleusXSoftKeyBank));

        /// <summary>
        /// Guards the two per-layer dictionaries; the handlers release it before calling
        /// OnNucleusConfigGroupsChanged, which takes it again for its snapshot.
        /// </summary>
        private readonly object m_dictionaryDataLock = new object();

        /// <summary>
        /// Creates three controls for each layer regular: one assigned by name to "Select Layer
        /// {n}", and two assigned to LayerOptionSelection and SoftKeyBankSelection at that layer's
        /// index. C# foreach gives each iteration a fresh layerRegular, so each lambda passes its
        /// own layer. Calling this again creates and assigns a second set of controls.
        /// </summary>
        public void SubscribeToUserActions()
        {
            foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXLayer))
            {
                var layerOptionAssignerControl =
                    new AutoEventAssignerControl("Automatic", AssignerRegularity.NucleusXLayerSelection);
                layerOptionAssignerControl.DisplayChanged += (sender, e) =>
                    LayerChangedEventHandler(e,
                        layerRegular);
                Assigner.TheAssigner.AssignByName(layerOptionAssignerControl, $"Select Layer {layerRegular}",
                    AssignerRegularity.Layer1Selection, 0);

                var layerOptionControl =
                    new AutoEventAssignerControl("Automatic", AssignerRegularity.NucleusXLayerSelection);
                layerOptionControl.DisplayChanged += (sender, e) =>
                    LayerOptionChangedEventHandler(e, layerRegular);
                Assigner.TheAssigner.AssignByName(layerOptionControl, "LayerOptionSelection",
                    AssignerRegularity.NucleusXLayer, layerRegular);

                var softKeyBankAssignerControl =
                    new AutoEventAssignerControl("Automatic", AssignerRegularity.NucleusXLayerSelection);
                softKeyBankAssignerControl.DisplayChanged += (sender, e) =>
                    SoftKeyBankChangedEventHandler(e,
                        layerRegular);
                Assigner.TheAssigner.AssignByName(softKeyBankAssignerControl, "SoftKeyBankSelection",
                    AssignerRegularity.NucleusXLayer, layerRegular);
            }
        }

        /// <summary>
        /// Only LedValueEventArgs with LedStatus.OnSteady select a layer. Other statuses and arg
        /// types are ignored, and selecting the current layer again sends nothing.
        /// </summary>
        private void LayerChangedEventHandler(EventArgs args, int layerRegular)
        {if (!(args is LedValueEventArgs e)) return;

            //Acknowledge and update only on button press
            if (e.LedStatus != LedStatus.OnSteady) return;

            if (m_selectedLayerRegular == layerRegular) return;
            m_selectedLayerRegular = layerRegular;

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "LayerChangedEventHandler calling OnNucleusConfigGroupsChanged.");
            OnNucleusConfigGroupsChanged();
        }

        private void LayerOptionChangedEventHandler(EventArgs args, int layerRegular)
        {
            if (!(args is EnumValueEventArgs<LayerOption> e)) return;

            lock (m_dictionaryDataLock)
            {
                var newLayerOption = e.EnumValue;
                // Returning inside the lock skips the notification for an unchanged value.
                // layerRegular comes from the AllRegulars enumeration that also seeded this
                // dictionary's keys.
                if (m_selectedLayerOptionByLayer[layerRegular] == newLayerOption) return;
                m_selectedLayerOptionByLayer[layerRegular] = newLayerOption;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "LayerOptionChangedEventHandler calling OnNucleusConfigGroupsChanged.");
            OnNucleusConfigGroupsChanged();
        }

        private void SoftKeyBankChangedEventHandler(EventArgs args, int layerRegular)
        {
            if (!(args is IntValueEventArgs e)) return;

            lock (m_dictionaryDataLock)
            {
                var newSoftKeyBank = e.IntValue;
                if (m_selectedSoftKeyBankByLayer[layerRegular] == newSoftKeyBank) return;
                m_selectedSoftKeyBankByLayer[layerRegular] = newSoftKeyBank;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "SoftKeyBankChangedEventHandler calling OnNucleusConfigGroupsChanged.");
            // Passing true marks the args as a soft key bank change, so NucleusXGroupSwapper skips
            // its header swap.
            OnNucleusConfigGroupsChanged(true);
        }

        /// <summary>
        /// Publishes only the selected layer's state. For example, with layer 2 selected, the
        /// option and bank stored under key 2 are sent, while values recorded for other layers wait
        /// until that layer is selected.
        /// </summary>
        public void OnNucleusConfigGroupsChanged(bool softKeyBankChange = false)
        {
            int selectedLayer;
            LayerOption selectedLayerOption;
            int selectedSoftKeyBank;
            LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs previousArgs;
            lock (m_dictionaryDataLock)
            {
                selectedLayer = m_selectedLayerRegular;
                selectedLayerOption = m_selectedLayerOptionByLayer[selectedLayer];
                selectedSoftKeyBank = m_selectedSoftKeyBankByLayer[selectedLayer];
                previousArgs =
                    m_nucleusXPageSelectionAssignerFunction.LastDisplayedValue as LogitonixAssignerArgs
                        .NucleusXPageSelectionValueEventArgs;
            }

            var newArgs =
                    new LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs(selectedLayer, selectedLayerOption,
                        selectedSoftKeyBank,
                        softKeyBankChange);
            // Unchanged state is not resent. previousArgs is null when LastDisplayedValue is not
            // of this args type.
            if (!newArgs.Equals(previousArgs))
            {
                m_nucleusXPageSelectionAssignerFunction.SetSelections(newArgs);
            }
        }
    }
}
