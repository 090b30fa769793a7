/*
 * Extension methods that translate between ServerLocation and the two assigner location enums, and
 * produce short names for server locations. Each translation is a fixed switch that returns true
 * and sets the out value on a match; on no match it returns false and sets a fallback (Unknown or
 * TestHarness). The control-location pair covers the same nine locations in both directions and
 * the function-location pair covers the same fourteen, so each matched value round-trips back to
 * itself, and the two switches of a pair must be edited together.
 */
using System;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	public static class ServerLocationHelper
	{
		/// <summary>
		/// Example: AudioServer becomes "AS" and ChannelView1 becomes "CV1". Only ASCII a to z is
		/// removed, so any other character in the name is kept.
		/// </summary>
		public static string ShortEnumName(this ServerLocation location)
		{
			//keeps only the capital letters and digits of the enum name.
			return System.Text.RegularExpressions.Regex.Replace(location.ToString(), "[a-z]", string.Empty);
		}

		#region ServerLocation == AssignerControlLocation

		/// <summary>
		/// Only the nine locations that can hold controls map across. Other values such as
		/// PreviewServer, SmallScreen or TestHarness fall to the default case.
		/// </summary>
		public static Boolean ToAssignerControlLocation(this ServerLocation serverLocation, out AssignerControlLocation assConLocation)
		{
			switch (serverLocation)
			{
				case ServerLocation.AudioServer: assConLocation = AssignerControlLocation.AudioServer; return true;
				case ServerLocation.ControlSurface: assConLocation = AssignerControlLocation.ControlSurface; return true;
				case ServerLocation.FrontPanel: assConLocation = AssignerControlLocation.FrontPanel; return true;
				case ServerLocation.OverviewScreen: assConLocation = AssignerControlLocation.OverviewScreen; return true;
				case ServerLocation.ChannelView1: assConLocation = AssignerControlLocation.ChannelView1; return true;
				case ServerLocation.ChannelView2: assConLocation = AssignerControlLocation.ChannelView2; return true;
				case ServerLocation.AutomationMenu: assConLocation = AssignerControlLocation.AutomationMenu; return true;
				case ServerLocation.EffectsMenu: assConLocation = AssignerControlLocation.EffectsMenu; return true;
				case ServerLocation.SetupMenu: assConLocation = AssignerControlLocation.SetupMenu; return true;
				default:
					// Callers should test the return value, since Unknown is also what the out
					// parameter holds on failure.
					assConLocation = AssignerControlLocation.Unknown;
					return false;
			}
		}

		/// <summary>
		/// Inverse of ToAssignerControlLocation for the same nine locations. For example,
		/// ChannelView2 maps to ServerLocation.ChannelView2 and returns true, and Unknown falls to
		/// the default case.
		/// </summary>
		public static Boolean ToServerLocation(this AssignerControlLocation assContLocation, out ServerLocation serverLocation)
		{
			switch (assContLocation)
			{
				case AssignerControlLocation.AudioServer: serverLocation = ServerLocation.AudioServer; return true;
				case AssignerControlLocation.ControlSurface: serverLocation = ServerLocation.ControlSurface; return true;
				case AssignerControlLocation.FrontPanel: serverLocation = ServerLocation.FrontPanel; return true;
				case AssignerControlLocation.OverviewScreen: serverLocation = ServerLocation.OverviewScreen; return true;
				case AssignerControlLocation.ChannelView1: serverLocation = ServerLocation.ChannelView1; return true;
				case AssignerControlLocation.ChannelView2: serverLocation = ServerLocation.ChannelView2; return true;
				case AssignerControlLocation.SetupMenu: serverLocation = ServerLocation.SetupMenu; return true;
				case AssignerControlLocation.AutomationMenu: serverLocation = ServerLocation.AutomationMenu; return true;
				case AssignerControlLocation.EffectsMenu: serverLocation = ServerLocation.EffectsMenu; return true;
				default:
					// TestHarness is only a placeholder here, so callers must check the false
					// return and not use serverLocation.
					serverLocation = ServerLocation.TestHarness;// don't actually want this thing counting
					return false;
			}
		}
		#endregion

		/// <summary>
		/// Covers more locations than the control mapping, adding PreviewServer, SmallScreen,
		/// MeterBridgeController, TabletBridge and DscopeManager, because function locations
		/// include servers that are not control locations.
		/// </summary>
		public static Boolean ToAssignerFunctionLocation(this ServerLocation serverLocation, out AssignerFunctionLocation assFuncLocation)
		{
			switch (serverLocation)
			{
				case ServerLocation.AudioServer: assFuncLocation = AssignerFunctionLocation.AudioServer; return true;
				case ServerLocation.ControlSurface: assFuncLocation = AssignerFunctionLocation.ControlSurface; return true;
				case ServerLocation.FrontPanel: assFuncLocation = AssignerFunctionLocation.FrontPanel; return true;
				case ServerLocation.OverviewScreen: assFuncLocation = AssignerFunctionLocation.OverviewScreen; return true;
				case ServerLocation.PreviewServer: assFuncLocation = AssignerFunctionLocation.PreviewServer; return true;
				case ServerLocation.SmallScreen: assFuncLocation = AssignerFunctionLocation.SmallScreen; return true;
				// The names differ here: ServerLocation.MeterBridgeController corresponds to
				// AssignerFunctionLocation.MeterBridge.
				case ServerLocation.MeterBridgeController: assFuncLocation = AssignerFunctionLocation.MeterBridge; return true;
				case ServerLocation.TabletBridge: assFuncLocation = AssignerFunctionLocation.TabletBridge; return true;
				case ServerLocation.DscopeManager: assFuncLocation = AssignerFunctionLocation.DscopeManager; return true;
				case ServerLocation.ChannelView1: assFuncLocation = AssignerFunctionLocation.ChannelView1; return true;
				case ServerLocation.ChannelView2: assFuncLocation = AssignerFunctionLocation.ChannelView2; return true;
				case ServerLocation.AutomationMenu: assFuncLocation = AssignerFunctionLocation.AutomationMenu; return true;
				case ServerLocation.EffectsMenu: assFuncLocation = AssignerFunctionLocation.EffectsMenu; return true;
				case ServerLocation.SetupMenu: assFuncLocation = AssignerFunctionLocation.SetupMenu; return true;
				default:
					assFuncLocation = AssignerFunctionLocation.Unknown;
					return false;
			}
		}

		/// <summary>
		/// Inverse of ToAssignerFunctionLocation for the same fourteen values, including
		/// MeterBridge mapping back to MeterBridgeController.
		/// </summary>
		public static Boolean ToServerLocation(this AssignerFunctionLocation assFuncLocation, out ServerLocation serverLocation)
		{
			switch (assFuncLocation)
			{
				case AssignerFunctionLocation.AudioServer: serverLocation = ServerLocation.AudioServer; return true;
				case AssignerFunctionLocation.ControlSurface: serverLocation = ServerLocation.ControlSurface; return true;
				case AssignerFunctionLocation.FrontPanel: serverLocation = ServerLocation.FrontPanel; return true;
				case AssignerFunctionLocation.OverviewScreen: serverLocation = ServerLocation.OverviewScreen; return true;
				case AssignerFunctionLocation.PreviewServer: serverLocation = ServerLocation.PreviewServer; return true;
				case AssignerFunctionLocation.SmallScreen: serverLocation = ServerLocation.SmallScreen; return true;
				case AssignerFunctionLocation.MeterBridge: serverLocation = ServerLocation.MeterBridgeController; return true;
				case AssignerFunctionLocation.TabletBridge: serverLocation = ServerLocation.TabletBridge; return true;
				case AssignerFunctionLocation.DscopeManager: serverLocation = ServerLocation.DscopeManager; return true;
				case AssignerFunctionLocation.ChannelView1: serverLocation = ServerLocation.ChannelView1; return true;
				case AssignerFunctionLocation.ChannelView2: serverLocation = ServerLocation.ChannelView2; return true;
				case AssignerFunctionLocation.SetupMenu: serverLocation = ServerLocation.SetupMenu; return true;
				case AssignerFunctionLocation.EffectsMenu: serverLocation = ServerLocation.EffectsMenu; return true;
				case AssignerFunctionLocation.AutomationMenu: serverLocation = ServerLocation.AutomationMenu; return true;
				default:
					// On failure the out value is TestHarness and the method returns false,
					// matching the control-location overload.
					serverLocation = ServerLocation.TestHarness;
					return false;
			}
		}
	}
}
