/*
 * Builds assigner helper functions in two scopes. The global set (readonly names, a toggle and two
 * forwarding functions) is built once per instance. An invert switch is built once for each
 * distinct plugin regularity and regular pair, with the kind of switch chosen by the hosted plugin
 * type. Both entry points decide under one lock whether work is still needed, then construct the
 * functions outside the lock. The constructed objects are discarded at once, so any effect comes
 * from their constructors.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;


namespace PRIRORA.ControlRoomCore.AssignerConfig
{
  public class SharedTileGroupPluginHelperFunctions : Singleton<SharedTileGroupPluginHelperFunctions>
  {
    /// <summary>
    /// Writes at Warning level; the only message sent through it is the error for a plugin type
    /// that has no builder.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof( SharedTileGroupPluginHelperFunctions ), SourceLevels.Warning);
    /// <summary>
    /// Legend texts handed to the channel strip invert switch.
    /// </summary>
    private static readonly string[] s_chanStripInLegends = { "Chan Strip", "ChannelStrip", "Channel Strip" };
    private static readonly string[] s_busCompInLegends = { "Bus Comp" };

    /// <summary>
    /// Set under m_dataLock the first time the global build is claimed and never reset.
    /// </summary>
    private bool m_globalHelpersBuilt = false;
    /// <summary>
    /// Pairs already handled by EnsureSharedHelperFunctionsBuilt. This includes pairs whose plugin
    /// type had no builder, so those are not retried.
    /// </summary>
    private readonly HashSet<RegularAndRegularity> m_allProcessedPluginRegularityRegulars = new HashSet<RegularAndRegularity>();
    private readonly object m_dataLock = new object();

    public void EnsureGlobalSharedHelperFunctionsBuilt()
    {
      bool shouldBuild;
      lock(m_dataLock)
      {
        // The flag is claimed before building. A concurrent second caller therefore gets false and
        // returns at once, possibly before the first caller has finished constructing the
        // functions.
        shouldBuild = !m_globalHelpersBuilt;
        m_globalHelpersBuilt = true;
      }

      if (shouldBuild)
      {
        // Every global function uses LegacySingular with both indices zero.
        new ReadonlyEnumAssignerFunction<TileScreenSaverState>( "TileScreenSaverStateOff", AssignerRegularity.LegacySingular, 0, 0, TileScreenSaverState.Off, null );

        new ReadonlyStringAssignerFunction( "LcdChannelStrip2Name",    AssignerRegularity.LegacySingular, 0, 0, "CS 2", new[] { "CS 2" } );
        new ReadonlyStringAssignerFunction( "Lcd4kBName",              AssignerRegularity.LegacySingular, 0, 0, "4K B", new[] { "4K B" } );
        new ReadonlyStringAssignerFunction( "Lcd4kEName",              AssignerRegularity.LegacySingular, 0, 0, "4K E", new[] { "4K E" } );
        new ReadonlyStringAssignerFunction( "LcdUnknownChanStripName", AssignerRegularity.LegacySingular, 0, 0, "????", new[] { "????" } );

        new ToggleSwitchFunction("SelectChanStripInputMeter", AssignerRegularity.LegacySingular, 0, 0, new[] { "SelI", "Select Chan Strip Input Meter" }, true);

        // The lambda maps an LED state to 1 when On and 0 otherwise. The PluginMixer and MidiCc
        // blocks differ only in their id prefix.
        new FunctionForwardingAssignerFunction<LedValueEventArgs>(new FunctionId("PluginMixer.JogWheelOrNavMode", AssignerRegularity.LegacySingular, 0, 0),
                                                                  new FunctionId("PluginMixer.TcScrub", AssignerRegularity.LegacySingular, 0, 0),
                                                                  ledValue => ledValue.LedStatus == LedStatus.On ? 1 : 0,
                                                                  new[] { new FunctionId("PluginMixer.NavModeEncoder", AssignerRegularity.LegacySingular, 0, 0),
                                                                          new FunctionId("PluginMixer.JogWheel", AssignerRegularity.LegacySingular, 0, 0) });
        new FunctionForwardingAssignerFunction<LedValueEventArgs>(new FunctionId("MidiCc.JogWheelOrNavMode", AssignerRegularity.LegacySingular, 0, 0),
                                                                  new FunctionId("MidiCc.TcScrub", AssignerRegularity.LegacySingular, 0, 0),
                                                                  ledValue => ledValue.LedStatus == LedStatus.On ? 1 : 0,
                                                                  new[] { new FunctionId("MidiCc.NavModeEncoder", AssignerRegularity.LegacySingular, 0, 0),
                                                                          new FunctionId("MidiCc.JogWheel", AssignerRegularity.LegacySingular, 0, 0) });
      }
    }

    public void EnsureSharedHelperFunctionsBuilt(AssignerRegularity pluginRegularity,
                                                 int pluginRegular)
    {
      bool shouldBuild;
      lock(m_dataLock)
      {
        // HashSet.Add returns true only the first time an equal pair is added. Each pair is
        // therefore built once, even with repeated or concurrent calls.
        shouldBuild = m_allProcessedPluginRegularityRegulars.Add(new RegularAndRegularity( pluginRegularity, pluginRegular ));
      }

      if (shouldBuild)
      {
        HostedPluginType hostedPluginType = HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(pluginRegularity);
        switch(hostedPluginType)
        {
        case HostedPluginType.ChannelStrip:
          BuildSharedChannelStripHelperFunctions(pluginRegularity, pluginRegular);
          break;

        case HostedPluginType.BusCompressor:
          BuildSharedBusCompHelperFunctions(pluginRegularity, pluginRegular);
          break;

        default:
          // The pair stays recorded, so later calls for it neither log nor build anything.
          s_trace.TraceEvent(TraceEventType.Error, "EnsureSharedHelperFunctionsBuilt doesn't know how to build helper functions for {0}/{1}", pluginRegularity, hostedPluginType);
          break;
        }
      }
    }

    /// <summary>
    /// Creates the channel strip bypass switch, named "Bypass" with "ChanStripIn", for the given
    /// regularity and regular, using index zero.
    /// </summary>
    private void BuildSharedChannelStripHelperFunctions( AssignerRegularity regularity,
                                                         int regular )
    {
      new InvertSwitch( "Bypass", regularity, regular, 0, "ChanStripIn", s_chanStripInLegends, true );
    }

    /// <summary>
    /// Same pattern as the channel strip builder, but with the compressor's "CompBypass" and
    /// "CompIn" names and its own legends.
    /// </summary>
    private void BuildSharedBusCompHelperFunctions( AssignerRegularity regularity,
                                                    int regular )
    {
      new InvertSwitch( "CompBypass", regularity, regular, 0, "CompIn", s_busCompInLegends, true );
    }
  }
}
