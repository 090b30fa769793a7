/*
 * Builds one DawType configuration function for each virtual MIDI port of each DAW layer, plus one
 * handshaking switch per DAW, and turns their values into port setups on the DAW control manager.
 * The singleton's constructor registers the terminal commands. Init builds the port functions,
 * links each layer's later ports to its first port as master, and then builds the handshaking
 * functions. ConfigurePortsFromInitValues, which needs Init to have run first, subscribes to both
 * kinds of change and configures every port once. After that, a change to a port's type
 * reconfigures that port, and a change to a DAW's handshaking switch reconfigures every port in
 * that DAW's range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.McuAdvanced;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	public class DawPortConfigurationFunction : EnumGenericFunction<DawType>
	{
		static readonly string[] s_legends = { "DwCf", "Daw Config" };
		
		public event EventHandler DawPortConfigurationChanged;
		
		public DawPortConfigurationFunction(
			string name,
			int regular,
			int index,
			DawType initValue) :
			base(
				EnumValueEventArgs<DawType>.GetEnumValueEventArgs(initValue))
		{
			SetFunctions(
				new EnumGenericAssignerFunction<DawType>(
					new FunctionId(
						name,
						AssignerRegularity.Port,
						regular,
						index),
					s_legends,
					this),
				new ConsoleStorageGenericStorage(
					this),
				new LinkToMasterSlaveGenericGrouping(
					this));
		}

		/// <summary>
		/// The DawType this function currently holds.
		/// </summary>
		public DawType CurrentConfigValue => CurrentEnumValue.EnumValue;

		/// <summary>
		/// Has an effect only when the grouping is the master/slave kind, which the constructor
		/// always sets up; any other grouping ignores the call.
		/// </summary>
		public void AddMaster(GenericFunction masterFunction)
		{
			if ( GenericGrouping is LinkToMasterSlaveGenericGrouping master )
			{
				master.AddMaster(masterFunction);
			}
		}

		/// <summary>
		/// Fires DawPortConfigurationChanged instead of driving hardware; the singleton's handler
		/// then configures the port itself.
		/// </summary>
		protected override void UpdateHardware()
		{
			DawPortConfigurationChanged?.Invoke(this, EventArgs.Empty);
		}
	}
	public class DawPortConfigurationFunctions : Singleton<DawPortConfigurationFunctions>
	{
		private const string DawPortConfigurationFunctionName = "DawPortConfiguredProtocol";

		public DawPortConfigurationFunctions() => BuildTermCmds();

		public void Init()
		{
			BuildFunctionsForAllPorts();
			LinkPortsToFirstMasterPortInLayers();
			BuildDisableHandshakingFunctions();
		}

		public void ConfigurePortsFromInitValues()
		{
			foreach (var function in m_allDisableHandshakeFunctions.Values)
			{
				function.DisableHandshakingChanged += OnDisableHandshakingChanged;
			}

			foreach (var function in m_allConfigFunctions.Values)
			{
				function.DawPortConfigurationChanged += OnDawPortConfigurationChanged;
				// The function's Regular is the virtual port number it was built for, so it serves
				// as the port key.
				int virtualPortNumber = function.GenericAssignerFunction.Regular;
				SetDawTypeAndHandshakingStatus(virtualPortNumber);
			}
		}

		public DawType GetPortConfigValueForPort(int port)
		{
			if (m_allConfigFunctions.TryGetValue(port, out var portConfigurationFunction))
			{
				return portConfigurationFunction.CurrentConfigValue;
			}

			// Ports that have no configuration function report NotUsed, which is also the initial
			// value of every built function.
			return DawType.NotUsed;
		}

		public void ConfigurePort(int port, DawType value)
		{
			if (m_allConfigFunctions.TryGetValue(port, out var portConfigurationFunction))
			{
				portConfigurationFunction.SetValue(EnumValueEventArgs<DawType>.GetEnumValueEventArgs(value));
			}
		}

		private void BuildFunctionsForAllPorts()
		{
			foreach (int daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
			{
				foreach (int port in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(daw))
				{
					// Add throws if the same port comes up twice, so the port ranges of different
					// layers must not overlap.
					m_allConfigFunctions.Add(port, BuildConfigFunction(DawPortConfigurationFunctionName, port));
					
					// A switch that shows whether this port's configuration is Hui; it is not kept
					// in a field.
					new EnumToSwitch<DawType>(
						"DawPortConfiguredProtocol",
						AssignerRegularity.Port,
						port,
						0,
						$"{DawPortConfigurationFunctionName}.IsHui",
						new string[] { "Hui", "Is HUI" },
						DawType.Hui,
						null,
						null,
						true,
						true);
				}
			}
		}

		private void BuildDisableHandshakingFunctions()
		{
			foreach (int daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
			{
				m_allDisableHandshakeFunctions.Add(daw, BuildDisableHandshakingFunction(daw));
			}
		}

		private void LinkPortsToFirstMasterPortInLayers()
		{
			foreach (int daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
			{
				var portsForLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(daw);
				// The first port in the layer's range becomes the master. First() throws if the
				// range is empty, and the indexer below throws for any port that
				// BuildFunctionsForAllPorts did not add.
				int masterPort = portsForLayer.First();
				var slavePorts = portsForLayer.Where(p => p != masterPort);

				foreach (int portSlave in slavePorts)
				{
					m_allConfigFunctions[portSlave].AddMaster(m_allConfigFunctions[masterPort]);
				}
			}
		}

		private DawPortConfigurationFunction BuildConfigFunction(string funcName, int port)
		{
			return new DawPortConfigurationFunction(funcName, port, 0, DawType.NotUsed);
		}

		private DisableHandshakingFunction BuildDisableHandshakingFunction(int daw)
		{
			BoolValueEventArgs initValue = BoolValueEventArgs.True;
			// Handshaking starts disabled, since the initial value passed here is True.
			return new DisableHandshakingFunction("DisableHandshaking", AssignerRegularity.Daw, daw, 0, new[] { "DsHa", "Disable Handshaking" }, LayerOption.DawHardware, initValue);
		}

		/// <summary>
		/// The DAW number is the function's Regular; every virtual port mapped to that layer is
		/// configured again with the new handshaking state.
		/// </summary>
		private void OnDisableHandshakingChanged(object sender, EventArgs e)
		{
			if (sender is DisableHandshakingFunction function)
			{
				int daw = function.GenericAssignerFunction.Regular;

				foreach (int virtualPortNumber in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(daw))
				{
					SetDawTypeAndHandshakingStatus(virtualPortNumber);
				}
			}
		}

		private void OnDawPortConfigurationChanged(object sender, EventArgs e)
		{
			if (sender is DawPortConfigurationFunction function)
			{
				int virtualPortNumber = function.GenericAssignerFunction.Regular;
				SetDawTypeAndHandshakingStatus(virtualPortNumber);
			}
		}

		private void SetDawTypeAndHandshakingStatus(int port)
		{
			if (m_allConfigFunctions.TryGetValue(port, out var configFunction))
			{
				int daw = GetControlledDawForPort(port);
				DawType dawType = configFunction.CurrentConfigValue;
				// Handshaking is on unless an MCU-based port's DAW has disabled it: for an
				// MCU-based type with disabling set, the call passes false; for a non-MCU type, or
				// for a DAW with no handshaking function, the null result becomes true.
				ControlRoomDawControlManager.TheControlRoomDawControlManager.ConfigurePortForDawType(port, dawType, GetHandshakingStatusForDaw(daw, dawType) ?? true);
			}
		}

		private int GetControlledDawForPort(int port)
		{
			return LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(port);
		}

		/// <summary>
		/// Returns null for a type that is not MCU-based, or when no handshaking function exists
		/// for the DAW, so that the caller can fall back to a default.
		/// </summary>
		private bool? GetHandshakingStatusForDaw(int daw, DawType dawType)
		{
			if (dawType.IsMcuProtocolBased() && m_allDisableHandshakeFunctions.TryGetValue(daw, out var disableHandshakingFunction))
			{
				return !disableHandshakingFunction.IsHandshakingDisabled;
			}

			return null;
		}

		private void BuildTermCmds()
		{
			new DawPortConfigurationTermCmds(this);
		}

		/// <summary>
		/// Configuration functions keyed by virtual port number; filled only by Init.
		/// </summary>
		private readonly Dictionary<int, DawPortConfigurationFunction> m_allConfigFunctions = new Dictionary<int, DawPortConfigurationFunction>();
		/// <summary>
		/// Handshaking functions keyed by DAW number; filled by Init after the port functions.
		/// </summary>
		private readonly Dictionary<int, DisableHandshakingFunction> m_allDisableHandshakeFunctions = new Dictionary<int, DisableHandshakingFunction>();
	}
}
