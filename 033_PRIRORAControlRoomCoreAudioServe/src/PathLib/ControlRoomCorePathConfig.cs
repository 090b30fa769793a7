/*
 * Holds the per-regularity path settings for the control room core audio server. The class extends
 * PathConfig and keeps one instance table of processing block types per regularity, seeded in the
 * constructor from the Prirora12 table and guarded by a lock. All other answers come from static
 * tables and predicates built at type initialization. The predicates are membership tests on fixed
 * sets. The lookups return an empty array, null or a default value when a regularity has no entry.
 * The reverse routing table is computed from the forward routing table, so the static field
 * initializers depend on their textual order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{

/// <summary>
/// Lookups keyed on AssignerRegularity. Only the block-type table is per instance; every other
/// table is static and shared by all instances.
/// </summary>
internal class ControlRoomCorePathConfig : PathConfig
{

	#region public API

	/// <summary>
	/// The block types start with just the Prirora12 table. Any further product table must use
	/// regularities that are not already present.
	/// </summary>
	public ControlRoomCorePathConfig()
	{
		// The dictionary has to exist before AddBlockTypesIncluded runs, because that method locks
		// on it and writes into it.
		m_allProductsBlockTypesIncluded = new Dictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>>();
		AddBlockTypesIncluded(Prirora12PathConfig.BlockTypesIncludedPerRegularity);
	}

	/// <summary>
	/// Copies each regularity's block-type list into the instance table under the same lock that
	/// GetProcessingBlockTypesIncluded uses. A regularity that is already present raises an
	/// assertion and is not added again, so the first list stored for it stays in place.
	/// </summary>
	private void AddBlockTypesIncluded(IReadOnlyDictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>> blockTypesByRegularity)
	{
		lock(m_allProductsBlockTypesIncluded)
		{
			foreach(KeyValuePair<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>> pairs in blockTypesByRegularity)
			{
				AssignerRegularity regularity = pairs.Key;
				if(m_allProductsBlockTypesIncluded.ContainsKey(regularity))
				{
					// Execution then moves on to the remaining pairs. The existing entry for this
					// regularity is left unchanged.
					PriroraAssert.Assert(false, $"ControlRoomCorePathConfig: Attempt to add multiple sets of block types for regularity {regularity}");
				}
				else
				{
					m_allProductsBlockTypesIncluded.Add(regularity, pairs.Value);
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the regularity has no entry, because TryGetValue leaves its out value at
	/// default. The list that was stored is returned as is.
	/// </summary>
	public override IReadOnlyList<Path.ProcessingBlockType> GetProcessingBlockTypesIncluded(AssignerRegularity regularity)
	{
		lock(m_allProductsBlockTypesIncluded)
		{
			m_allProductsBlockTypesIncluded.TryGetValue(regularity, out IReadOnlyList<Path.ProcessingBlockType>? blockTypes);
			return blockTypes;
		}
	}

	/// <summary>
	/// Uses the same IsSiblingFormattedRegularity test that selects the FilterOrTruePeakConfig and
	/// FaderAndMute entries in s_blocksWhereEvenPathIsCloneOfOdd.
	/// </summary>
	public static bool RegularityRequiresSiblingFormattedPath(AssignerRegularity regularity)
	{
		return regularity.IsSiblingFormattedRegularity();
	}

	public static bool RegularityHasConfigurableFormat(AssignerRegularity regularity)
	{
		return s_regularitiesWithConfigurableFormat.Contains(regularity);
	}

	public static bool RegularityDefaultsToStereo(AssignerRegularity regularity)
	{
		return s_regularitiesDefaultingToStereo.Contains(regularity);
	}

	public static bool RegularityUsesBalancePanners(AssignerRegularity regularity)
	{
		return s_regularitiesWithBalancePanner.Contains(regularity);
	}

	public static bool RegularityUsesIndividualLegPanners(AssignerRegularity regularity)
	{
		return s_regularitiesWithIndividualLegPanner.Contains(regularity);
	}

	/// <summary>
	/// Returns false for every regularity; the argument is not read.
	/// </summary>
	public static bool RegularityUsesXyPanners(AssignerRegularity regularity)
	{
		return false;
	}

	public static bool IsTalkbackPathRegularity(AssignerRegularity regularity)
	{
		return s_talkbackPathRegularities.Contains(regularity);
	}

	public static AssignerRegularity GetSoloBusRegularity(AssignerRegularity sourcePathRegularity)
	{
		// Regularities that are not Prirora12 paths get 0 cast to AssignerRegularity, not a real
		// solo bus.
		return Prirora12PathConfig.IsPrirora12PathRegularity(sourcePathRegularity) ? Prirora12PathConfig.Prirora12SoloRegularity : 0;
	}

	/// <summary>
	/// Returns the array stored in s_busRoutingDestConfig itself, so callers share it with the
	/// table. A regularity with no entry, such as MonitorBus, gets an empty array.
	/// </summary>
	public static BusRoutingProcessingBlock.DestBusInfo[] GetBusRoutingDestInfo(AssignerRegularity sourcePathRegularity)
	{
		if(!s_busRoutingDestConfig.TryGetValue(sourcePathRegularity, out BusRoutingProcessingBlock.DestBusInfo[]? destBusses))
		{
			destBusses = Array.Empty<BusRoutingProcessingBlock.DestBusInfo>();
		}

		return destBusses;
	}

	/// <summary>
	/// Reads two separate tables, so each out value is set on its own. For Headphones the initial
	/// point is Fold and the valid points are Fold and Main. For MonitorBus, which is in neither
	/// table, both out values are null.
	/// </summary>
	public static void GetDestBusDefaultFeedPointInfo(AssignerRegularity destBusRegularity, out EnumValueEventArgs<BusFeedPoint>? initialDefaultFeedPoint, out IReadOnlyList<BusFeedPoint>? validDefaultFeedPoints)
	{
		if(!s_destBusInitialDefaultFeedPoints.TryGetValue(destBusRegularity, out initialDefaultFeedPoint))
		{
			initialDefaultFeedPoint = null;
		}

		s_destBusValidDefaultFeedPoints.TryGetValue(destBusRegularity, out validDefaultFeedPoints);
	}

	/// <summary>
	/// The key pairs regularity and regular, so the lookup relies on RegularAndRegularity comparing
	/// by value. For example, MultiTrackIn 2 gives one leg, MonitorBus regular 1 at leg offset 1.
	/// MultiTrackIn 9 or any LineIn gives an empty array.
	/// </summary>
	public static PathLegId[] GetDirectFeedBusMapping(AssignerRegularity sourceRegularity, int sourceRegular)
	{
		if(!s_directFeedBusMapping.TryGetValue(new RegularAndRegularity(sourceRegularity, sourceRegular), out PathLegId[]? destMapping))
		{
			destMapping = Array.Empty<PathLegId>();
		}

		return destMapping;
	}

	/// <summary>
	/// Reads the reverse table built by CalculateBusRoutingSourcesFeedingDest. MainMonitor and
	/// Headphones are each fed by LineIn, MultiTrackOutMain, MultiTrackIn and Talkback. MonitorBus
	/// is fed by the first three of these. Regularities that are never a destination get an empty
	/// array.
	/// </summary>
	public static IReadOnlyList<AssignerRegularity> GetSourceRegularitiesFeedingBusRoutingDest(AssignerRegularity destRegularity)
	{
		if(!s_sourceRegularitiesRoutingOntoRegularity.TryGetValue(destRegularity, out IReadOnlyList<AssignerRegularity>? feedingPaths))
		{
			feedingPaths = Array.Empty<AssignerRegularity>();
		}

		return feedingPaths;
	}

	public static bool SoloBlockHasAfl(AssignerRegularity regularity)
	{
		return s_regularitiesWhoseSoloBlockHasAfl.Contains(regularity);
	}

	public static bool SoloBlockSoloGainIncludesFaderGain(AssignerRegularity regularity)
	{
		return s_regularitiesWhoseSoloGainIncludesFaderGain.Contains(regularity);
	}

	public static bool FaderBlockIsAppliedInFirmware(AssignerRegularity regularity)
	{
		return s_regularitiesWhoseFaderBlockIsAppliedInFirmware.Contains(regularity);
	}

	public static bool FaderBlockDoesntIncludeCut(AssignerRegularity regularity)
	{
		return s_regularitiesWhoseFaderBlockDoesntIncludeCut.Contains(regularity);
	}

	public static bool FaderBlockFaderDefaultsToZeroDb(AssignerRegularity regularity)
	{
		return s_regularitiesWhoseFaderDefaultsToZeroDb.Contains(regularity);
	}

	/// <summary>
	/// A regularity that is not in the table returns default(RegularAndRegularity). Only Solo maps
	/// to a real value, MonitorBus regular 1.
	/// </summary>
	public static RegularAndRegularity SoloBusBlockFeedsMonitorBus(AssignerRegularity soloBusRegularity)
	{
		s_monitorBusFedBySoloBus.TryGetValue(soloBusRegularity, out RegularAndRegularity monitorBus);

		return monitorBus;
	}

	public static bool RegularityHasConfigurableOutputMode(AssignerRegularity regularity)
	{
		return s_regularitiesWithConfigurableOutputMode.Contains(regularity);
	}

	/// <summary>
	/// The backing set is the same instance as the only-when-mono set, so this method and
	/// RegularityHasUnbalancedOutputOptionOnlyWhenMono always agree.
	/// </summary>
	public static bool RegularityHasUnbalancedOutputFunction(AssignerRegularity regularity)
	{
		return s_regularitiesWithUnbalancedOutputFunction.Contains(regularity);
	}

	public static bool RegularityHasUnbalancedOutputOptionOnlyWhenMono(AssignerRegularity regularity)
	{
		return s_regularitiesWithUnbalancedOutputOptionOnlyWhenMono.Contains(regularity);
	}

	public static bool HasHeadphoneGainModeFunction(AssignerRegularity regularity)
	{
		return s_regularitiesWithHeadphoneGainModeFunction.Contains(regularity);
	}

	public static bool RegularityHasOutputLevelParameter(AssignerRegularity regularity)
	{
		return s_regularitiesWithOutputLevelParameter.Contains(regularity);
	}

	public static bool RegularityDisplayingRegularAsLetter(AssignerRegularity regularity)
	{
		return s_regularitiesDisplayingRegularAsLetter.Contains(regularity);
	}

	public static bool RegularityHasPathNameAndScribbleStrip(AssignerRegularity regularity)
	{
		return s_regularitiesWithPathNameAndScribbleStrip.Contains(regularity);
	}

	/// <summary>
	/// someRegularsHave is true whenever the regularity has an entry. A null limit makes every
	/// regular qualify; otherwise only regulars at or below the limit qualify. For example, LineIn
	/// 2 gives true, and LineIn 3 gives false with someRegularsHave still true. MonitorBus gives
	/// false for both.
	/// </summary>
	public static bool PathHasInstrumentMode(AssignerRegularity regularity, int regular, out bool someRegularsHave)
	{
		someRegularsHave = s_regularitiesWithInstrumentMode.TryGetValue(regularity, out int? firstInstrumentModeRegular);
		return someRegularsHave && (!firstInstrumentModeRegular.HasValue || regular <= firstInstrumentModeRegular.Value);
	}

	public static bool RegularityDefaultsToFollowMainMix(AssignerRegularity regularity)
	{
		return s_regularitiesWithWhichDefaultToFollowMainMix.Contains(regularity);
	}

	/// <summary>
	/// Prirora12 paths get meter type 0. Every other regularity gets null, meaning there is no
	/// meter type.
	/// </summary>
	public static short? PathMeterTypeForRegularity(AssignerRegularity regularity)
	{
		short? result = null;
		if(Prirora12PathConfig.IsPrirora12PathRegularity(regularity))
		{
			result = 0;
		}

		return result;
	}

	#endregion
	#region private implementation

	/// <summary>
	/// Per-instance map from regularity to block types. Reads and writes are serialized by locking
	/// on the dictionary itself.
	/// </summary>
	private readonly Dictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>> m_allProductsBlockTypesIncluded;

	private static readonly HashSet<AssignerRegularity> s_talkbackPathRegularities =
		new HashSet<AssignerRegularity> { AssignerRegularity.Talkback };

	/// <summary>
	/// Regularities whose format can be configured. Only MainMonitor is also in the stereo-default
	/// set.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWithConfigurableFormat =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.LineIn, 
			AssignerRegularity.MultiTrackOutMain,
			AssignerRegularity.MainMonitor
		};

	/// <summary>
	/// Regularities that start out stereo. Any regularity not listed here gets false from
	/// RegularityDefaultsToStereo.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesDefaultingToStereo =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.MultiTrackIn,
			AssignerRegularity.MonitorBus, 
			AssignerRegularity.MainMonitor, 
			AssignerRegularity.Solo, 
			AssignerRegularity.Headphones
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWithBalancePanner =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.MultiTrackIn
		};

	/// <summary>
	/// LineIn, MultiTrackOutMain and Talkback use per-leg panners. MultiTrackIn uses a balance
	/// panner instead; no regularity is in both sets.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWithIndividualLegPanner =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.LineIn, 
			AssignerRegularity.MultiTrackOutMain, 
			AssignerRegularity.Talkback
		};

	/// <summary>
	/// These sets are built once, when the type is first used, from
	/// Prirora12PathConfig.AllPathRegularities. Later changes to that source are not picked up.
	/// </summary>
	private static readonly Dictionary<Path.ProcessingBlockType, HashSet<AssignerRegularity>> s_blocksWhereEvenPathIsCloneOfOdd =
		new Dictionary<Path.ProcessingBlockType, HashSet<AssignerRegularity>>
		{
			{
				Path.ProcessingBlockType.TalkbackInputGain,
				new HashSet<AssignerRegularity>
				{
					AssignerRegularity.MainMonitor
				}
			},
			{
				Path.ProcessingBlockType.FilterOrTruePeakConfig,
				new HashSet<AssignerRegularity>(Prirora12PathConfig.AllPathRegularities
				                                               .Where(curRegularity =>
				                                                      {
					                                                      // Keeps only regularities that pass
					                                                      // IsSiblingFormattedRegularity, so this set matches
					                                                      // what RegularityRequiresSiblingFormattedPath
					                                                      // reports true for.
					                                                      return
						                                                      curRegularity
							                                                      .IsSiblingFormattedRegularity();
				                                                      }))
			},
			{
				Path.ProcessingBlockType.FaderAndMute,
				new HashSet<AssignerRegularity>(Prirora12PathConfig.AllPathRegularities
				                                               .Where(curRegularity =>
				                                                      {
					                                                      return
						                                                      curRegularity
							                                                      .IsSiblingFormattedRegularity();
				                                                      }))
			},
			{
				Path.ProcessingBlockType.VuMeterSpecificConfig,
				new HashSet<AssignerRegularity>
				{
					AssignerRegularity.MainMonitor
				}
			}
		};

	/// <summary>
	/// Forward routing table: source regularity to the buses it can route to. Each entry comes from
	/// BuildRoutingDestBusInfo, which reads s_talkbackPathRegularities, so that set must be
	/// declared above this field. Talkback has no MonitorBus destination.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, BusRoutingProcessingBlock.DestBusInfo[]> s_busRoutingDestConfig =
		new Dictionary<AssignerRegularity, BusRoutingProcessingBlock.DestBusInfo[]>
		{
			{
				AssignerRegularity.LineIn,
				new []
				{
					BuildRoutingDestBusInfo(AssignerRegularity.LineIn, AssignerRegularity.MonitorBus),
					BuildRoutingDestBusInfo(AssignerRegularity.LineIn, AssignerRegularity.MainMonitor),
					BuildRoutingDestBusInfo(AssignerRegularity.LineIn, AssignerRegularity.Headphones),
				}
			},
			{
				AssignerRegularity.MultiTrackOutMain,
				new []
				{
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackOutMain, AssignerRegularity.MonitorBus),
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackOutMain, AssignerRegularity.MainMonitor),
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackOutMain, AssignerRegularity.Headphones),
				}
			},
			{
				AssignerRegularity.MultiTrackIn,
				new []
				{
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackIn, AssignerRegularity.MonitorBus),
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackIn, AssignerRegularity.MainMonitor),
					BuildRoutingDestBusInfo(AssignerRegularity.MultiTrackIn, AssignerRegularity.Headphones),
				}
			},
			{
				AssignerRegularity.Talkback,
				new []
				{
					BuildRoutingDestBusInfo(AssignerRegularity.Talkback, AssignerRegularity.MainMonitor),
					BuildRoutingDestBusInfo(AssignerRegularity.Talkback, AssignerRegularity.Headphones),
				}
			},
		};

	/// <summary>
	/// Initialized from s_busRoutingDestConfig, so this field must stay below it. Moved above, the
	/// computation would iterate a null dictionary while the type initializes.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, IReadOnlyList<AssignerRegularity>> s_sourceRegularitiesRoutingOntoRegularity =
		CalculateBusRoutingSourcesFeedingDest();

	/// <summary>
	/// Any source routed to MonitorBus gets the Main feed point with every flag false. For other
	/// destinations, a Talkback source feeds Main and all other sources feed Pfl. The fifth and
	/// seventh arguments are opposites keyed on MultiTrackIn. Example: LineIn to MainMonitor gives
	/// Pfl with flags true, false, false, true, true, true, false, false. MultiTrackIn to
	/// Headphones gives Pfl with false, false, true, true, true, true, false, false.
	/// </summary>
	private static BusRoutingProcessingBlock.DestBusInfo BuildRoutingDestBusInfo(AssignerRegularity sourceRegularity, AssignerRegularity destRegularity)
	{
		if (destRegularity == AssignerRegularity.MonitorBus)
		{
			return new BusRoutingProcessingBlock.DestBusInfo(
				destRegularity, BusFeedPoint.Main, new []{BusFeedPoint.Main}, AutoSection.None, false, false, false,
				false, false, false, false, false);
		}
		// With the current table, Talkback is the only source that reaches this line and gets
		// Main.
		BusFeedPoint feedPoint = IsTalkbackPathRegularity(sourceRegularity) ?  BusFeedPoint.Main : BusFeedPoint.Pfl;
		bool isMultiTrackIn = sourceRegularity == AssignerRegularity.MultiTrackIn;
		return new BusRoutingProcessingBlock.DestBusInfo(destRegularity, feedPoint, new []{feedPoint}, AutoSection.None, !isMultiTrackIn, false, isMultiTrackIn, true, true, true, false, false);
	}

	/// <summary>
	/// The initial default feed point for each destination bus. MainMonitor and Headphones start at
	/// Fold, which is also listed among their valid points in s_destBusValidDefaultFeedPoints.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, EnumValueEventArgs<BusFeedPoint>> s_destBusInitialDefaultFeedPoints =
		new Dictionary<AssignerRegularity, EnumValueEventArgs<BusFeedPoint>>
		{
			{
				AssignerRegularity.MainMonitor,
				EnumValueEventArgs<BusFeedPoint>.GetEnumValueEventArgs(BusFeedPoint.Fold)
			},
			{
				AssignerRegularity.Headphones,
				EnumValueEventArgs<BusFeedPoint>.GetEnumValueEventArgs(BusFeedPoint.Fold)
			},
		};

	/// <summary>
	/// Same keys as s_destBusInitialDefaultFeedPoints, so a bus that has an initial point here also
	/// has a valid list.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, IReadOnlyList<BusFeedPoint>> s_destBusValidDefaultFeedPoints =
		new Dictionary<AssignerRegularity, IReadOnlyList<BusFeedPoint>>
		{
			{
				AssignerRegularity.MainMonitor,
				new []{BusFeedPoint.Fold, BusFeedPoint.Main}
			},
			{
				AssignerRegularity.Headphones,
				new []{BusFeedPoint.Fold, BusFeedPoint.Main}
			},
		};

	/// <summary>
	/// MultiTrackIn regulars 1 to 8 each feed exactly one bus leg. Regulars 1 and 2 feed MonitorBus
	/// 1 at legs 0 and 1. Regulars 3 and 4 feed leg 0 of MainMonitor regulars 3 and 4. Regulars 5
	/// to 8 feed Headphones 1 and 2 at legs 0 and 1.
	/// </summary>
	private static readonly Dictionary<RegularAndRegularity, PathLegId[]> s_directFeedBusMapping =
		new Dictionary<RegularAndRegularity, PathLegId[]>
		{
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 1),
				new []
				{
					new PathLegId(AssignerRegularity.MonitorBus, 1, 0),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 2),
				new []
				{
					new PathLegId(AssignerRegularity.MonitorBus, 1, 1),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 3),
				new []
				{
					new PathLegId(AssignerRegularity.MainMonitor, 3, 0),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 4),
				new []
				{
					new PathLegId(AssignerRegularity.MainMonitor, 4, 0),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 5),
				new []
				{
					new PathLegId(AssignerRegularity.Headphones, 1, 0),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 6),
				new []
				{
					new PathLegId(AssignerRegularity.Headphones, 1, 1),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 7),
				new []
				{
					new PathLegId(AssignerRegularity.Headphones, 2, 0),
				}
			},
			{
				new RegularAndRegularity(AssignerRegularity.MultiTrackIn, 8),
				new []
				{
					new PathLegId(AssignerRegularity.Headphones, 2, 1),
				}
			},
		};

	/// <summary>
	/// Only the MainMonitor and Headphones solo blocks offer AFL; every other regularity gets
	/// false.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWhoseSoloBlockHasAfl =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.MainMonitor, 
			AssignerRegularity.Headphones, 
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWhoseSoloGainIncludesFaderGain =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.LineIn, 
			AssignerRegularity.MultiTrackOutMain, 
			AssignerRegularity.MultiTrackIn, 
		};

	/// <summary>
	/// MonitorBus, MainMonitor and Headphones have their fader block applied in firmware.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWhoseFaderBlockIsAppliedInFirmware =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.MonitorBus,
			AssignerRegularity.MainMonitor,
			AssignerRegularity.Headphones,
		};

	/// <summary>
	/// Regularities whose fader block leaves out the cut control.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWhoseFaderBlockDoesntIncludeCut =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Talkback,
			AssignerRegularity.MonitorBus,
			// Its monitor block (MonitorMeter) makes the path's "Cut".
			AssignerRegularity.Prirora12MonitorBusRouting,
		};

	/// <summary>
	/// Regularities whose fader starts at 0 dB. Solo and Prirora12MonitorBusRouting are not listed,
	/// so they get false.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWhoseFaderDefaultsToZeroDb =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Talkback,
			AssignerRegularity.LineIn,
			AssignerRegularity.MultiTrackOutMain,
			AssignerRegularity.MultiTrackIn,
			AssignerRegularity.MainMonitor,
			AssignerRegularity.Headphones,
			AssignerRegularity.MonitorBus,
		};

	/// <summary>
	/// Solo-bus regularity mapped to the monitor bus path it feeds, read by
	/// SoloBusBlockFeedsMonitorBus.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, RegularAndRegularity> s_monitorBusFedBySoloBus =
		new Dictionary<AssignerRegularity, RegularAndRegularity>
		{
			{
				AssignerRegularity.Solo,
				new RegularAndRegularity(AssignerRegularity.MonitorBus, 1)
			},
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWithConfigurableOutputMode =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Headphones,
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWithUnbalancedOutputOptionOnlyWhenMono =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Headphones,
		};

	/// <summary>
	/// Points to the same set object as s_regularitiesWithUnbalancedOutputOptionOnlyWhenMono, so
	/// changing one set changes the other.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWithUnbalancedOutputFunction =
		s_regularitiesWithUnbalancedOutputOptionOnlyWhenMono;

	/// <summary>
	/// Headphones is the only regularity in this set and in the configurable-output-mode and
	/// letter-display sets.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWithHeadphoneGainModeFunction =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Headphones,
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWithOutputLevelParameter =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.MonitorBus,
			AssignerRegularity.Headphones,
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesDisplayingRegularAsLetter =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Headphones,
		};

	/// <summary>
	/// Solo and Prirora12MonitorBusRouting are left out, so RegularityHasPathNameAndScribbleStrip
	/// returns false for them.
	/// </summary>
	private static readonly HashSet<AssignerRegularity> s_regularitiesWithPathNameAndScribbleStrip =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.LineIn,
			AssignerRegularity.Talkback,
			AssignerRegularity.MultiTrackOutMain,
			AssignerRegularity.MultiTrackIn,
			AssignerRegularity.Headphones,
			AssignerRegularity.MainMonitor,
			AssignerRegularity.MonitorBus,
		};

	/// <summary>
	/// Each value is the highest regular that has instrument mode. A null value would mean every
	/// regular of that regularity has it.
	/// </summary>
	private static readonly Dictionary<AssignerRegularity, int?> s_regularitiesWithInstrumentMode =
		new Dictionary<AssignerRegularity, int?>
		{
			//just the first 2 LineIns are instrument inputs
			{
				AssignerRegularity.LineIn,
				2
			},
		};

	private static readonly HashSet<AssignerRegularity> s_regularitiesWithWhichDefaultToFollowMainMix =
		new HashSet<AssignerRegularity>
		{
			AssignerRegularity.Headphones,
		};

	/// <summary>
	/// Inverts s_busRoutingDestConfig into a map from destination to source regularities. Each
	/// destination gets a HashSet, so a source listed more than once for the same destination is
	/// counted once.
	/// </summary>
	private static Dictionary<AssignerRegularity, IReadOnlyList<AssignerRegularity>> CalculateBusRoutingSourcesFeedingDest()
	{
		var sourcesFeedingDest = new Dictionary<AssignerRegularity, HashSet<AssignerRegularity>>();
		foreach (KeyValuePair<AssignerRegularity,BusRoutingProcessingBlock.DestBusInfo[]> sourceAndDests in s_busRoutingDestConfig)
		{
			AssignerRegularity sourceRegularity = sourceAndDests.Key;
			foreach (BusRoutingProcessingBlock.DestBusInfo curDestBusInfo in sourceAndDests.Value)
			{
				AssignerRegularity destRegularity = curDestBusInfo.DestRegularity;
				if (!sourcesFeedingDest.TryGetValue(destRegularity, out HashSet<AssignerRegularity>? sourceSet))
				{
					sourceSet = new HashSet<AssignerRegularity>();
					sourcesFeedingDest.Add(destRegularity, sourceSet);
				}
				sourceSet.Add(sourceRegularity);	//ignores dupes
			}
		}

		// Each set is copied to an array, so the stored lists are fixed snapshots that share no
		// storage with the temporary sets.
		return sourcesFeedingDest.ToDictionary(curSourcesFeedingDest => curSourcesFeedingDest.Key,
		                                curSourcesFeedingDest => (IReadOnlyList<AssignerRegularity>)curSourcesFeedingDest.Value.ToArray());
	}
	
	/// <summary>
	/// Gives the base PathConfig the static clone map, so every instance returns the same
	/// dictionary object.
	/// </summary>
	protected override Dictionary<Path.ProcessingBlockType, HashSet<AssignerRegularity>> BlocksWhereEvenPathIsCloneOfOdd =>
		s_blocksWhereEvenPathIsCloneOfOdd;

	/// <summary>
	/// Names one leg of a bus path by regularity, regular and leg offset. It is used as the target
	/// in s_directFeedBusMapping, where offsets are 0 or 1. All values are set in the constructor
	/// and cannot change afterward.
	/// </summary>
	public class PathLegId
	{
		public AssignerRegularity Regularity { get; }
		public int Regular { get; }
		public int LegOffset { get; }

		public PathLegId(AssignerRegularity regularity, int regular, int legOffset)
		{
			Regularity = regularity;
			Regular = regular;
			LegOffset = legOffset;
		}
	}

	#endregion
}

}
