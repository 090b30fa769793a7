/*
 * Tracks whether the plugin editor on one port is in Assign or Insert mode, taking the state from
 * the LED of the "PluginInsertParam" function. ToggleMode sends a press and then a release. The
 * LED change that follows updates EditorMode and raises EditorModeChanged. A second control
 * listens to "Insert.InputNotify", and a press on it marks insert mode as pending.
 * InsertModeActiveOrPending can then report true before the LED change arrives. The pending flag
 * is cleared when the mode actually changes. m_lock guards the pending flag in the listener and in
 * that property.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
public class EditAssignModeController
{
	public EditAssignModeController(int port)
	{
		m_editAssignModeControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.DawLayerMidiPort, 0);
		m_editAssignModeControl.DisplayChanged += InsertParamModeCtrlDisplayChanged;

		TheAssigner.AssignById(
			m_editAssignModeControl,
			new FunctionId("PluginInsertParam", AssignerRegularity.DawControlMidiPort, port),
			AssignerFunctionLocation.Surface);

		var insertModeListenerControl = new EventAssignerControl("InsertNotifierListener", AssignerRegularity.DawControlMidiPort, port);
		insertModeListenerControl.DisplayChanged += PendingInsertModeListenerControlOnDisplayChanged;

		TheAssigner.AssignById(insertModeListenerControl.Id, new FunctionId("Insert.InputNotify", AssignerRegularity.DawControlMidiPort, port));
	}


	private void PendingInsertModeListenerControlOnDisplayChanged(object sender, ValueEventArgs e)
	{
		lock (m_lock)
		{
			var switchArgs = e as SwitchValueEventArgs;

			// Only a press sets the flag. Releases and events that are not switch events leave it
			// as it is.
			if ((switchArgs != null) && (switchArgs.SwitchValue == SwitchEventType.Press))
			{
				m_insertModePending = true;
			}
		}
	}


	public EditAssignMode EditorMode
	{
		get;
		private set;
	}


	public bool InsertModeActiveOrPending
	{
		get
		{
			lock (m_lock)
			{
				return (EditorMode == EditAssignMode.Insert) || m_insertModePending;
			}
		}
	}


	public void ToggleMode()
	{
		m_editAssignModeControl.Send(SwitchValueEventArgs.Press);
		m_editAssignModeControl.Send(SwitchValueEventArgs.Release);
	}


	private void InsertParamModeCtrlDisplayChanged(object sender, ValueEventArgs e)
	{
		var ledArgs = e as LedValueEventArgs;

		if (ledArgs != null)
		{
			// LED On maps to Assign, and every other LED status maps to Insert.
			var newMode =
				(ledArgs.LedStatus == LedStatus.On)
					? EditAssignMode.Assign
					: EditAssignMode.Insert;

			// Repeated LED updates with the same status neither clear the pending flag nor raise
			// the event.
			if (EditorMode != newMode)
			{
				m_insertModePending = false;
				EditorMode = newMode;
				EditorModeChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public event EventHandler EditorModeChanged;


	private readonly object m_lock = new object();
	private readonly AutoEventAssignerControl m_editAssignModeControl;
	private bool m_insertModePending;
}
}
