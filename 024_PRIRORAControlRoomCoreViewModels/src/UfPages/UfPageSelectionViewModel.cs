/*
 * Mirrors page selection state received for display into three properties: selected layer, layer
 * option and bank. Unlike the other views here, it derives from LgxAssignerControlViewModel and
 * overrides HandleDisplay, the only place the properties are set. Every instance logs through one
 * static trace source.
 */
using System.Runtime.CompilerServices;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.LgxViewModel;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class UfPageSelectionViewModel : LgxAssignerControlViewModel
    {
        /// <summary>
        /// These properties are private and registered with AddProperty under their own names,
        /// which is how they are exposed.
        /// </summary>
        private LgxProperties.LgxProperty<int> SelectedLayer { get; }
        private LgxProperties.LgxProperty<LayerOption> SelectedLayerOption { get; }
        private LgxProperties.LgxProperty<int> SelectedBank { get; }

        public UfPageSelectionViewModel()
        {
            AddProperty(SelectedLayer = new LgxProperties.LgxProperty<int>(), nameof(SelectedLayer));
            AddProperty(SelectedLayerOption = new LgxProperties.LgxProperty<LayerOption>(), nameof(SelectedLayerOption));
            AddProperty(SelectedBank = new LgxProperties.LgxProperty<int>(), nameof(SelectedBank));
        }

        /// <summary>
        /// Only a NucleusXPageSelectionValueEventArgs carries the three values; any other type is logged
        /// as an error and leaves the properties unchanged.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is NucleusXPageSelectionValueEventArgs args)
            {
                SelectedLayer.SetValue(args.SelectedLayer);
                SelectedLayerOption.SetValue(args.SelectedLayerOption);
                // SelectedBank is filled from SelectedSoftKeyBank; the two names differ.
                SelectedBank.SetValue(args.SelectedSoftKeyBank);
                // Verbose ranks below the Information level that s_trace is created with.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"Received update {args}.");
            }
            else
            {
                // A null argument fails the type test and lands here, where calling GetType throws
                // NullReferenceException.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Received invalid type {valueEventArgs.GetType()}.");
            }
        }
        
        /// <summary>
        /// Static, so every instance shares this one trace source, named after the class.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UfPageSelectionViewModel), System.Diagnostics.SourceLevels.Information);
    }
}
