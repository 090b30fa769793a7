/*
 * Provides a bus routing crosspoint's gain as a level knob that runs from -10000 up to +12 and is
 * stored in its section's file category. Each change is traced and then asks the owning section to
 * recompute and send the crosspoint gain.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class BusRoutingGainFunction : RealGenericFunction, IHasReplaceableGenericGrouping
	{
		private readonly BusRoutingSection m_busRoutingSection;

		public BusRoutingGainFunction(string name, AssignerRegularity regularity, int regular, int index, RealValueEventArgs initVal, BusRoutingSection busRoutingSection)
			: base(initVal, -10000.0, 12.0, -85.0)
		{
			SetFunctions(
					new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.Level, StandardLegends.GainLegends, this),
					new MementoFileStorageGenericStorage(this, regularity, busRoutingSection.FileStorageCategory),
					((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal)
			);
			m_busRoutingSection = busRoutingSection;
		}

		GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
		{
			// Format locking yields a format-locked grouping; otherwise no grouping is used.
			if (groupingPurpose == GenericGroupingPurpose.FormatLocking)
			{
				return FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
			}

			return new NoGroupingMasterSlaveGenericGrouping(this);
		}

		protected override void UpdateHardware()
		{
			BusRoutingSection.Trace.TraceEvent(TraceEventType.Verbose, 0, "BusRoutingGainFunction: Update Hardware called with value {0}", CurrentRealValue);
			// The section recomputes the crosspoint gain itself; this function passes no value to
			// it.
			m_busRoutingSection.UpdateCrosspointGain();
		}
	}
}
