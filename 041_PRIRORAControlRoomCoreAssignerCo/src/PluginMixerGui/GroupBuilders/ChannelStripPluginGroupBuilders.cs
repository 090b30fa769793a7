/*
 * Static lookup from a plugin regularity to the builder that produces its channel-strip groups,
 * filled once by the static constructor; GetBuilder and BuildSwapPoint both read the same
 * dictionary, so a regularity works with either only after it has an entry there.
 */
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders {
	public static class ChannelStripPluginGroupBuilders {
		private static readonly HashSet<AssignerRegularity> s_validRegularities;
		private static readonly Dictionary<AssignerRegularity, ChannelStripPluginGroupBuilder>
			s_channelStripPluginGroupBuildersByPluginType;


		static ChannelStripPluginGroupBuilders() {
			s_validRegularities =
				ControlRoomConstants.ValidChannelStripPluginRegularities.ToHashSet();
			s_channelStripPluginGroupBuildersByPluginType =
				new Dictionary<AssignerRegularity, ChannelStripPluginGroupBuilder> {
					{ AssignerRegularity.AAX_Native, new NativeChannelStripPluginGroupBuilder() }
				};
		}


		/// <summary>
		/// Plain dictionary indexer: a regularity with no entry, which is currently anything but
		/// AAX_Native, throws KeyNotFoundException rather than returning null.
		/// </summary>
		public static ChannelStripPluginGroupBuilder GetBuilder(AssignerRegularity assignerRegularity) {
			return s_channelStripPluginGroupBuildersByPluginType[assignerRegularity];
		}


		public static string BuildSwapPoint(AssignerRegularity assignerRegularity) {
			return s_channelStripPluginGroupBuildersByPluginType[assignerRegularity]
				.BuildPluginRegularitySwapPoint();
		}
	}
}
