/*
 * Keeps the DAW setup of every virtual MIDI port on one NucleusX layer in step with that layer's
 * selected layer option and that option's handshaking setting. The constructor subscribes to the
 * layer option selector's change event and to each handshaking setting's change event. A layer
 * option change reconfigures every port on the layer with the option's DAW type and handshaking
 * flag. A handshaking change resets only the handshaking flag, and only when it comes from the
 * setting of the option currently selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.McuAdvanced;
using PRIRORA.DawControlAssigner;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class DawPortChangeHandler
    {
        /// <summary>
        /// Supplies the layer index (its assigner regular) and the currently selected layer option
        /// on every event.
        /// </summary>
        private readonly LayerOptionSelectionFunction m_layerOptionSelectionFunction;
        /// <summary>
        /// Lookup from layer option to its handshaking setting, so the option selected at event
        /// time finds its own setting.
        /// </summary>
        private readonly Dictionary<LayerOption, DisableHandshakingFunction> m_disableHandshakingSettingsByLayerOption;

        /// <summary>
        /// Both arguments are asserted non-null. ToDictionary throws if two settings share a
        /// LayerOption, so each option may have at most one setting.
        /// </summary>
        public DawPortChangeHandler(LayerOptionSelectionFunction layerOptionSelectionFunction, IReadOnlyCollection<DisableHandshakingFunction> disableHandshakingSettings)
        {
            PriroraAssert.Assert(layerOptionSelectionFunction != null);
            PriroraAssert.Assert(disableHandshakingSettings != null);
            m_layerOptionSelectionFunction = layerOptionSelectionFunction;
            m_layerOptionSelectionFunction.LayerOptionChanged += LayerLayerOptionSelectionChangedEventHandler;
            foreach (var setting in disableHandshakingSettings)
            {
                setting.DisableHandshakingChanged += DisableHandshakingChangedEventHandler;
            }
            m_disableHandshakingSettingsByLayerOption = disableHandshakingSettings.ToDictionary((setting) => setting.LayerOption, (setting) => setting);
        }

        private void LayerLayerOptionSelectionChangedEventHandler(object sender, EventArgs e)
        {
            // The selector's assigner regular serves as the layer index, which, with a tile
            // regular, picks a port.
            int layerIndex = ((AssignableFunction)m_layerOptionSelectionFunction.GenericAssignerFunction).Regular;
            LayerOption selectedLayerOption = m_layerOptionSelectionFunction.CurrentEnumValue.EnumValue;
            DawType dawTypeForNewLayerSetting = selectedLayerOption.GetDawTypeForLayerOption();

            // Handshaking stays on for an option that has no handshaking setting in the lookup.
            bool useHandShaking = true;
            if (m_disableHandshakingSettingsByLayerOption.TryGetValue(selectedLayerOption, out DisableHandshakingFunction disableHandshakingFunction))
            {
                useHandShaking = !disableHandshakingFunction.IsHandshakingDisabled;
            }

            //NOTE as each layer has multiple ethernet ports, we must change the DawType for all ethernet ports on this layer
            foreach (int tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusX))
            {
                // Every tile regular on the layer maps to its own virtual MIDI port, and each port
                // is configured one at a time.
                NucleusXVirtualMidiPortMapper nucleusXVirtualMidiPortMapper = new NucleusXVirtualMidiPortMapper(layerIndex, tileRegular);
                int virtualMidiPort = nucleusXVirtualMidiPortMapper.Port;

                // Both the DAW type and the handshaking flag are applied to each port in a single
                // call.
                ControlRoomDawControlManager.TheControlRoomDawControlManager.ConfigurePortForDawType(virtualMidiPort, dawTypeForNewLayerSetting, useHandShaking);

                s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("{0} changed DAW port {1} to DawType {2}", "LayerLayerOptionSelectionChangedEventHandler", virtualMidiPort, dawTypeForNewLayerSetting));
            }
        }

        private void DisableHandshakingChangedEventHandler(object sender, EventArgs e)
        {

            // Only a DisableHandshakingFunction sender carries the LayerOption and flag used
            // below; anything else is traced as an error and ignored.
            DisableHandshakingFunction senderSetting = sender as DisableHandshakingFunction;
            if (senderSetting == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DisableHandshakingChangedEventHandler method only expects sender of type DisableHandshakingFunction");
                return;
            }

            int layerIndex = ((AssignableFunction)m_layerOptionSelectionFunction.GenericAssignerFunction).Regular;
            LayerOption currentLayerOption = m_layerOptionSelectionFunction.CurrentEnumValue.EnumValue;
            // A setting for an option that is not selected has no effect now. Its value is read
            // from the lookup when that option is next selected.
            if (senderSetting.LayerOption != currentLayerOption)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Received update for Layer {0}'s DisableHandshakingFunction for LayerOption {1}, but LayerOption {2} is currently selected, so we're ignoring this update.", layerIndex, senderSetting.LayerOption, currentLayerOption);
                return;
            }
            bool useHandShaking = !senderSetting.IsHandshakingDisabled;

            //NOTE as each layer has multiple ethernet ports, we must change the DawType for all ethernet ports on this layer
            foreach (int tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusX))
            {
                NucleusXVirtualMidiPortMapper nucleusXVirtualMidiPortMapper = new NucleusXVirtualMidiPortMapper(layerIndex, tileRegular);
                int virtualMidiPort = nucleusXVirtualMidiPortMapper.Port;

                // The DAW type stays as it is; only the handshaking flag changes on each of the
                // layer's ports.
                DawControlManager.TheDawControlManager.SetUseHandshakingForDawPort(virtualMidiPort, useHandShaking);

                s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("{0} changed DAW port {1} useHandshaking value to {2}", "DisableHandshakingChangedEventHandler", virtualMidiPort, useHandShaking));
            }
        }

        /// <summary>
        /// Shared by all instances; created with SourceLevels.Information.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawPortChangeHandler), SourceLevels.Information);
    }
}
