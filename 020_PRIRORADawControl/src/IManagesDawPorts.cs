using System.Collections.Generic;
using PRIRORA.DawControl.MCU;

namespace PRIRORA.DawControl
{
	/// <summary>
	/// Defines methods that allow the user to manage how messages that would normally bypass the notion of per-port destinations (e.g. transport) are sent to the DAW.
	/// </summary>
	public interface IManagesDawPorts
	{
		/// <summary>
		/// Gets all ports on same DAW as supplied port.
		/// </summary>
		IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);

		/// <summary>
		/// Gets the callback action handler for the supplied port.
		/// </summary>
		CallbackDawActionHandler GetCallbackDawActionHandler(int portNum);
	}
}
