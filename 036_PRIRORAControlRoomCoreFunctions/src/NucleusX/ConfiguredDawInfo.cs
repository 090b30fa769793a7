using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	/// <summary>
	/// Info about DAW setup for a Nucleus X regular
	/// </summary>
	public class ConfiguredDawInfo
	{
		/// <summary>
		/// Creates a new instance of ConfiguredDawInfo
		/// </summary>
		/// <param name="daw">Nucleus X regular</param>
		/// <param name="ports">porst for these settings</param>
		/// <param name="protocol">DAW protocol for these settings</param>
		public ConfiguredDawInfo(int daw, List<int> ports, DawType protocol)
		{
			// The regular number doubles as the key under which DawProtocolMapper stores this
			// info.
			DawRegular = daw;
			// The list is stored as passed, not copied. Changes the caller makes later show
			// through DawPortNumbers.
			DawPortNumbers = ports;
			// Instances are replaced, never modified, when the protocol changes.
			DawProtocol = protocol;
		}

		/// <summary>
		/// Nucleus X regular number
		/// </summary>
		public int DawRegular { get; }
		/// <summary>
		/// Nucleus X port numbers
		/// </summary>
		public IReadOnlyList<int> DawPortNumbers { get; }
		/// <summary>
		/// Daw Protocol that is configured
		/// </summary>
		public DawType DawProtocol { get; }
	}
}
