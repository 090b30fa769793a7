/*
 * Event arguments that carry an AssignerRegularity value, plus a subclass that adds an integer
 * beside it; both are immutable after construction because their fields are readonly and have
 * getters only.
 */
using System;

namespace PRIRORA.NetworkTypes
{
	public class AssignerRegularityEventArgs : EventArgs
	{
		private readonly AssignerRegularity m_regularity;
		public AssignerRegularity Regularity
		{
			get { return m_regularity; }
		}

		public AssignerRegularityEventArgs(AssignerRegularity regularity)
		{
			m_regularity = regularity;
		}
	}

	public class AssignerRegularityRegularEventArgs : AssignerRegularityEventArgs
	{
		private readonly int m_regular;
		public int Regular
		{
			get { return m_regular; }
		}

		public AssignerRegularityRegularEventArgs(AssignerRegularity regularity, int regular)
			: base(regularity)
		{
			m_regular = regular;
		}
	}
}
