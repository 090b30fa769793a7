using System.Collections.Generic;
using Options;

namespace PRIRORA.NetworkTypes
{
	public static class AssignerControlLocationHelper
	{
		//these are only (surface) ids of channels on which channel waves can be spawn
		public static IEnumerable<AssignerControlLocation> GetChannelViewControlLocations()
		{
			// Yields nothing when separate channel views are off, so callers must handle an empty
			// sequence.
			if (Options.Options.HasSeparateChannelViews)
			{
				yield return AssignerControlLocation.ChannelView1;
				yield return AssignerControlLocation.ChannelView2;
			}
		}

		/// <summary>
		/// Only the two channel view locations count, whatever the option setting.
		/// </summary>
		public static bool IsAChannelViewLocation(this AssignerControlLocation location)
		{
			switch (location)
			{
				case AssignerControlLocation.ChannelView1: 
				case AssignerControlLocation.ChannelView2: 
					return true;
				default: return false;
			}
		}

		/// <summary>
		/// ChannelView2 gives 2. Every other location, including Unknown, gives 1.
		/// </summary>
		public static int GetApplicationIndex(this AssignerControlLocation location)
		{
			switch (location)
			{
				case AssignerControlLocation.ChannelView2: return 2;
				default: return 1;	//Channel1 view, ControlSurface, FrontPanel, OverviewScreen, AudioServer.
			}
		}
	}
}
