/*
 * Lets one audio path be soloed onto a solo bus by scaling the gain that the path feeds into that
 * bus. SoloFunction holds the on/off state with its assigner switch, storage and grouping, and its
 * UpdateHardware calls back into the block's UpdateSoloState. That method recomputes the feed gain
 * and adds or removes the block from the solo bus's active set. The constructor sets the starting
 * gain and asks to be called once the solo bus regularity exists. OnOtherBlocksCreated runs later,
 * once the path's other blocks exist, and links the pan section and, if asked for, the post-fader
 * gain.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
	internal class SoloFunction : OverridableBoolGenericFunction, IHasReplaceableGenericGrouping
	{
		private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.False;

		private readonly ISoloBlock m_soloBlock;

		public SoloFunction(string name, AssignerRegularity regularity, int regular, int index, ISoloBlock soloBlock, IReadOnlyList<string> legends) :
			base(s_initValue)
		{
			SetFunctions(
				new SwitchGenericAssignerFunction(name, regularity, regular, index, legends.ToArray(), this),
				new ClearOnlyMementoFileStorageGenericStorage(this, regularity, FileStorageCategory.Standard),
				((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal) //Replaceable generic grouping
			);

			m_soloBlock = soloBlock;
		}

		GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
		{
			// Snapshot recall gets a format-locked grouping. Every other purpose gets a
			// master/slave bool grouping.
			if (groupingPurpose == GenericGroupingPurpose.SnapshotRecall)
			{
				return FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
			}

			return new BoolRelativeMasterSlaveGenericGrouping(this);
		}

		protected override void UpdateHardware()
		{
			m_soloBlock.UpdateSoloState();
		}
	}

	internal class SoloProcessingBlock : ProcessingBlock, IInitUsesOtherBlocks, ISoloSource, ISoloBlock
	{
		public static readonly SeverityTraceSource Trace = new SeverityTraceSource("SoloProcessingBlock");

		private readonly Path m_parentPath;
		private readonly SoloFunction m_soloFunction;

		private readonly BusFeed m_soloBusFeed;
		private readonly GainHolder m_soloGainHolder;
		private IGainReporter? m_incomingGainReporter;
		private readonly bool m_includeFaderGainInSolo;

		private readonly RegularAndRegularity m_soloBusRegularityAndRegular;

		private SoloBusProcessingBlock? m_soloBusProcessingBlock;

		string ISoloSource.SourceName => "Path Solo Block";

		public FunctionOverrider SoloFunctionLockOut { get; }

		public bool SoloActive => m_soloFunction.CurrentBoolValue.BoolValue;

		public SoloProcessingBlock(Path parentPath, AssignerRegularity soloBusRegularity, bool includeFaderGainInSolo,
			bool labelSoloAsAfl, int soloBusRegular = 1) :
			base(parentPath.Regularity, parentPath.Regular, AutoSection.Solo)
		{
			m_parentPath = parentPath;
			m_soloBusRegularityAndRegular = new RegularAndRegularity(soloBusRegularity, soloBusRegular);

			AssignerRegularity regularity = parentPath.Regularity;
			int regular = parentPath.Regular;
			m_includeFaderGainInSolo = includeFaderGainInSolo;
			m_soloGainHolder = new GainHolder();


			// The field is assigned inside the call, so m_soloFunction is already set before
			// ApplySoloCrosspointGain reads SoloActive below.
			StoreFunction(m_soloFunction = new SoloFunction("Solo", regularity, regular, 0, this,
				labelSoloAsAfl ? StandardLegends.AflLegends : StandardLegends.SoloLegends));

			// Exposed as SoloFunctionLockOut and built on the solo function with the value false.
			SoloFunctionLockOut = new BoolGenericFunctionForcer(m_soloFunction, false, "SoloDisable");

			m_soloBusFeed = new BusFeed(this, soloBusRegularity, soloBusRegular);
			m_soloBusFeed.SetFeedGainReporter(m_soloGainHolder);

			// No incoming gain reporter is set yet, so this gives solo state times 1.0. With the
			// initial false value, the solo bus feed starts at gain 0.
			ApplySoloCrosspointGain();

			// The solo bus path may not exist yet. Until SoloBusCreated runs,
			// m_soloBusProcessingBlock is null and UpdateSoloState only changes the gain.
			PathBuilder.Instance.CallWhenRegularityCreated(soloBusRegularity, SoloBusCreated);
		}

		void IInitUsesOtherBlocks.OnOtherBlocksCreated()
		{
			PanProcessingBlock? parentPathsPanBlock =
				m_parentPath.GetProcessingBlock(Path.ProcessingBlockType.Pan) as PanProcessingBlock;

			//If we've got a pan block use that, otherwise use the default routing pan section
			PanSection? panSectionToUse = parentPathsPanBlock?.PanSection;

			// A path without a pan block, or whose pan block has no section, falls back to the
			// default routing pan section.
			if (panSectionToUse != null)
			{
				m_soloBusFeed.SetPanSectionToUse(panSectionToUse);
			}
			else
			{
				m_soloBusFeed.UseDefaultRoutingPanSection();
			}

			if (m_includeFaderGainInSolo)
			{
				GainReporterFaderProcessingBlock? faderBlock =
					m_parentPath.GetProcessingBlock(Path.ProcessingBlockType.Fader) as GainReporterFaderProcessingBlock;

				// If the fader block is absent or not a GainReporterFaderProcessingBlock, no
				// reporter is attached and the incoming gain stays at 1.0.
				if (faderBlock != null)
				{
					m_incomingGainReporter = faderBlock.PostFaderGainReporter;
					m_incomingGainReporter.GainChanged += OnIncomingGainChanged;
				}
			}
		}

		private void SoloBusCreated(AssignerRegularity soloBusRegularity)
		{
			// The path is looked up by the stored regularity and regular, so a bus regular other
			// than the default is found correctly.
			Path soloBusPath =
				PathBuilder.Instance.PathStore.FindPath(m_soloBusRegularityAndRegular.Regularity, m_soloBusRegularityAndRegular.Regular);

			m_soloBusProcessingBlock = soloBusPath.GetProcessingBlock(Path.ProcessingBlockType.SoloBus) as SoloBusProcessingBlock;

			PriroraAssert.Assert(m_soloBusProcessingBlock != null, $"Failed to find Solo Bus block for {m_soloBusRegularityAndRegular}");
		}

		private void ApplySoloCrosspointGain()
		{
			// The solo state acts as a 0/1 multiplier. For example, solo on with a post-fader gain
			// of 0.5 gives 1.0 × 0.5 = 0.5. Solo off gives 0 whatever the fader is.
			double soloOnValue = SoloActive ? 1.0 : 0.0;
			double incomingGain = m_incomingGainReporter?.Gain ?? 1.0;

			m_soloGainHolder.SetGain(soloOnValue * incomingGain);
		}

		private void OnIncomingGainChanged(object? sender, EventArgs e)
		{
			ApplySoloCrosspointGain();
		}

		public void UpdateSoloState()
		{
			// The gain is applied even when the solo bus block is not yet known, so the feed
			// follows the switch from the start.
			ApplySoloCrosspointGain();

			if (SoloActive)
			{
				m_soloBusProcessingBlock?.StoreSoloAsActive(this);
			}
			else
			{
				m_soloBusProcessingBlock?.RemoveSoloAsActive(this);
			}
		}

		void ISoloSource.ClearSolo()
		{
			// The solo function is set back to false through its normal value path.
			m_soloFunction.SetValue(BoolValueEventArgs.False);
		}
	}
}
