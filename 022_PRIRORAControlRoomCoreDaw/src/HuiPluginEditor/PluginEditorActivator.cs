/*
 * Watches the LED of the "HuiPluginMode" function for one DAW layer. When that LED turns on, it
 * first closes the DAW plugin window if the alt-window controller reports it as open. It then
 * sends a press to the "PressRelease.ActivatePanMode" function. When the LED turns off, only the
 * event is raised. EditorModeActiveChanged carries the new state in both cases.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
	/// <summary>
	/// Responsible for activating the plugin editor when its mode is switched into
	/// </summary>
	public class PluginEditorActivator
	{
		public PluginEditorActivator(int dawLayer, PluginEditorAltWindowController altWindowController)
		{
			m_altWindowController = altWindowController;

			int port = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(dawLayer).First;

			var editorActiveCtrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.DawLayerMidiPort, 0);
			editorActiveCtrl.DisplayChanged += EditorActiveCtrlDisplayChanged;

			TheAssigner.AssignById(
				editorActiveCtrl,
				new FunctionId("HuiPluginMode", AssignerRegularity.DawLayer, dawLayer),
				AssignerFunctionLocation.Surface);

			// This control only ever sends a press, and no release follows it in this class.
			m_panActivatorCtrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.DawLayerMidiPort, 0);

			TheAssigner.AssignById(m_panActivatorCtrl.Id,
			                       new FunctionId("PressRelease.ActivatePanMode", AssignerRegularity.DawControlMidiPort, port));
		}


		private void EditorActiveCtrlDisplayChanged(object sender, ValueEventArgs e)
		{
			// Display changes that are not LED events are ignored, so the event is not raised for
			// them.
			var ledArgs = e as LedValueEventArgs;

			if (ledArgs != null)
			{
				bool editorIsNowActive = (ledArgs.LedStatus == LedStatus.On);
				CheckForDawPluginWindowActive(editorIsNowActive);
				ActivatePanModeIfEditorActive(editorIsNowActive);
				EditorModeActiveChanged?.Invoke(this, new BoolValueEventArgs(editorIsNowActive));
			}
		}


		private void CheckForDawPluginWindowActive(bool editorIsNowActive)
		{
			if (editorIsNowActive)
			{
				// This relies on AltWindowIsActive, which reflects only the last AltWindow LED
				// update seen by that controller.
				m_altWindowController.CloseProToolsPluginWindowIfAlreadyActive();
			}
		}


		private void ActivatePanModeIfEditorActive(bool editorIsNowActive)
		{
			if (editorIsNowActive)
			{
				// Activate pan mode on hardware
				m_panActivatorCtrl.Send(SwitchValueEventArgs.Press);
			}
		}

		public event EventHandler< BoolValueEventArgs > EditorModeActiveChanged;

		private readonly PluginEditorAltWindowController m_altWindowController;
		private readonly AutoEventAssignerControl m_panActivatorCtrl;
	}
}
