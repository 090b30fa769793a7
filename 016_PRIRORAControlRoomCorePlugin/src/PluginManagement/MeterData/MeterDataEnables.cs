/*
 * Drives the per-plugin meter-data enable LEDs for one hosted plugin type, combining two sources
 * under one lock. Plugin-manager events add entries to m_currentPlugins when a plugin's functions
 * are created and remove them when it disconnects. The host's current-plugin list arrives through
 * a private control and is diffed against the previous list. Newly listed plugins get LedOn and
 * dropped ones get LedOff, but only plugins in m_currentPlugins receive an assignment; the rest
 * are traced as warnings.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement.MeterData
{
  //Responsible for turning the Plugin Controls in the PRIRORA Meter Plugin's "Plugins are Enabled" row...
  //Turning on for "Enabled Plugins" and off for plugins declared Disabled
  public class MeterDataEnables
  {
    /// <summary>
    /// Used to filter plugin-manager events down to regularities valid for this hosted plugin type.
    /// </summary>
    private PRIRORA.ControlRoomCore.Plugin.Layering.HostedPluginType m_hostedPlugintype;
    /// <summary>
    /// Guards both m_currentPlugins and m_currentPluginsList across plugin-manager events and
    /// display changes.
    /// </summary>
    readonly object m_lock = new object();
    /// <summary>
    /// Plugins whose functions exist; AssignPluginMeterDataEnable assigns controls only for these.
    /// </summary>
    readonly HashSet<RegularAndRegularity> m_currentPlugins = new HashSet<RegularAndRegularity>();
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterDataEnables", SourceLevels.Warning);

    /// <summary>
    /// Last display list received. It is the base for the next diff and sets the initial LED state
    /// of newly created plugins.
    /// </summary>
    List<LogitonixAssignerArgs.PluginInformation> m_currentPluginsList =
      new List<LogitonixAssignerArgs.PluginInformation>();

    public MeterDataEnables(PRIRORA.ControlRoomCore.Plugin.Layering.HostedPluginType pluginType)
    {
      m_hostedPlugintype = pluginType;

      // The function and control names include the plugin type, so each instance listens to its
      // own host list.
      var currentPluginList =
        new FunctionId(string.Format("CurrentDawHostRegularAndRegularityList.{0}", pluginType),
          AssignerRegularity.Host);

      var fnCurrentListCtrl = new EventAssignerControl(
        string.Format("MeterDataEnables.{0}.Ctrl", pluginType),
        AssignerRegularity.Host);

      fnCurrentListCtrl.DisplayChanged += CurrentPluginListDisplayChanged;

      // The handler is attached before this assignment, so a value delivered as a result of the
      // assignment already reaches it.
      Assigner.TheAssigner.AssignById(fnCurrentListCtrl.Id, currentPluginList);

      PluginManager.PluginInstanceFunctionsCreated += PluginManager_PluginInstanceFunctionsCreated;
      PluginManager.PluginInstanceDisconnecting += PluginManager_PluginInstanceDisconnecting;
    }

    /// <summary>
    /// Only drops the plugin from m_currentPlugins; m_currentPluginsList keeps it until the next
    /// display list.
    /// </summary>
    void PluginManager_PluginInstanceDisconnecting(object sender, PluginDisconnectingEventArgs e)
    {
      lock (m_lock)
      {
        if (PRIRORA.ControlRoomCore.Plugin.Layering.HostedPluginTypeEx.IsValidPluginRegularityForHostedPluginType(m_hostedPlugintype, e.Regularity))
        {
          m_currentPlugins.Remove(e.RegularAndRegularity);
        }
      }
    }

    void CurrentPluginListDisplayChanged(object sender, ValueEventArgs e)
    {
      // Manage the meter data enable button state
      var pluginInformationListValueEventArgs = e as LogitonixAssignerArgs.PluginInformationListValueEventArgs;
      // Other argument types are ignored.
      if (pluginInformationListValueEventArgs != null)
      {
        lock (m_lock)
        {
          List<LogitonixAssignerArgs.PluginInformation> currentPluginsList = pluginInformationListValueEventArgs.PluginInfoList.ToList();
          // Except compares by equality and yields each distinct new entry once; removed plugins
          // are turned off below.
          var differences = currentPluginsList.Except(m_currentPluginsList);

          if (differences.Any())
          {
            foreach (var pluginInformation in differences)
            {
              // Entries from Except are absent from the old list, so the enable flag here is
              // always true.
              AssignPluginMeterDataEnable(pluginInformation.PluginRegularity,
                pluginInformation.PluginRegular,
                !m_currentPluginsList.Contains(pluginInformation));
            }
          }

          // Plugins in the old list but not in the new one are turned off. For example, old {A,B}
          // and new {B,C} turn C on, A off and leave B untouched.
          foreach (var removedPlugin in m_currentPluginsList.Except(currentPluginsList))
          {
            AssignPluginMeterDataEnable(removedPlugin.PluginRegularity, removedPlugin.PluginRegular, false);
          }

          // Stored only after both passes, so each diff compares against the list from the
          // previous call.
          m_currentPluginsList = currentPluginsList;
        }
      }
    }

    /// <summary>
    /// Covers plugins whose functions are created either after or before the display list names
    /// them.
    /// </summary>
    void PluginManager_PluginInstanceFunctionsCreated(object sender, RegularityRegularValueEventArgs e)
    {
      // Manage the meter data enable button state
      lock (m_lock)
      {
        if (PRIRORA.ControlRoomCore.Plugin.Layering.HostedPluginTypeEx.IsValidPluginRegularityForHostedPluginType(m_hostedPlugintype, e.Regularity))
        {
          m_currentPlugins.Add(e.RegularAndRegularity);
          // A plugin's LED is on only if the last display list already names it.
          AssignPluginMeterDataEnable(e.Regularity, e.Regular,
            m_currentPluginsList.Any(p => p.PluginRegularity == e.Regularity && p.PluginRegular == e.Regular));
        }
      }
    }

    /// <summary>
    /// Both callers hold m_lock, which covers the m_currentPlugins lookup. The control id puts the
    /// plugin regular in its name and also carries the regularity and regular.
    /// </summary>
    void AssignPluginMeterDataEnable(AssignerRegularity pluginRegularity, int pluginRegular, bool enable)
    {
      if (m_currentPlugins.Contains(new RegularAndRegularity(pluginRegularity, pluginRegular)))
      {
        var cbMeterDataPluginEnableControlId =
          new ControlId(
            string.Format("PluginControls.PerPriroraMeterPlugin.MeterData.IsMeterDataEnabled[{0}]", pluginRegular),
            pluginRegularity,
            pluginRegular);

        Assigner.TheAssigner.AssignById(cbMeterDataPluginEnableControlId,
          enable ? GroupBuilder.LedOnId : GroupBuilder.LedOffId);
      }
      else
      {
        // Reached for listed plugins whose functions are not created yet or that have already
        // disconnected.
        s_trace.TraceEvent(TraceEventType.Warning,
          string.Format("AssignPluginMeterDataEnable: Could not find the plugin with {0} {1}", pluginRegularity,
          pluginRegular));
      }
    }
  }
}
