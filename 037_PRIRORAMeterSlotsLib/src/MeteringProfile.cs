/*
 * Describes the size limits of one meter domain, meaning how many meter types, slots and legs it
 * has, together with the signal format its slots use. MeterSpecificationIsInRange checks a meter
 * address against those limits. GetSlotFactory picks the slot class to create for the configured
 * format.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteringProfile
    {
        private readonly MeterDomain m_domainId;
        private readonly short m_maxTypes;
        private readonly int m_maxSlots;
        private readonly int m_maxLegs;

        public MeteringProfile(MeterDomain domainId, short maxTypes, int maxSlots, int maxLegs)
        {
            m_domainId = domainId;
            m_maxTypes = maxTypes;
            m_maxSlots = maxSlots;
            m_maxLegs = maxLegs;
            // Defaults to Linear, so slots get peak hold and overload tracking unless the format
            // is changed.
            SignalFormat = SignalFormat.Linear;
        }

        public MeterDomain DomainId
        {
            get { return m_domainId; }
        }

        public short MaxTypes
        {
            get { return m_maxTypes; }
        }

        public int MaxSlots
        {
            get { return m_maxSlots; }
        }

        public int MaxLegs
        {
            get { return m_maxLegs; }
        }

        public SignalFormat SignalFormat { get; set; }

        public bool LatchOverloads { get; set; }

        public bool MeterSpecificationIsInRange(MeterEntry meterEntry)
        {
            // Checks only upper bounds, which are exclusive. For example, with 16 slots, slot 15
            // passes and 16 fails; negative indices also pass.
            return meterEntry.MeterType < m_maxTypes && meterEntry.MeterNum < m_maxSlots && meterEntry.MeterLeg < m_maxLegs;
        }

        public bool MeterSpecificationIsInRange(short type, int slot, int leg)
        {
            return type < m_maxTypes && slot < m_maxSlots && leg < m_maxLegs;
        }

        internal Func<MeterSlot> GetSlotFactory()
        {
            Func<MeterSlot> factory = null;

            // The format is read when this method is called, so later changes to SignalFormat do
            // not affect a factory already returned.
            switch (SignalFormat)
            {
                case SignalFormat.Logarithmic:
                    factory = () => new LogValueMeterSlot();
                    break;

                case SignalFormat.Linear:
                    factory = () => new LinearValueMeterSlot();
                    break;

                default:
                    // Any other format gets the base slot, without the peak-hold logic the two
                    // subclasses add.
                    factory = () => new MeterSlot();
                    break;
            }

            return factory;
        }
    }
}
