/*
 * Keeps a register of per-port DAW transport function ids, a base class for per-port DAW function
 * blocks, and a builder of transport-master wrappers. Transport ids are added to the
 * DawTransportFunctionsRegister singleton. TransportMasterWrapperFunctions.BuildFunctions then
 * reads a snapshot of those ids and, for each one, makes forwarding functions whose target is
 * picked by the value of a transport-master layer function. Ids registered after BuildFunctions
 * runs get no wrapper. PerPortDawAssignerFunctionBlock registers each block with the control
 * manager by port and keeps the functions stored through it, so they can be reset together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.Utils;

namespace PRIRORA.ControlRoomCore.Daw
{
  public class DawTransportFunctionsRegister : Singleton<DawTransportFunctionsRegister>
  {
    private readonly HashSet<FunctionId> m_transportFunctionIds = new HashSet<FunctionId>();

    public IReadOnlyList<FunctionId> TransportFunctionIds
    {
      // Each call returns a new list copied from the set, so later registrations do not change a
      // list already handed out. Order follows the HashSet and is not defined.
      get { return m_transportFunctionIds.ToList(); }
    }

    /// <summary>
    /// A duplicate is rejected by assertion and leaves the set unchanged. FunctionId equality
    /// decides what counts as a duplicate.
    /// </summary>
    public void RegisterTransportFunctionId(FunctionId transportFunctionId)
    {
      if (!m_transportFunctionIds.Contains(transportFunctionId))
      {
        m_transportFunctionIds.Add(transportFunctionId);
      }
      else
      {
        PriroraAssert.Fail("RegisterTransportFunctionId Cannot register a transport function twice");
      }
    }
  }

  public abstract class PerPortDawAssignerFunctionBlock
  {
    /// <summary>
    /// The block registers itself with the manager here, before any subclass constructor body runs.
    /// The manager therefore holds the block while the subclass is still setting up its functions.
    /// </summary>
    protected PerPortDawAssignerFunctionBlock(int portNumber)
    {
      m_portNumber = portNumber;
      ControlRoomDawControlManager.TheControlRoomDawControlManager.RegisterDawFunctionBlock(portNumber, this);
    }

    /// <summary>
    /// Logs the addition, keeps the function for ResetAllDawFunctionsToDefault, and gives it a base
    /// colour. Leaving baseColour at None yields StaticWhite.
    /// </summary>
    protected virtual void
      StoreAssignerFunction(DawAssignerFunction assignerFunction, LedColourType baseColour = LedColourType.None)
    {
      s_trace.TraceEvent(TraceEventType.Information, 0,
        string.Format("Adding function {0} for {1}", assignerFunction.Id, m_portNumber));
      m_allFunctions.Add(assignerFunction);
      assignerFunction.SetBaseColour(baseColour == LedColourType.None
        ? LedColourType.StaticWhite
        : baseColour, true);
    }

    /// <summary>
    /// Only reaches functions that were added through StoreAssignerFunction.
    /// </summary>
    public void ResetAllDawFunctionsToDefault()
    {
      foreach (DawAssignerFunction dawFunction in m_allFunctions)
      {
        dawFunction.ResetToDefaultValue();
      }
    }

    // Cached trace source.
    protected static readonly SeverityTraceSource s_trace =
      new SeverityTraceSource("PerPortDawAssignerFunctionBlock", SourceLevels.Warning);

    private readonly List<DawAssignerFunction> m_allFunctions = new List<DawAssignerFunction>();

    private readonly int m_portNumber;
  }

  public class TransportMasterWrapperFunctions
  {
    private readonly AssignerRegularity m_layerRegularity;
    private readonly FunctionId m_transportMasterLayerId;
    private readonly string m_transportFuncPrefix;
    /// <summary>
    /// Ids of port-within-layer functions already built by this instance. Per-port ids at the same
    /// position in different layers map to one such id, and this set stops it being created twice.
    /// </summary>
    private readonly HashSet<FunctionId> m_transportMasterPortFunctionIds = new HashSet<FunctionId>();

    private TransportMasterWrapperFunctions(AssignerRegularity layerRegularity, string transportFuncPrefix, FunctionId transportMasterLayerFuncId)
    {
      m_layerRegularity = layerRegularity;
      m_transportFuncPrefix = transportFuncPrefix;
      m_transportMasterLayerId = transportMasterLayerFuncId;
      BuildAllTransportMasterWrapperFunctions();
    }

    /// <summary>
    /// The constructor does all the work, so the instance is discarded. Each call builds a fresh
    /// set of wrappers, and the duplicate check applies only within one call.
    /// </summary>
    public static void BuildFunctions(AssignerRegularity layerRegularity, string transportFuncPrefix,
      FunctionId transportMasterLayerFuncId)
    {
      new TransportMasterWrapperFunctions(layerRegularity, transportFuncPrefix, transportMasterLayerFuncId);
    }

    private void BuildAllTransportMasterWrapperFunctions()
    {
      foreach (FunctionId perPortTransportFunctionId in Singleton<DawTransportFunctionsRegister>.Instance.TransportFunctionIds)
      {
        CreateTransportMasterLayerWrapper(perPortTransportFunctionId, m_transportMasterLayerId, m_layerRegularity, m_transportFuncPrefix);
      }
    }

    /// <summary>
    /// Builds up to two forwarding functions per per-port id. The first is a shared
    /// port-within-layer function whose selector picks, by the master layer's value, the port at
    /// the same position in a layer. The second is a public wrapper, named prefix plus "." plus the
    /// id's name, at the port's own regular. It picks the per-port function itself when the master
    /// value is 0 and the port-within-layer function otherwise.
    /// </summary>
    private void CreateTransportMasterLayerWrapper(FunctionId perPortTransportFunctionId, 
      FunctionId transportMasterLayerFuncId, AssignerRegularity layerRegularity, string funcPrefix)
    {
      // Works out the port's 1-based position within its layer. For example, with 4 ports per DAW,
      // port 6 is in layer 2, whose range starts at 5, so portWithinLayer is 2.
      int portRegular = perPortTransportFunctionId.Regular;
      int layerForPort = LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(portRegular);
      int portWithinLayer = 1 + portRegular - LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layerForPort).First();

      // First create the function for port within layer.
      var portWithinLayerFuncId = new FunctionId(funcPrefix + "ForPortWithinLayer." + perPortTransportFunctionId.Name,
        perPortTransportFunctionId.Regularity, portWithinLayer, perPortTransportFunctionId.Index);
      // Per-port ids at the same position in every layer share this id, so it is built only for
      // the first of them.
      if (!m_transportMasterPortFunctionIds.Contains(portWithinLayerFuncId))
      {
        // PortWithinLayerTransportFuncs
        FunctionId[] masterXToPortFuncIds =
          new[] {Assigner.TheAssigner.NoFunction.Id}
            .Concat(AssignerRegularityHelper.AllRegulars(layerRegularity).Select(
              curLayer => new FunctionId(perPortTransportFunctionId.Name, perPortTransportFunctionId.Regularity,
                LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(curLayer, layerRegularity)
                  .First() + portWithinLayer - 1, perPortTransportFunctionId.Index)))
            .ToArray();

        new FunctionForwardingAssignerFunction<RealValueEventArgs>(
          portWithinLayerFuncId,
          transportMasterLayerFuncId, 
          selectorFunctionLocation:AssignerFunctionLocation.RotaryButton,
          valueEventArgsToIndex: curValueArgs => curValueArgs.RealValueAsInt == 0
            ? 0
            : curValueArgs.RealValueAsInt - AssignerRegularityHelper.Min(layerRegularity) + 1,
          switchedFunctionsLocation:AssignerFunctionLocation.RotaryButton,
          switchedFunctionsIds: masterXToPortFuncIds
        );

        m_transportMasterPortFunctionIds.Add(portWithinLayerFuncId);
      }

      // Now public wrapper for port.
      new FunctionForwardingAssignerFunction<RealValueEventArgs>(
        new FunctionId(funcPrefix + "." + perPortTransportFunctionId.Name, perPortTransportFunctionId.Regularity,
          perPortTransportFunctionId.Regular, perPortTransportFunctionId.Index),
        transportMasterLayerFuncId, 
        selectorFunctionLocation:AssignerFunctionLocation.RotaryButton,
        valueEventArgsToIndex: curValueArgs => curValueArgs.RealValueAsInt == 0 ? 0 : 1,
        switchedFunctionsLocation:AssignerFunctionLocation.RotaryButton,
        switchedFunctionsIds: new[]
        {
          perPortTransportFunctionId, 
          portWithinLayerFuncId
        }
      );
    }
  }
}
