/*
 * A boolean switch that mutes one bus routing section's crosspoint feed. The constructor sets up a
 * "Mute" switch assigner, memento file storage in the section's storage category and a grouping.
 * Each time the value is applied, the section recomputes its combined crosspoint gain, which is
 * forced to 0 while this value is true.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary> Allows a BusRoutingSection to be muted. </summary>
    internal class BusRoutingMuteFunction : BoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly BusRoutingSection m_busRoutingSection;

        public BusRoutingMuteFunction(string name, AssignerRegularity regularity, int regular, int index, BoolValueEventArgs initVal,
            BusRoutingSection busRoutingSection
        ) : base(initVal)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, s_legends, this),
                new MementoFileStorageGenericStorage(this, regularity, busRoutingSection.FileStorageCategory),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose))
            );

            // UpdateHardware dereferences this field, which is set only after SetFunctions.
            m_busRoutingSection = busRoutingSection;
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            // A format-locked grouping is used only for FunctionRecreation; otherwise a
            // master/slave grouping with no grouping is used.
            return groupingPurpose == GenericGroupingPurpose.FunctionRecreation
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : (GenericGrouping)new NoGroupingMasterSlaveGenericGrouping(this);
        }

        #region GenericFunction Overrides

        protected override void UpdateHardware()
        {
            BusRoutingSection.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "BusRoutingMuteFunction: Update Hardware called with value {0}", CurrentBoolValue);

            // Mute is not applied on its own: UpdateCrosspointGain combines this value with the
            // feed gain and any per-bus gain into a single result.
            m_busRoutingSection.UpdateCrosspointGain();
        }

        #endregion

        private static readonly string[] s_legends = new[] { "Mute" };
    }
}
