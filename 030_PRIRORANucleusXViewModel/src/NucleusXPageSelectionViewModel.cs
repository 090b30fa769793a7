/*
 * Receives page-selection updates and mirrors them into three properties: selected layer, layer
 * option and soft-key bank. The class is itself an assigner control, and it overrides
 * HandleDisplay to take incoming values. Values of the matching type are copied and traced; any
 * other type is traced as an error.
 */
using System.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;

namespace PRIRORA.NucleusXViewModel
{
  public class NucleusXPageSelectionViewModel : LgxAssignerControlViewModel
  {
    /// <summary>
    /// Static, so one trace source is shared by every instance.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NucleusXPageSelectionViewModel), SourceLevels.Information);

    private LgxProperty<int> SelectedLayer { get; }
    private LgxProperty<LayerOption> SelectedLayerOption { get; }
    private LgxProperty<int> SelectedSoftKeyBank { get; }

    public NucleusXPageSelectionViewModel()
    {
      AddProperty(SelectedLayer = new LgxProperty<int>(), "SelectedLayer");
      AddProperty(SelectedLayerOption = new LgxProperty<LayerOption>(), "SelectedLayerOption");
      AddProperty(SelectedSoftKeyBank = new LgxProperty<int>(), "SelectedSoftKeyBank");
    }

    protected override void HandleDisplay(ValueEventArgs valueEventArgs)
    {
      if (valueEventArgs is NucleusXPageSelectionValueEventArgs nucleusXPageSelectionValueEventArgs)
      {
        SelectedLayer.SetValue(nucleusXPageSelectionValueEventArgs.SelectedLayer);
        SelectedLayerOption.SetValue(nucleusXPageSelectionValueEventArgs.SelectedLayerOption);
        SelectedSoftKeyBank.SetValue(nucleusXPageSelectionValueEventArgs.SelectedSoftKeyBank);
        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Received update {nucleusXPageSelectionValueEventArgs}.");
      }
      else
      {
        // The three properties keep their previous values on this path. A null argument also
        // reaches this branch and throws at GetType.
        s_trace.TraceEvent(TraceEventType.Error, 0, $"Received invalid type {valueEventArgs.GetType()}.");
      }
    }
  }

}
