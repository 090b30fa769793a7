using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Stores the layer that will be used to retrieve transport-master information when the layer has "Transport Master Layer"
    /// semantics. That is, when this function has a non-zero value and the current layer option is one of the Layer-based DAW options.
    /// </summary>
    public class TransportMasterLayerFunction : IntRealGenericFunction
    {
        /// <summary>
        /// Range runs from 0 (no master layer) up to the highest layer regular.
        /// </summary>
        public TransportMasterLayerFunction(string name, AssignerRegularity regularity, int regular, int index, FileStorageFileId storageId)
            : base(s_initValue, NoTransportMasterLayerValue, AssignerRegularityHelper.Max(AssignerRegularity.Layers))
        {
            SetFunctions(
                new KnobGenericAssignerFunction(new FunctionId(name, regularity, regular, index),
                    DisplayAs.PercentFilled,
                    s_legends,
                    this
#pragma warning disable CA2000
                    ),
                new MementoFileStorageGenericStorage(this, storageId),
                new NoGenericGrouping(this)
                );
        }

        /// <summary>
        /// Creates one TransportMaster switch per layer, lit when the knob value equals that
        /// layer's regular.
        /// </summary>
        public void BuildPerLayerTransportMasterSwitchFunctions(AssignerRegularity layerRegularity)
        {
            // For each layer function (controlled by a knob) we need a corresponding
            // switch function (controlled by the MFC switches) that matches the layer (so that they are grouped/linked).
            foreach (int layerRegular in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                FunctionId realFunctionId = GenericAssignerFunction.Id;
                FunctionId switchFunctionId = new FunctionId("TransportMaster", layerRegularity, layerRegular, 0);
                string[] legends = new[] {"Trn", "Transport Master"};
                double switchValue = layerRegular;
                // The value is a double, so the match uses a small tolerance; for layer 3 the
                // switch is on when the value is within 0.0000001 of 3.
                double epsilon = 0.0000001;
                
#pragma warning disable CA2000
                new RealToSwitch(realFunctionId, switchFunctionId, legends, switchValue,
                    ledTolerance: epsilon);
#pragma warning restore CA2000
            }
        }

        public void RegisterLayerOptionSelector(int layerRegular, LayerOptionSelector layerOptionSelector)
        {
            // The handler captures layerRegular and the selector, so each registered layer is
            // checked on its own option changes.
            layerOptionSelector.LayerOptionChanged += (sender, e) =>
                                                      {
                                                          ValidateTransportMasterAgainstLayerOption(layerRegular, layerOptionSelector);
                                                      };   
        }

        private void ValidateTransportMasterAgainstLayerOption(int layerRegular, LayerOptionSelector layerOptionSelector)
        {
            // Clears the master only when the changed layer is the current master and its option
            // is no longer layer-based.
            if (layerRegular == CurrentIntValue && layerOptionSelector.CurOptionIsNonLayerOption)
            {
                // This is the selected layer. So we need to switch to "No Layer Master selected" if the current LayerOption is now a non layer-based option
                SetValue(s_noTransportMasterLayerValueEventArgs, false);
            }
        }

        /// <summary>
        /// Left empty on purpose; the function only filters incoming clicks.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Don't push the hardware changes, all this does is filter the incoming mouse clicks if a layer is marked as Tranport Master when the Layer Option is not a
            // Layer-based option.
        }
        
        private static readonly string[] s_legends = {"Mst", "Transport Master Layer"};

        private const int NoTransportMasterLayerValue = 0;
        private static readonly RealValueEventArgs s_noTransportMasterLayerValueEventArgs = new RealValueEventArgs(NoTransportMasterLayerValue);
        
        private static readonly RealValueEventArgs s_initValue = s_noTransportMasterLayerValueEventArgs;
    }
}
