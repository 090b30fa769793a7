/*
 * Each per-DAW channel on one port gets a send-only control bound to that channel's "AutoSw"
 * function, stored by channel regular. SetSwitchState sends a press for on and a release for off
 * to the matching control. Channels not on this port are ignored.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode
{
/// <summary>
/// Responsible for setting automation switch state per channel on a port.
/// </summary>
public class AutomationStateSetters
{
	public AutomationStateSetters(int portRegular)
	{
		m_portRegular = portRegular;

		foreach (int chan in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular))
		{
			var control = new SendOnlyAssignerControl("HuiAutoStateSetter", AssignerRegularity.DawChannel, chan);
			// Dictionary.Add throws if the same channel regular appears twice in the list for a
			// port.
			m_switchControls.Add(chan, control);

			TheAssigner.AssignById(control.Id,
			                       new FunctionId("AutoSw",
			                                      AssignerRegularity.DawChannel,
			                                      chan));
		}
	}


	public void SetSwitchState(int chan, bool switchIsOn)
	{
		// A channel from another port has no entry here, so the call does nothing instead of
		// throwing.
		if (m_switchControls.ContainsKey(chan))
		{
			m_switchControls[chan].Send(switchIsOn ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
		}
	}

	private readonly int m_portRegular;
	private readonly Dictionary<int, SendOnlyAssignerControl> m_switchControls = new Dictionary<int, SendOnlyAssignerControl>();
}
}
