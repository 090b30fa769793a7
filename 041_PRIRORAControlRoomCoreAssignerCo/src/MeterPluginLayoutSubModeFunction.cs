/*
 * Works out a read-only meter plugin layout sub-mode from two assigner controls and sends it to
 * the displays. The constructor creates one control for the tile's selected meter view and one for
 * the presets-active function. Each control's handler caches its value in a field and calls
 * UpdateLayoutSubMode only when that value differs from the cached one. UpdateLayoutSubMode
 * rebuilds the sub-mode from both fields and sends it. The constructor itself sends nothing, so
 * the base default holds until the first change arrives.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    namespace Uf1
    {
       
        public class MeterPluginLayoutSubModeFunction : ReadonlyEnumAssignerFunction<NcGraphicsMeterPluginLayoutSubMode>
        {
            /// <summary>
            /// Null means no meter view is known. While it is null the sub-mode stays None, even
            /// with presets active.
            /// </summary>
            private MeterPlugin360View? m_curMeterView = null;
            private bool m_presetsModeActive;

            public MeterPluginLayoutSubModeFunction(string name, AssignerRegularity regularity, int regular, int index = 0)
                : base(name, regularity, regular, index, default(NcGraphicsMeterPluginLayoutSubMode), new [] {"MPSM"} )
            {
                // The handler treats a null event argument from this control as losing the view.
                var meterViewCtrl = new DisplayIfValidEventAssignerControl("MeterView.Ctrl", regularity, regular, index);
                meterViewCtrl.DisplayIfValidChanged += MeterViewCtrl_DisplayChanged;
                Assigner.TheAssigner.AssignById(meterViewCtrl.Id, new FunctionId("Uf1TileSelectedMeterView", regularity, regular, index));

                var presetModeCtrl = new EventAssignerControl("PresetsMode.Ctrl", regularity, regular, index);
                presetModeCtrl.DisplayChanged += PresetsModeCtrl_DisplayChanged;
                Assigner.TheAssigner.AssignById(presetModeCtrl.Id, new FunctionId("MeterPluginPresetsActive", regularity, regular, index));
            }

            private void MeterViewCtrl_DisplayChanged(object sender, ValueEventArgs e)
            {
                // Events of any other type are ignored. The value is compared before updating so
                // that repeated identical views send nothing.
                if( e is EnumValueEventArgs<MeterPlugin360View> meterViewEvent)
                {
                    if(meterViewEvent.EnumValue != m_curMeterView)
                    {
                        m_curMeterView = meterViewEvent.EnumValue;
                        UpdateLayoutSubMode();
                    }
                }
                else if(e == null)
                {
                    m_curMeterView = null;
                    UpdateLayoutSubMode();
                }
            }
            
            private void PresetsModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
            {
                if (e is LedValueEventArgs ledEvent)
                {
                    // Any LED status other than On counts as presets inactive.
                    bool newPresetsModeActive = ledEvent.LedStatus == LedStatus.On;
                    if (newPresetsModeActive != m_presetsModeActive)
                    {
                        m_presetsModeActive = newPresetsModeActive;
                        UpdateLayoutSubMode();
                    }
                }
            }

            private void UpdateLayoutSubMode()
            {
                NcGraphicsMeterPluginLayoutSubMode newLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.None;
                // Presets take priority over the view but still need a view. For example, presets
                // on with view Rta gives Presets, while presets on with a null view gives None.
                if (m_presetsModeActive && m_curMeterView != null)
                {
                    newLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.Presets;
                }
                else if(m_curMeterView != null)
                {
                    // Views not listed here leave the layout at None. The real time analyser is
                    // shown in the level layout.
                    switch (m_curMeterView)
                    {
                        case MeterPlugin360View.Overview: newLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_OVERVIEW; break;
                        case MeterPlugin360View.AnalogueMeters: newLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_ANALOGUE; break;
                        case MeterPlugin360View.Rta: newLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_LEVEL; break;
                    }
                }
                // This sends even when the result is unchanged. For example, moving between two
                // unlisted views sends None again.
                SendEnumValueToDisplays(newLayoutSubMode);
            }
        }
    }
}
