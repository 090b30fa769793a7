/*
 * Assigner function shown with DisplayAs.Custom that rejects input: Input always throws
 * NotSupportedException, so no values can be routed into it.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    internal class TileInformationAssignerFunction : AssignerFunction
	{
		public TileInformationAssignerFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index)
			: base(
				name,
				regularity,
				regular,
				index,
				DisplayAs.Custom)
		{ }

		protected internal override void Input(ValueEventArgs e)
		{
			throw new NotSupportedException();
		}
	}
}
