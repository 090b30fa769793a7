/*
 * Base view model for a single plugin, holding its plugin type as an enum control and offering a
 * console dump of its child controls. Subclasses pass their type to the protected constructor,
 * extend LoadInScope to build their own control ids, and can call PrintAllVmPathsAndValues to
 * print the path and current value of each int, switch/LED, real and meter-configuration child.
 */
using System;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
  public class PluginViewModel : LgxViewModel.LgxViewModel
  {
    public LgxEnumAssignerControlViewModel<AssignerRegularity> PluginType { get; }

    /// <summary>
    /// The constructor is protected, so only subclasses can create this view model.
    /// </summary>
    protected PluginViewModel(AssignerRegularity pluginType = AssignerRegularity.NotSet)
    {
      // PluginType starts as the subclass's plugin type, NotSet when none is given.
      AddChildViewModel(PluginType = new LgxEnumAssignerControlViewModel<AssignerRegularity>(pluginType), nameof(PluginType));
    }

    // Moved out of constructor, as uses virtual method.
    public virtual void LoadInScope(ControlIdBuilder scope)
    {
      // An override that does not call this base method leaves PluginType without a control id
      // from this scope.
      PluginType.BuildAssignerControl(scope, nameof(PluginType));
    }

    /// <summary>
    /// Output comes from four passes grouped by type, not in tree order. All int controls print
    /// before any switch, then reals, then meter configurations. Each line has the form "path
    /// [value]".
    /// </summary>
    public virtual void PrintAllVmPathsAndValues()
    {
      foreach (var aVm in GetViewModelsOfType(typeof(LgxIntAssignerControlViewModel)))
      {
        var lgxIntAssignerControlViewModel = aVm as LgxIntAssignerControlViewModel;

        // The search was by this exact type, so the cast is expected to succeed. The assert guards
        // the dereference below.
        PriroraAssert.Assert(lgxIntAssignerControlViewModel != null, "lgxIntAssignerControlViewModel is null");

        Console.WriteLine($"{lgxIntAssignerControlViewModel.PathToHere.Path} [{lgxIntAssignerControlViewModel.IntValue.GetValue()}]");
      }

      foreach (var aVm in GetViewModelsOfType(typeof(LgxSwitchLedAssignerControlViewModel)))
      {
        var lgxSwitchLedAssignerControlViewModel = aVm as LgxSwitchLedAssignerControlViewModel;

        PriroraAssert.Assert(lgxSwitchLedAssignerControlViewModel != null, "lgxSwitchLedAssignerControlViewModel is null");

        Console.WriteLine($"{lgxSwitchLedAssignerControlViewModel.PathToHere.Path} [{lgxSwitchLedAssignerControlViewModel.BoolLedState.GetValue()}]");
      }

      foreach (var aVm in GetViewModelsOfType(typeof(LgxRealAssignerControlViewModel)))
      {
        var lgxRealAssignerControlViewModel = aVm as LgxRealAssignerControlViewModel;

        PriroraAssert.Assert(lgxRealAssignerControlViewModel != null, "lgxRealAssignerControlViewModel is null");

        // For real controls, the printed value is Value.InputValue.
        Console.WriteLine($"{lgxRealAssignerControlViewModel.PathToHere.Path} [{lgxRealAssignerControlViewModel.Value.InputValue.GetValue()}]");
      }

      foreach (var aVm in GetViewModelsOfType(typeof(MeterConfigurationViewModel<ControlRoomCore.Plugin.Protobuf.ChannelStripMeterType>)))
      {
        var meterConfigurationViewModel = aVm as MeterConfigurationViewModel<ControlRoomCore.Plugin.Protobuf.ChannelStripMeterType>;

        PriroraAssert.Assert(meterConfigurationViewModel != null, "meterConfigurationViewModel is null");

        // Meter configurations print two bracketed fields, MeterDataType and NumEnabledValues,
        // instead of a single value.
        Console.WriteLine($"{meterConfigurationViewModel.PathToHere.Path} [MeterDataType: {meterConfigurationViewModel.MeterDataType.GetValue()}] [NumEnabledValues: {meterConfigurationViewModel.NumEnabledValues.GetValue()}]");
      }
    }
  }
}
