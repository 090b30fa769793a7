/*
 * Holds one key event argument together with four selection functions: a core-side and a
 * plugin-side instance of both the plugin selection type and the DAW track selection type. Every
 * value is set once in the constructor and can only be read afterwards.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
  public class CachedSelectionFunctions
  {
    public CachedSelectionFunctions(RegularityRegularValueEventArgs info, SelectedPluginFunction coreSelFunc, SelectedPluginFunction pluginSelFunc, SelectedDawTrackFunction coreDawSelFunc, SelectedDawTrackFunction pluginDawSelFunc)
    {
      KeyInfo = info;
      CoreSideSelectedFunc = coreSelFunc;
      PluginSideSelectedFunc = pluginSelFunc;
      CoreSideDawTrackSelectedFunc = coreDawSelFunc;
      PluginSideDawTrackSelectedFunc = pluginDawSelFunc;
    }

    public RegularityRegularValueEventArgs KeyInfo { get; }
    public SelectedPluginFunction CoreSideSelectedFunc { get; }
    public SelectedPluginFunction PluginSideSelectedFunc { get; }
    public SelectedDawTrackFunction CoreSideDawTrackSelectedFunc { get; }
    public SelectedDawTrackFunction PluginSideDawTrackSelectedFunc { get; }
  }
}
