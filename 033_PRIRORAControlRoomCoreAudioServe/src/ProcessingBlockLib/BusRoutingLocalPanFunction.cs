/*
 * A boolean switch that decides, for one bus routing section, whether its crosspoint feed pans
 * with the section's own local pan section or with the path's main pan section. The constructor
 * sets up a "Pan" switch assigner, memento file storage in the section's storage category and a
 * grouping. Each time the value is applied, UpdateHardware asks the owning section to choose its
 * panner again.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary> Allows the local pan of a BusRoutingSection to be chosen to use the Main Path panner instead. </summary>
    internal class BusRoutingLocalPanFunction : BoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly BusRoutingSection m_busRoutingSection;

        public BusRoutingLocalPanFunction(
            string name, AssignerRegularity regularity, int regular, int index, BoolValueEventArgs initVal,
            BusRoutingSection busRoutingSection
        ) : base(initVal)
        {
            // The grouping comes from the same builder that later replacement uses, called here
            // with the enum's default value.
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, s_legends, this),
                new MementoFileStorageGenericStorage(this, regularity, busRoutingSection.FileStorageCategory),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose))
            );

            // UpdateHardware depends on this field, which is assigned only after SetFunctions has
            // run.
            m_busRoutingSection = busRoutingSection;
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            // Recreation after an incompatible change gets a format-locked grouping; any other
            // purpose gets a master/slave grouping with no grouping.
            return groupingPurpose == GenericGroupingPurpose.FunctionRecreation
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : (GenericGrouping)new NoGroupingMasterSlaveGenericGrouping(this);
        }

        #region GenericFunction Overrides

        protected override void UpdateHardware()
        {
            BusRoutingSection.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "BusRoutingLocalPanFunction: Update Hardware called with value {0}", CurrentBoolValue);

            // No value is passed: the section reads CurrentBoolValue itself, and true selects
            // LocalPanSection unless user pan control is bypassed.
            m_busRoutingSection.UpdatePannerToUse();
        }

        #endregion

        private static readonly string[] s_legends = new[] { "Pan" };
    }
}
