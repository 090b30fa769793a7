/*
 * Registers named switch actions that send press, release, on, off and pre-press events to the
 * assigner control. A flag records whether a press or pre-press was sent without a release after
 * it. When the assigner control reports a change in process disconnect, a release is sent if that
 * flag is set.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
	public class LgxSwitchLedAssignerControlViewModel : LgxLedAssignerControlViewModel
	{
		private bool m_lastSentPressOrPrepress;

		public LgxSwitchLedAssignerControlViewModel()
		{
			// Registered by name so that RegisterElements can publish each action as a callable
			// method.
			AddAction(SendPressRelease, nameof(SendPressRelease));
			AddAction(SendPressOnly, nameof(SendPressOnly));
			AddAction(SendOn, nameof(SendOn));
			AddAction(SendOff, nameof(SendOff));
			AddAction(SendRelease, nameof(SendRelease));
			AddAction(SendPrePress, nameof(SendPrePress));
		}

		/// <summary>
		/// The flag is true only between the paired Press and Release sends.
		/// </summary>
		public void SendPressRelease()
		{
			if (EventAssignerControl != null)
			{
				m_lastSentPressOrPrepress = true;
				EventAssignerControl.Send(SwitchValueEventArgs.Press);
				EventAssignerControl.Send(SwitchValueEventArgs.Release);
				m_lastSentPressOrPrepress = false;
			}
		}

		public void SendPressOnly()
		{
			if (EventAssignerControl != null)
			{
				m_lastSentPressOrPrepress = true;
				EventAssignerControl.Send(SwitchValueEventArgs.Press);
			}
		}

		public void SendOn()
		{
			if (EventAssignerControl != null)
			{
				EventAssignerControl.Send(SwitchValueEventArgs.On);
				EventAssignerControl.Send(SwitchValueEventArgs.Release);
				m_lastSentPressOrPrepress = false;
			}
		}

		public void SendOff()
		{
			if (EventAssignerControl != null)
			{
				EventAssignerControl.Send(SwitchValueEventArgs.Off);
				EventAssignerControl.Send(SwitchValueEventArgs.Release);
				m_lastSentPressOrPrepress = false;
			}
		}

		public void SendRelease()
		{
			if (EventAssignerControl != null)
			{
				EventAssignerControl.Send(SwitchValueEventArgs.Release);
				m_lastSentPressOrPrepress = false;
			}
		}

		public void SendPrePress()
		{
			if (EventAssignerControl != null)
			{
				EventAssignerControl.Send(SwitchValueEventArgs.PrePress);
				m_lastSentPressOrPrepress = true;
			}
		}

		/// <summary>
		/// Subscribes before the base handler runs.
		/// </summary>
		protected override void OnHandleAssignerControlBuilt()
		{
			EventAssignerControl.ProcessDisconnectChanged += OnProcessDisconnectChanged;
			base.OnHandleAssignerControlBuilt();
		}

		private void OnProcessDisconnectChanged(object sender, EventArgs eventArgs)
		{
			// For example, SendPressOnly followed by a disconnect change sends a single Release
			// and clears the flag; a second change sends nothing.
			if (m_lastSentPressOrPrepress)
			{
				EventAssignerControl.Send(SwitchValueEventArgs.Release);
				m_lastSentPressOrPrepress = false;
			}
		}
	}
}
