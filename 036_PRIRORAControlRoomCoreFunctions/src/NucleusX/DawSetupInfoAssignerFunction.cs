/*
 * Shows DAW setup instructions for a Nucleus X regular as a read-only string list, picked by the
 * selected layer option. A static constructor registers one shared tile-information control. Its
 * handler counts the present Nucleus X tiles into a static counter and raises a static event when
 * that count changes. Each instance listens to that event and to its own layer-option control.
 * Either trigger leads to UpdateDawSetupInfo, which sends a copy of the text for the current
 * option.
 */
using PRIRORA.AssignerLib;
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	/// <summary>
	/// Provides DAW setup information for the new Nucleus X tiles
	/// </summary>
	public class DawSetupInfoAssignerFunction : ReadonlyStringListAssignerFunction
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawSetupInfoAssignerFunction), System.Diagnostics.SourceLevels.Information);
		/// <summary>
		/// Number of present Nucleus X tiles, capped at the number of NucleusXDevice regulars and
		/// shared by all instances.
		/// </summary>
		private static int s_numNucleusXDevicesConnected = 0;
		private static EventHandler s_numNucleusXDevicesConnectedChanged;

		/// <summary>
		/// Starts at Off to match s_defaultValue, so an Off event from the control does not resend
		/// the same text.
		/// </summary>
		private LayerOption m_selectedLayerOption = LayerOption.Off;

		private static readonly Dictionary<LayerOption, List<string>> s_dawSetupInfoByLayerOption = new Dictionary<LayerOption, List<string>>
		{
			{LayerOption.Off,                   new List<string>(new[] {"N/A"})},
			{LayerOption.Hui,                   new List<string>(new[] {"HUI #1 Receive Port 5, Send to Port 5",
																		"HUI #2 Receive Port 6, Send to Port 6",
																		"HUI #3 Receive Port 7, Send to Port 7",
																		"HUI #4 Receive Port 8, Send to Port 8"})},
			{LayerOption.LogicHui,              new List<string>(new[] {"Logic X > Control Surfaces >",
																		"Setup > New > Install",
																		"> Nucleus X"})},
			{LayerOption.ControllerPlus,        new List<string>(new[] {"N/A"})},
			{LayerOption.ControllerMinus,       new List<string>(new[] {"N/A"})},
			{LayerOption.Mackie,                new List<string>(new[] {"N/A"})},
			{LayerOption.Bridge,                new List<string>(new[] {"N/A"})},
			{LayerOption.EightFaderDualMode,    new List<string>(new[] {"N/A"})},
		};
		
		/// <summary>
		/// This field must come after the table, because static initializers run in text order and
		/// would otherwise find the table still null.
		/// </summary>
		private static readonly StringListValueEventArgs s_defaultValue = new StringListValueEventArgs(s_dawSetupInfoByLayerOption[LayerOption.Off]);

		private static void OnNumNucleusXDevicesConnectedChanged() => s_numNucleusXDevicesConnectedChanged?.Invoke(null, EventArgs.Empty);

		static DawSetupInfoAssignerFunction()
		{
			// Static setup, so only one tile-information control exists however many instances are
			// created.
			var tileInfoCtrl = new AutoEventAssignerControl(nameof(DawSetupInfoAssignerFunction) + ".TileInfoCtrl", AssignerRegularity.TileInfo);
			tileInfoCtrl.DisplayChanged += TileInfoChangedEventHandler;
			Assigner.TheAssigner.AssignByName(
				theControl: tileInfoCtrl, 
				name: "Tile Information",
				ctrlRegular: AssignerRegularity.DisplayControlRegular,
				ctrlIndex: 0);
		}

		private static void TileInfoChangedEventHandler(object sender, ValueEventArgs e)
		{
			if (e is TileListValueEventArgs evt)
			{
				int numNucleusX = 0;
				// Tiles that are not present, or not Nucleus X, are not counted.
				foreach(var tileValue in evt.TileList)
				{
					if (tileValue.IsPresent && tileValue.TileType == TileType.NucleusX)
					{
						numNucleusX++;
					}
				}

				int maxDevices = AssignerRegularityHelper.NumRegulars(AssignerRegularity.NucleusXDevice);
				// For example, three present Nucleus X tiles with two device regulars gives 2, and
				// if the count is already 2 no event is raised.
				int newNumDevices = Math.Min(numNucleusX, maxDevices);

				if(newNumDevices != s_numNucleusXDevicesConnected)
				{
					s_numNucleusXDevicesConnected = newNumDevices;
					OnNumNucleusXDevicesConnectedChanged();
				}
			}
			else
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Received ValueEventArgs of type {e.GetType()}, expected TileListValueEventArgs.");
			}
		}

		/// <summary>
		/// Creates a new instance of DawSetupInfoAssignerFunction
		/// </summary>
		public DawSetupInfoAssignerFunction(string functionName, int regular)
			: base(
					functionName, 
					AssignerRegularity.DawSetupInfo, 
					regular,
					0,
					s_defaultValue,
					new[] { "DAW Set-up Info" })
		{
			// The count is not part of the sent text, so a change in it only makes every instance
			// resend the text for its current option.
			s_numNucleusXDevicesConnectedChanged += NumNucleusXDevicesConnectedChangedEventHandler;

			var layerOptionCtrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.LayerOptionSelection);
			layerOptionCtrl.DisplayChanged += LayerOptionChangedEventHandler;

			// Passing this instance's regular as ctrlIndex ties the layer-option control to the
			// matching DawSetupInfo regular.
			Assigner.TheAssigner.AssignByName(
				theControl: layerOptionCtrl,
				name: "LayerOptionSelection",
				ctrlRegular: AssignerRegularity.DawSetupInfo,
				ctrlIndex: regular);
		}

		private void NumNucleusXDevicesConnectedChangedEventHandler(object sender, EventArgs e) => UpdateDawSetupInfo();

		private void LayerOptionChangedEventHandler(object sender, ValueEventArgs e)
		{
			if (e is EnumValueEventArgs<LayerOption> evt)
			{
				LayerOption layerOption = evt.EnumValue;
				// Repeated events with an unchanged option send nothing.
				if (layerOption != m_selectedLayerOption)
				{
					m_selectedLayerOption = layerOption;
					UpdateDawSetupInfo();
				}
			}
			else
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Received ValueEventArgs of type {e.GetType()}, expected EnumValueEventArgs<LayerOption>.");
			}
		}

		private void UpdateDawSetupInfo()
		{
			// An option missing from the table leaves the last sent value in place.
			if (!s_dawSetupInfoByLayerOption.TryGetValue(m_selectedLayerOption, out List<string> dawSetupInfo))
			{
				return;
			}

			// Sends a new list, so a receiver never holds the shared static list from the table.
			List<string> retValue = new List<string>(dawSetupInfo);
			SendValue(retValue);
		}
	}
}
