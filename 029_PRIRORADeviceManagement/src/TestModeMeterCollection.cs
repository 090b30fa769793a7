/*
 * Lists the meters used in test mode with their segment counts. Every constructor funnels into the
 * MeterControlInfo array form. A MeterControlInfo stands for one meter, or for several MeterInfos
 * merged under one name with their segment counts summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DeviceManagement
{
	public class TestModeMeterCollection
	{
		public TestModeMeterCollection()
			: this(Array.Empty<MeterControlInfo>())
		{
		}

		public TestModeMeterCollection(MeterInfo meterInfo)
			: this(new MeterControlInfo(meterInfo))
		{
		}

		public TestModeMeterCollection(MeterControlInfo meterControlInfo)
			: this(new[] {meterControlInfo})
		{
		}

		public TestModeMeterCollection(params MeterInfo[] meterInfos)
			: this(meterInfos.Select(curMeterInfo => new MeterControlInfo(curMeterInfo)).ToArray())
		{
		}

		public TestModeMeterCollection(params MeterControlInfo[] meterControlInfos)
		{
			// ToArray makes a new array, so later changes to the caller's array do not affect the
			// collection.
			MeterControlInfos = meterControlInfos.ToArray();
		}

		/// <summary>
		/// For example, meters with 12 and 8 segments give 20; an empty collection gives 0.
		/// </summary>
		public int TotalSegments => MeterControlInfos.Sum(curMeterControlInfo => curMeterControlInfo.NumSegments);

		public IReadOnlyList<MeterControlInfo> MeterControlInfos { get; }

		public class MeterControlInfo
		{
			public MeterControlInfo(string name, int numSegments)
			{
				Name = name;
				NumSegments = numSegments;
			}

			public MeterControlInfo(MeterInfo meterInfo)
				: this(meterInfo.Name, meterInfo.SegmentCount) {}

			public MeterControlInfo(string name, params MeterInfo[] meterInfos)
				: this(name, numSegments: meterInfos.Sum(curMeterInfo => curMeterInfo.SegmentCount)) {}

			public string Name { get; }

			public int NumSegments { get; }
		}
	}
}
