using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	/// <summary>
	/// Maps DAW protocol to MIDI Virtual Ports
	/// </summary>
	public class DawProtocolMapper
	{
		/// <summary>
		/// Keyed by the first virtual MIDI port of each DAW layer, used to detect real protocol
		/// changes.
		/// </summary>
		private readonly Dictionary<int, DawType> m_portRegularsToDawTypes = new Dictionary<int, DawType>();
		/// <summary>
		/// Keyed by DAW layer regular. Each entry lists only that layer's first port.
		/// </summary>
		private readonly Dictionary<int, ConfiguredDawInfo> m_dawInformation = new Dictionary<int, ConfiguredDawInfo>();

		/// <summary>
		/// Creates a new instance of the DAW protocol mapper
		/// </summary>
		/// <param name="controlName">ID of the control for naming</param>
		public DawProtocolMapper(string controlName)
		{
			// Every DAW layer starts at NoDaw until its control reports a value.
			CreateDawPortConfigControls(controlName);
		}

		/// <summary>
		/// Notifies about changes to DAW protocol of the ports
		/// </summary>
		public event EventHandler<DawProtocolChangeEventArgs> DawProtocolChanged;

		/// <summary>
		/// Get the DAW type for Nucleus X
		/// </summary>
		/// <param name="daw">regular of the Nucleus X</param>
		/// <returns>the DAW type</returns>
		public DawType GetDawTypeForDaw(int daw)
		{
			// Unknown regulars fall back to NoDaw rather than throwing.
			if (m_dawInformation.TryGetValue(daw, out var info))
			{
				return info.DawProtocol;
			}
			return DawType.NoDaw;
		}

		private void CreateDawPortConfigControls(string controlName)
		{
			// Add throws on duplicates, so ports must differ per layer regular.
			foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawLayer))
			{
				var ports = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(regular);
				int port = ports.First;
				// The port goes in the control's Regular slot and the layer regular in its Index.
				// The change handler reads them back in that order.
				var ctrl = new EventAssignerControl(controlName, AssignerRegularity.DawPortConfiguredProtocol, port, regular);
				ctrl.DisplayChanged += PortConfigCtrlOnDisplayChanged;
				m_portRegularsToDawTypes.Add(port, DawType.NoDaw);
				m_dawInformation.Add(regular, new ConfiguredDawInfo(regular, new List<int> { port }, DawType.NoDaw));
				Assigner.TheAssigner.AssignById(ctrl.Id, new FunctionId("DawPortConfiguredProtocol", AssignerRegularity.DawPortConfiguredProtocol, ports.First, 0));
			}
		}

		private void PortConfigCtrlOnDisplayChanged(object sender, ValueEventArgs e)
		{
			if (sender is EventAssignerControl ctrl)
			{
				if (e is EnumValueEventArgs<DawType> evtArgs)
				{
					int port = ctrl.Regular;
					int dawRegular = ctrl.Index;
					var newProtocol = evtArgs.EnumValue;
					// The indexer throws if a control reports a port that was not registered here.
					if (m_portRegularsToDawTypes[port] != newProtocol)
					{
						m_portRegularsToDawTypes[port] = newProtocol;
						m_dawInformation[dawRegular] = new ConfiguredDawInfo(dawRegular, new List<int> { port }, newProtocol);
						DawProtocolChanged?.Invoke(this, new DawProtocolChangeEventArgs(dawRegular, ctrl.Regular, newProtocol));
					}
				}
			}
		}
	}
}
