/*
 * Works out which UF1 mid-zone display mode to show for a meter plugin and sends it out through
 * one read-only enum function. Three event controls are named from the mid-zone function name, and
 * a fourth control with a fixed name follows the meter plugin's current layout sub mode. Each
 * handler stores its latest input in a field and then calls UpdateMidZoneValue. That method
 * rebuilds the mode from all four stored values, so the result never depends on the order in which
 * the events arrive. The layout sub mode chooses the branch, the digital type or analogue mode
 * chooses the mode family, and the stereo flag chooses the stereo or mono member.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.LogitonixDisplay;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    public class MeterPluginMidZoneModeManager
    {
        /// <summary>
        /// The only output of the class: a read-only enum function that starts at
        /// NC_UF1_MIDZONE_MODE_NONE until the first UpdateMidZoneValue call sends a value.
        /// </summary>
        readonly ReadonlyEnumAssignerFunction<NcUf1MidZoneMode> m_midZoneFunction;


        /// <summary>
        /// Last values received from the controls. They start at each enum's zero value, so an
        /// event that carries that same value is ignored as "no change".
        /// </summary>
        NcGraphicsMeterPluginLayoutSubMode m_curLayoutSubMode;
        MeterPluginDigitalMetersType m_curDigitalMetersType;
        MeterPluginAnalogueMetersMode m_curAnalogueMetersMode;
        /// <summary>
        /// Set from the meter configuration event: true only when exactly two values are enabled.
        /// </summary>
        bool m_isStereoPlugin;


        /// <summary>
        /// The output function is created before the controls are wired, because every handler ends
        /// in UpdateMidZoneValue, which writes to m_midZoneFunction.
        /// </summary>
        public MeterPluginMidZoneModeManager(string midZoneFunctionName, AssignerRegularity regularity, int regular)
        {
            m_midZoneFunction =
                new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>
                    (midZoneFunctionName, regularity, regular, 0, NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_NONE);

            CreateControls(midZoneFunctionName, regularity, regular);
        }


        /// <summary>
        /// The first three control names append a suffix to midZoneFunctionName. For example, "X"
        /// gives "XDigitalMeterType.Ctrl", "XAnalogueMetersMode.Ctrl" and "XMeterFormat.Ctrl".
        /// </summary>
        void CreateControls(string midZoneFunctionName, AssignerRegularity regularity, int regular)
        {
            EventAssignerControl ctrlDigitalMeterType =
                        new EventAssignerControl(midZoneFunctionName + "DigitalMeterType.Ctrl", regularity, regular, 0);

            ctrlDigitalMeterType.DisplayChanged += MeterPluginDigitalMetersTypeChanged;

            EventAssignerControl ctrlAnalogueMetersMode =
                        new EventAssignerControl(midZoneFunctionName + "AnalogueMetersMode.Ctrl", regularity, regular, 0);

            ctrlAnalogueMetersMode.DisplayChanged += MeterPluginAnalogueMetersModeChanged;
            
            EventAssignerControl ctrlMeterFormat =
                        new EventAssignerControl(midZoneFunctionName + "MeterFormat.Ctrl", regularity, regular, 0);

            ctrlMeterFormat.DisplayChanged += MeterPluginMeterConfigDataChanged;

            // This control's name does not use midZoneFunctionName. It gets its value from the
            // binding below rather than from a function with a matching name.
            EventAssignerControl ctrlLayoutSubMode =
                        new EventAssignerControl("MidZoneMgrPluginLayoutSubMode.Ctrl", regularity, regular, 0);

            ctrlLayoutSubMode.DisplayChanged += MeterPluginLayoutSubModeChanged;

            // Binds the layout control to the MeterPluginTileCurrentLayoutSubMode function of the
            // same regularity and regular, so its DisplayChanged events follow that function.
            Assigner.TheAssigner.AssignById(ctrlLayoutSubMode.Id,
                            new FunctionId("MeterPluginTileCurrentLayoutSubMode", regularity, regular, 0));
        }


        void MeterPluginDigitalMetersTypeChanged(object sender, ValueEventArgs e)
        {
            // Any other event argument type, or a value equal to the stored one, is ignored and
            // nothing is sent.
            if (e is EnumValueEventArgs<MeterPluginDigitalMetersType> digitalMetersType
                        && digitalMetersType.EnumValue != m_curDigitalMetersType)
            {
                m_curDigitalMetersType = digitalMetersType.EnumValue;
                UpdateMidZoneValue();
            }
        }

        void MeterPluginAnalogueMetersModeChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<MeterPluginAnalogueMetersMode> analogueMetersMode
                        && analogueMetersMode.EnumValue != m_curAnalogueMetersMode)
            {
                m_curAnalogueMetersMode = analogueMetersMode.EnumValue;
                UpdateMidZoneValue();
            }
        }

        void MeterPluginMeterConfigDataChanged(object sender, ValueEventArgs e)
        {
            // Unlike the enum handlers, this one has no equality check, so every configuration
            // event recomputes and resends the mode.
            if (e is LogitonixAssignerArgs.MeterConfigurationValueEventArgs logitonixAssignerArgs)
            {
                // For example, 2 enabled values gives stereo, while 1 or 6 gives mono.
                m_isStereoPlugin = logitonixAssignerArgs.NumEnabledValues == 2;
                UpdateMidZoneValue();
            }
        }

        void MeterPluginLayoutSubModeChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<NcGraphicsMeterPluginLayoutSubMode> layoutSubMode
                        && layoutSubMode.EnumValue != m_curLayoutSubMode)
            {
                m_curLayoutSubMode = layoutSubMode.EnumValue;
                UpdateMidZoneValue();
            }
        }


        /// <summary>
        /// For example, with the OVERVIEW layout, DbLinear and a stereo plugin, the overview branch
        /// returns NC_UF1_MIDZONE_MODE_DIGITAL_PEAK_BAR_STEREO. The LEVEL layout always gives the
        /// spectrum analyser, whatever the other fields hold.
        /// </summary>
        void UpdateMidZoneValue()
        {
            NcUf1MidZoneMode midZoneModeValue;

            switch(m_curLayoutSubMode)
            {
                case NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_LEVEL:
                    midZoneModeValue = NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_SPECTRUM_ANALYSER;
                    break;
                case NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_OVERVIEW:
                    midZoneModeValue = GetOverviewMidZoneMode();
                    break;
                case NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_ANALOGUE:
                    midZoneModeValue = GetAnalogueMidZoneMode();
                    break;
                case NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_LOUDNESS:
                // These two layouts show no mid-zone mode, whatever the meter type or channel
                // count.
                case NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_CNC_BASIC_DSD:
                    midZoneModeValue = NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_NONE;
                    break;
                // This runs inside a DisplayChanged handler, so the exception leaves the event
                // raise and no value is sent.
                default:
                    throw new System.ArgumentException("Bad NcGraphicsMeterPluginLayoutSubMode " + m_curLayoutSubMode.ToString());
            }

            // Sent on every recompute, even when the mode is the same as the one sent last.
            m_midZoneFunction.SendEnumValueToDisplays(midZoneModeValue);
        }

        /// <summary>
        /// Only used in the overview layout. The digital meter type picks the mode family, and
        /// m_isStereoPlugin picks the stereo or mono member. The meter plugin's types (026) are
        /// another version's than the mid zone modes: K-20 and the analogue VU match by name; the
        /// others are paired one to one so every type the plugin sends shows a mode (a guess the
        /// owner of the UF1 meter screen should settle).
        /// </summary>
        NcUf1MidZoneMode GetOverviewMidZoneMode()
        {
            switch(m_curDigitalMetersType)
            {
                case MeterPluginDigitalMetersType.DbNonLinear:
                    return m_isStereoPlugin
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_PPM_STEREO 
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_PPM_MONO;
                case MeterPluginDigitalMetersType.DbLinear:
                    return m_isStereoPlugin
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_PEAK_BAR_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_PEAK_BAR_MONO;
                case MeterPluginDigitalMetersType.K12:
                    return m_isStereoPlugin 
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_K6_STEREO 
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_K6_MONO;
                case MeterPluginDigitalMetersType.K20:
                    return m_isStereoPlugin
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_K20_STEREO 
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_DIGITAL_K20_MONO;
                case MeterPluginDigitalMetersType.DbNonLinear2x:
                    return m_isStereoPlugin 
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_MONO;
                case MeterPluginDigitalMetersType.DbLinear2x:
                    return m_isStereoPlugin 
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_BAR_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_BAR_MONO;
                case MeterPluginDigitalMetersType.K14:
                    return m_isStereoPlugin 
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_GRAPH_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_GRAPH_MONO;
                // An unlisted digital type throws here, which also stops UpdateMidZoneValue before
                // it sends anything.
                default:
                    throw new System.ArgumentException("Bad MeterPluginDigitalMetersType " + m_curDigitalMetersType.ToString());
            }
        }

        /// <summary>
        /// Used only in the ANALOGUE layout. PPM gives the goniometer modes and VU gives the
        /// analogue VU modes, each split by m_isStereoPlugin.
        /// </summary>
        NcUf1MidZoneMode GetAnalogueMidZoneMode()
        {
            switch(m_curAnalogueMetersMode)
            {
                case MeterPluginAnalogueMetersMode.PPM:
                    return m_isStereoPlugin 
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_ANALOG_GONIOMETER_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_ANALOG_GONIOMETER_MONO; 
                case MeterPluginAnalogueMetersMode.VU:
                    return m_isStereoPlugin
                                ? NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_ANALOG_VU_STEREO
                                : NcUf1MidZoneMode.NC_UF1_MIDZONE_MODE_ANALOG_VU_MONO; 
                default:
                    throw new System.ArgumentException("Bad MeterPluginAnalogueMetersMode " + m_curAnalogueMetersMode.ToString());
            }
        }
    }
}
