using System;
using System.Collections.Concurrent;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.ControlRoomCore.Functions.NucleusX;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The configured protocol of DAW 3's first port, as the DAW port configuration (036) holds
    /// it for each port. It is made before the DAW protocol mapper, whose listener it feeds;
    /// DAW 3's selector layer is the only user in the test process.
    /// </summary>
    internal static class DawThreePort
    {
        private static readonly Lazy<DawPortConfigurationFunction> s_function = new Lazy<DawPortConfigurationFunction>(() =>
        {
            // The port sizes among the constants need the platform the program sets at start.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == PRIRORA.TalbeVik.SoftwarePlatform.Unset)
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Linux);
            _ = TestAssigner.Instance;
            _ = TestMementoFileStorageProvider.Instance;
            int port = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(3).First();
            var function = new DawPortConfigurationFunction("DawPortConfiguredProtocol", port, 0, DawType.NotUsed);
            _ = PRIRORA.UtilsLib.Singleton<DawProtocolMapper>.Instance;
            return function;
        });

        public static DawPortConfigurationFunction Function => s_function.Value;

        public static void Configure(DawType dawType) => Function.SetValue(EnumValueEventArgs<DawType>.GetEnumValueEventArgs(dawType));
    }

    public class FunctionsTests
    {
        /// <summary>
        /// Layer 3 of a surface with its layer option selector, as the UF8 configuration builds one
        /// per layer, the layering target chosen as the GUI does, and the layer option it shows.
        /// </summary>
        private sealed class LayerThree
        {
            private static int s_number;
            private readonly BlockingCollection<LayerOption> m_options = new BlockingCollection<LayerOption>();
            private readonly EventAssignerControl m_targetControl;

            public LayerThree()
            {
                _ = DawThreePort.Function;
                string name = "FunctionsTests" + ++s_number;
                Selector = new LayerOptionSelector(name + ".LayerOptionSelection", name + ".LayeringTargetSelection",
                    AssignerRegularity.PerUf8Layer, 3, FileStorageFileId.LayoutsAndTilesConfigFile);

                var optionControl = new EventAssignerControl(new ControlId(name + ".LayerOptionDisplay", AssignerRegularity.PerConsole));
                optionControl.DisplayChanged += (sender, e) => m_options.Add(((EnumValueEventArgs<LayerOption>)e).EnumValue);
                Assigner.TheAssigner.AssignById(optionControl, new FunctionId(name + ".LayerOptionSelection", AssignerRegularity.PerUf8Layer, 3));

                m_targetControl = new EventAssignerControl(new ControlId(name + ".LayeringTargetKnob", AssignerRegularity.PerConsole));
                Assigner.TheAssigner.AssignById(m_targetControl, new FunctionId(name + ".LayeringTargetSelection", AssignerRegularity.PerUf8Layer, 3));
            }

            public LayerOptionSelector Selector { get; }

            public void Target(LayeringTarget target) => m_targetControl.Send(EnumValueEventArgs<LayeringTarget>.GetEnumValueEventArgs(target));

            public LayerOption Shown()
            {
                LayerOption last = default;
                Assert.True(m_options.TryTake(out last, TimeSpan.FromSeconds(5)), "no layer option shown");
                while (m_options.TryTake(out var later))
                {
                    last = later;
                }
                return last;
            }
        }

        [Fact]
        public void ALayerAimedAtADawShowsTheLayerOptionOfThatDawsConfiguredProtocol()
        {
            // As at the program's start, the layers are built before the ports are configured.
            DawThreePort.Configure(DawType.NotUsed);
            var layer = new LayerThree();

            DawThreePort.Configure(DawType.LogicPro);
            layer.Target(LayeringTarget.Daw3);
            Assert.Equal(LayerOption.LogicProMcu, layer.Shown());

            // The DAW's port is set to HUI while the layer is aimed at it.
            DawThreePort.Configure(DawType.Hui);
            Assert.Equal(LayerOption.ProToolsHui, layer.Shown());

            layer.Target(LayeringTarget.ControlRoom);
            Assert.Equal(LayerOption.ControlRoom, layer.Shown());
            Assert.True(layer.Selector.CurOptionIsNonLayerOption);
        }

        [Fact]
        public void TheTransportMasterLayerFallsBackToNoLayerWhenThatLayerStopsLayeringADaw()
        {
            // As at the program's start, the layers are built before the ports are configured.
            DawThreePort.Configure(DawType.NotUsed);
            var layer = new LayerThree();
            DawThreePort.Configure(DawType.LogicPro);
            layer.Target(LayeringTarget.Daw3);
            Assert.Equal(LayerOption.LogicProMcu, layer.Shown());
            var master = new TransportMasterLayerFunction("FunctionsTests.TransportMasterLayer", AssignerRegularity.PerConsole, 0, 0,
                FileStorageFileId.LayoutsAndTilesConfigFile);
            master.RegisterLayerOptionSelector(3, layer.Selector);
            master.SetValue(new RealValueEventArgs(3));

            // Another DAW protocol keeps it a DAW layer, and the master.
            DawThreePort.Configure(DawType.Hui);
            Assert.Equal(LayerOption.ProToolsHui, layer.Shown());
            Assert.Equal(3, master.CurrentIntValue);

            layer.Target(LayeringTarget.ControlRoom);
            Assert.Equal(LayerOption.ControlRoom, layer.Shown());
            Assert.Equal(0, master.CurrentIntValue);
        }
    }
}
