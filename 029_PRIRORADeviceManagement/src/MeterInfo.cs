/*
 * Describes a meter by its segment thresholds in dB, taking the first as minimum and the last as
 * maximum, and starting one dB below minimum.
 */
using System.Linq;

namespace PRIRORA.DeviceManagement
{
	public class MeterInfo : IHasMeterRangeInfo
	{
		public string Name { get; set; }

		public double[] Segments { get; set; }

		public int SegmentCount => Segments.Length;

		public double MinMeterdB => Segments.First();

		public double MaxMeterdB => Segments.Last();

		public double InitialMeterdB => MinMeterdB - 1.0;
	}
}
