/*
 * Keeps one automatic control per layering DAW, keyed by the first virtual MIDI port of that DAW's
 * layer, and assigns each control to that port's configured-protocol function when constructed.
 * ApplyNewConfig finds the control for a DAW regular and sends a new DAW type through it only when
 * the type differs from the one the control last saw on its display. OnDisplayChanged records that
 * last displayed type.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class DawConfigurationApplier
    {
        public DawConfigurationApplier()
        {
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayeringDaw))
            {
                // Keying on the first port of the layer's port range lets ApplyNewConfig find the
                // same control again from a DAW regular.
                var firstDawPort = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(regular).First();
                var configControl = new ConfigControl();
                m_configControls.Add(firstDawPort, configControl);
                Assigner.TheAssigner.AssignById(configControl.Id, new FunctionId("DawPortConfiguredProtocol", AssignerRegularity.ConfiguredDawPort, firstDawPort));
            }
        }

        public void ApplyNewConfig(int dawRegular, DawType dawType)
        {
            var firstDawPort = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(dawRegular).First();
            ConfigControl cc;
            // A regular that was not among the layering DAW regulars at construction finds no
            // control and is ignored.
            if (m_configControls.TryGetValue(firstDawPort, out cc))
            {
                // Unchanged types are not re-sent. CurDawType changes only through DisplayChanged,
                // so it holds the last displayed value, not the last sent one.
                if (cc.CurDawType != dawType)
                {
                    cc.Send(EnumValueEventArgs<DawType>.GetEnumValueEventArgs(dawType));
                }
            }
        }

        private class ConfigControl : AutoEventAssignerControl
        {
            public ConfigControl() : base("Automatic", AssignerRegularity.PerAutomatic)
            {
                DisplayChanged += OnDisplayChanged;
            }

            public DawType CurDawType { get; private set; }

            private void OnDisplayChanged(object sender, ValueEventArgs e)
            {
                // Display values of any other type leave CurDawType unchanged.
                var ev = e as EnumValueEventArgs<DawType>;
                if (ev != null)
                {
                    CurDawType = ev.EnumValue;
                    return;
                }
            }
        }

        private readonly Dictionary<int, ConfigControl> m_configControls = new Dictionary<int, ConfigControl>();
    }
}
