/*
 * Maps screen view menu root items to channel-view membership and to a ServerLocation.
 * IsAChannelView checks a two-member set. ToServerLocation maps six root items one-to-one and
 * sends every other item to PriroraAssert before returning Standalone.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes {
	public static class ScreenViewMenuRootItemHelpers {
		private static readonly HashSet<ScreenViewMenuRootItem> s_screenViewChannelViews = new HashSet<ScreenViewMenuRootItem> {
			ScreenViewMenuRootItem.ChannelView,
			ScreenViewMenuRootItem.ChannelView2,
		};

		public static bool IsAChannelView(this ScreenViewMenuRootItem screenViewMenuRootItem) {
			return s_screenViewChannelViews.Contains(screenViewMenuRootItem);
		}

		public static ServerLocation ToServerLocation(this ScreenViewMenuRootItem screenViewMenuRootItem) {
			switch (screenViewMenuRootItem) {
				case ScreenViewMenuRootItem.ChannelView:
					return ServerLocation.ChannelView1;

				case ScreenViewMenuRootItem.ChannelView2:
					return ServerLocation.ChannelView2;

				case ScreenViewMenuRootItem.Setup:
					return ServerLocation.SetupMenu;

				case ScreenViewMenuRootItem.Automation:
					return ServerLocation.AutomationMenu;

				case ScreenViewMenuRootItem.Overview:
					return ServerLocation.OverviewScreen;

				case ScreenViewMenuRootItem.Effects:
					return ServerLocation.EffectsMenu;

				// An unmapped item still gets a value, Standalone, after the assert call, so
				// adding a menu item needs a matching case here.
				default:
					PriroraAssert.Assert(false, "ScreenViewMenuItemHelpers.ToServerLocation: no known location for " + screenViewMenuRootItem.ToString());
					return ServerLocation.Standalone;
			}
		}
	}
}
