/*
 * Exposes control-room DSP meters for one path. The constructor registers a group-aware LED meter
 * assigner function, and adds a second one tied to a given format behaviour when one is supplied.
 * GetMeterEntry later turns a leg number into a MeterEntry. The entry pairs the fixed ControlRoom
 * domain and the meter type given at construction with a slot number looked up from the path's
 * regularity, regular and leg.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class MeterProcessingBlock : ProcessingBlock, IProvidesDspMeters
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterProcessingBlock");

        private readonly MeterDomain m_meterDomain;
        /// <summary>
        /// Passed through unchanged into every MeterEntry this block builds.
        /// </summary>
        private readonly short m_meterType;

        public MeterProcessingBlock(AssignerRegularity regularity, int regular, short meterType, MeterFormatBehaviour? formattedMeterBehaviour)
            : base(regularity, regular, AutoSection.section25, LedColourType.None, false, false)
        {
            m_meterDomain = MeterDomain.ControlRoom;
            m_meterType = meterType;

            AddGroupAwareFunction();
            StoreAssignerFunction(new GroupAwareMeterAssignerFunction("Meter", regularity, regular, 0, this, MeterFormatBehaviour.AnyFormat, 0, DisplayAs.LedMeter));
            // With a null behaviour only the AnyFormat "Meter" function exists; "FormattedMeter"
            // is added only when a behaviour is given.
            if (formattedMeterBehaviour != null)
            {
                StoreAssignerFunction(new GroupAwareMeterAssignerFunction("FormattedMeter", regularity, regular, 0, this, formattedMeterBehaviour.Value, 0, DisplayAs.LedMeter));
            }
        }

        /// <summary>
        /// Only meter index 0 is served. Any other index, or a regularity outside the Prirora12
        /// path set, returns null and logs the reason rather than throwing.
        /// </summary>
        MeterEntry? IProvidesDspMeters.GetMeterEntry(int meterIndex, int legNumber)
        {
            MeterEntry? meterEntry = null;

            if (meterIndex == 0)
            {
                int? meterNum = null;
                if (Prirora12PathConfig.IsPrirora12PathRegularity(Regularity))
                {
                    // The leg number is passed to the addresser along with the regular, so the
                    // returned slot can differ per leg of the same path.
                    meterNum = Prirora12MeterSlotAddresser.Instance.GetAddressSlot(Regularity, Regular, legNumber);
                }
                else
                {
                    // After the assertion meterNum stays null, so execution still reaches the
                    // error trace below and null is returned.
                    PriroraAssert.Fail($"No meter numbers known for regularity {Regularity}");
                }
                if (meterNum != null)
                {
                    meterEntry = new MeterEntry(m_meterDomain, m_meterType, meterNum.Value);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"GetMeterEntry failed to get meterNum for {this} with legNumber {legNumber}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"GetMeterEntry called with unsupported meterIndex {meterIndex} for {this}");
            }

            return meterEntry;
        }
    }
}
