/*
 * Persists which layer, by layer regular, is the transport master, with 0 meaning none. It exposes
 * the choice through a linear knob that steps by 1. Callers register each layer's
 * LayerOptionSelector. When that layer is the current master and switches to a non-DAW option, the
 * value is reset to 0. UpdateHardware is empty, so changing the value has no direct side effect
 * from this class.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class TransportMasterLayerFunction : IntRealGenericFunction
    {
        /// <summary>
        /// Also serves as the lower bound of the range in the base call, so valid values run from 0
        /// to the maximum Layer regularity.
        /// </summary>
        private const int NoTransportMasterLayerValue = 0;

        private static readonly string[] s_legends =
            {
                "Mst",
                "Transport Master Layer"
            };

        private static readonly RealValueEventArgs s_noTransportMasterLayerValueEventArgs =
            new RealValueEventArgs(NoTransportMasterLayerValue);

        private static readonly RealValueEventArgs s_initValue = s_noTransportMasterLayerValueEventArgs;

        public TransportMasterLayerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index)
            : base(s_initValue, NoTransportMasterLayerValue, AssignerRegularityHelper.Max(AssignerRegularity.Layer), double.NaN, double.NaN)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    new FunctionId(name, regularity, regular, index),
                    DisplayAs.PercentFilled,
                    s_legends,
                    this,
                    false,
                    ScaleType.Linear,
                    double.NaN,
                    double.NaN,
                    1.0d,
                    DisplayUnits.None,
                    KnobGenericAssignerFunction.LinkBehaviour.Standard,
                    false,
                    false,
                    1.0d),
                new MementoFileStorageGenericStorage(this, PersistableFileStorageFileId.TransportMasterLayer),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Each call adds another handler, so every layer's selector should be registered once with
        /// its own layer regular.
        /// </summary>
        public void RegisterLayerOptionSelector(int layerRegular, LayerOptionSelector layerOptionSelector)
        {
            layerOptionSelector.LayerOptionChanged += (sender, e) =>
                                                          {
                                                              ValidateTransportMasterAgainstLayerOption(layerRegular,
                                                                                                        layerOptionSelector);
                                                          };
        }

        protected override void UpdateHardware()
        {
        }

        /// <summary>
        /// For example, if layer 2 is master and layer 2's selector changes to a non-DAW option,
        /// the value becomes 0. A change on layer 1 leaves the master at layer 2.
        /// </summary>
        private void ValidateTransportMasterAgainstLayerOption(int layerRegular
                                                                     , LayerOptionSelector layerOptionSelector)
        {
            if ((layerRegular == CurrentIntValue) && (layerOptionSelector.CurOptionIsNonDawLayerOption))
            {
                SetValue(s_noTransportMasterLayerValueEventArgs, false);
            }
        }
    }
}
