/*
 * Mirrors the LED of the "AltWindow" function into AltWindowIsActive. It changes the window state
 * by sending a press and then a release. The open and close helpers toggle only when the mirrored
 * state differs from the state they want. A toggle whose LED update has not arrived yet is
 * therefore not seen by them.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
	public class PluginEditorAltWindowController
	{
		public PluginEditorAltWindowController(int port)
		{
			m_altWindowControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.DawLayerMidiPort, 0);
			m_altWindowControl.DisplayChanged += AltWindowCtrlDisplayChanged;

			TheAssigner.AssignById(
				m_altWindowControl,
				new FunctionId("AltWindow", AssignerRegularity.DawControlMidiPort, port),
				AssignerFunctionLocation.Surface);
		}


		public bool AltWindowIsActive
		{
			get;
			private set;
		}


		/// <summary>
		/// Nothing here changes AltWindowIsActive directly. The property changes only when the
		/// resulting LED update comes back through AltWindowCtrlDisplayChanged.
		/// </summary>
		public void ToggleWindowState()
		{
			m_altWindowControl.Send(SwitchValueEventArgs.Press);
			m_altWindowControl.Send(SwitchValueEventArgs.Release);
		}


		public void OpenProToolsPluginWindowIfNotAlreadyActive()
		{
			if (!AltWindowIsActive)
			{
				ToggleWindowState();
			}
		}


		public void CloseProToolsPluginWindowIfAlreadyActive()
		{
			if (AltWindowIsActive)
			{
				ToggleWindowState();
			}
		}


		private void AltWindowCtrlDisplayChanged(object sender, ValueEventArgs e)
		{
			var ledArgs = e as LedValueEventArgs;

			if (ledArgs != null)
			{
				// Any LED status other than On counts as inactive.
				AltWindowIsActive = ledArgs.LedStatus == LedStatus.On;
			}
		}


		private readonly AutoEventAssignerControl m_altWindowControl;
	}
}
