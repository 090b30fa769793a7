/*
 * Creates the Plugin Mixer GUI's true/false settings as a series of named functions with short and
 * long legends. Each constructor call is made only for its side effect, and the objects are not
 * kept here. Every setting starts enabled except PluginMixerTrackExpanded, which starts disabled.
 * PluginMixerGuiIntSettingsFunction is a single global integer setting with a caller-given range.
 * It is shown on a knob as a string and saved to the serialisable parameters file as a setting the
 * user cannot edit.
 */
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.PluginMixerGui
{
	public static class PluginMixerGuiFunctionsBuilder
	{
		public static void BuildFunctions()
		{
			// The trace source declared below is used only for this message, at verbose level.
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "Building functions for the Plugin Mixer Gui.");

			// Each setting's name comes first, then its legends: the short legend followed by one
			// or two longer forms.
			new PluginMixerGuiBoolSettingsFunction(
				"ShowChannelStripOutputMeters",
				new[] { "SCOM", "Show Channel Strip Output Meters" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"ShowBusCompPanel",
				new[] { "SBCP", "Show Bus Comp Panel" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"ZoomPluginMixerPage",
				new[] { "ZPMP", "Zoom Plugin Mixer Page" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"ShowPluginMixerTransportBar",
				new[] { "STB", "Show Transport Bar" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"AutoSelectChannelStrip",
				new[] { "ASCS", "Auto Select Channel Strip" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"IsFollowingSelectedChannelStrip",
				new[] { "IFS", "Is Following Selected ChannelStrip" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerMetersExpanded",
				new[] { "PMME", "Meters Expanded", "Plugin Mixer Meters Expanded" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerInputExpanded",
				new[] { "PMIE", "Input Expanded", "Plugin Mixer Input Expanded" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerDynamicsExpanded",
				new[] { "PMDE", "Dynamics Expanded", "Plugin Mixer Dynamics Expanded" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerFiltersExpanded",
				new[] { "PMFX", "Filters Expanded", "Plugin Mixer Filters Expanded" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerEQExpanded",
				new[] { "PMEE", "EQ Expanded", "Plugin Mixer EQ Expanded" },
				true);
			// The only setting that starts disabled.
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerTrackExpanded",
				new[] { "PMTE", "Track Expanded", "Plugin Mixer Track Expanded" },
				false);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerFadersExpanded",
				new[] { "PMFE", "Faders Expanded", "Plugin Mixer Faders Expanded" },
				true);
			// The legends here do not follow the name's pattern; they describe showing the
			// extension sends.
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerSendsExpanded",
				new[] { "SPES", "Show Plugin Mixer Extensions Sends" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"PluginMixerShowTrackColours",
				new[] { "PMTC", "Show Colours", "Plugin Mixer Show Track Colours" },
				true);
			new PluginMixerGuiBoolSettingsFunction(
				"ShowPluginMixerPageOptions",
				new[] { "SPPO", "Show Plugin Mixer Page Options" },
				true);
		}

		private static readonly SeverityTraceSource s_trace =
			new SeverityTraceSource(nameof(PluginMixerGuiFunctionsBuilder), SourceLevels.Information);
	}

	/// <summary>
	/// Every instance uses Global regularity with regular and index both 0, so two instances with
	/// the same name would share the same function ID.
	/// </summary>
	public class PluginMixerGuiIntSettingsFunction : IntRealGenericFunction
	{
		private const AssignerRegularity Regularity = AssignerRegularity.Global;
		private const int Regular = 0;
		private const int Index = 0;

		/// <summary>
		/// The min and max arguments bound the value; the NaN arguments that follow are passed to
		/// the base constructor unchanged.
		/// </summary>
		public PluginMixerGuiIntSettingsFunction(string name, string[] legends, int initValue, int min, int max) :
			base(
				new RealValueEventArgs(initValue),
				min,
				max,
				double.NaN,
				double.NaN)
		{
			SetFunctions(
				new KnobGenericAssignerFunction(
					new FunctionId(name, Regularity, Regular, Index),
					DisplayAs.IsString,
					legends,
					this),
				new MementoFileStorageGenericStorage(
					this,
					FileStorageFileId.SerialisableParams,
					FileStorageCategory.NotUserEditable,
					false),
				new NoGenericGrouping(this));
		}

		/// <summary>
		/// Nothing is sent to hardware; the value only lives in the function and its file storage.
		/// </summary>
		protected override void UpdateHardware()
		{
		}
	}
}
