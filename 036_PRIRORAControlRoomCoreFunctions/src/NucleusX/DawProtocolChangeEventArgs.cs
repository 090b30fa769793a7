using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	/// <summary>
	/// Event Args to notify changes to the DAW for a Nucleus X
	/// </summary>
	public class DawProtocolChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of DawProtocolChangeEventArgs
		/// </summary>
		/// <param name="dawRegular">regular number for Nucleus X</param>
		/// <param name="dawPort">port number for Nucleus X</param>
		/// <param name="dawProtocolType">DAW protocol</param>
		public DawProtocolChangeEventArgs(int dawRegular, int dawPort, DawType dawProtocolType)
		{
			// Raised once per port whose protocol really changed. Setting a port to the protocol
			// it already has raises nothing.
			DawRegular = dawRegular;
			// DawProtocolMapper fills this with the first virtual MIDI port of the layer range,
			// not the layer number.
			DawPort = dawPort;
			// This is the new protocol. The previous one is not carried.
			DawProtocolType = dawProtocolType;
		}

		/// <summary>
		/// Nucleus X regular number
		/// </summary>
		public int DawRegular { get; }

		/// <summary>
		/// Port number for Nucleus X
		/// </summary>
		public int DawPort { get; }

		/// <summary>
		/// DAW protocol
		/// </summary>
		public DawType DawProtocolType { get; }
	}
}
