using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract, ProtoContract]
	public class EffectsRackDspUsageValueEventArgs : ValueEventArgs
    {
	    [DataMember, ProtoMember(1)]
	    readonly double m_percentageDspUsed;

	    [DataMember, ProtoMember(2)]
	    readonly double m_percentageDspBatchSpare;

	    public double PercentageDspUsed => m_percentageDspUsed;

	    public double PercentageDspBatchSpare => m_percentageDspBatchSpare;

	    // As the DSP Batch Spare will be added to the ambient reserve on the edit bay, the difference is what is being used by Effects Rack Slots:
	    public double PercentageDspUsedBySlots => m_percentageDspUsed - m_percentageDspBatchSpare;
        
	    public EffectsRackDspUsageValueEventArgs(double percentageDspUsed, double percentageDspBatchSpare)
	    {
		    m_percentageDspUsed = percentageDspUsed;
		    m_percentageDspBatchSpare = percentageDspBatchSpare;
	    }

		public EffectsRackDspUsageValueEventArgs()
	    {
		}
	}
}
