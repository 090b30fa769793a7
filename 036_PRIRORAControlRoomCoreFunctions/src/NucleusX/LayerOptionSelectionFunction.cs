/*
 * Holds a LayerOption value limited to the valid options, stored in the general file with no
 * grouping, under the per-DAW-layer regularity. When the base calls UpdateHardware, it raises
 * LayerOptionChanged and writes a verbose trace line with the new value and the layer regular.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class LayerOptionSelectionFunction : EnumGenericFunction<LayerOption>
    {
        // Help to make sure that these functions are different to any that might be added to the NuX in the future
        private const AssignerRegularity PerDawLayerRegularity = AssignerRegularity.NucleusXPerDawLayer;

        /// <summary>
        /// Unwraps the enum from the base's current event args.
        /// </summary>
        public LayerOption CurrentLayerOption => CurrentEnumValue.EnumValue;

        public LayerOptionSelectionFunction(string name, int regular, int index, LayerOption initialValue) :
            base(new EnumValueEventArgs<LayerOption>(initialValue), LayerOptionEx.AllValidOptions)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<LayerOption>(new FunctionId(name, PerDawLayerRegularity, regular, index), s_legends, this, DisplayAs.NoDialogStringLineWithSeparator),
                new MementoFileStorageGenericStorage(this, FileStorageFileId.General),
                new NoGenericGrouping(this));
        }

        public event EventHandler LayerOptionChanged;

        /// <summary>
        /// No hardware is driven here; a value change shows up only as the LayerOptionChanged event
        /// and a trace line.
        /// </summary>
        protected override void UpdateHardware()
        {
            OnLayerOptionValueChanged();

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                               String.Format("{0} changed to {1} for Layer {2}", GenericAssignerFunction.Name, CurrentEnumValue.EnumValue, GenericAssignerFunction.Regular));
        }

        private void OnLayerOptionValueChanged()
        {
            LayerOptionChanged?.Invoke(this, EventArgs.Empty);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LayerOptionSelectionFunction", SourceLevels.Information);

        private static readonly string[] s_legends = { "LaOp", "Layer Option" };
    }
}
