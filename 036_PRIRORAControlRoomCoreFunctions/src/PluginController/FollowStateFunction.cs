/*
 * A true/false switch function whose value is saved through memento file storage under the given
 * file ID and category. It uses no grouping, and changes drive no hardware.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.PluginController
{
	public class FollowStateFunction : BoolGenericFunction
	{
		public FollowStateFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			string[] legends,
			FileStorageFileId fileId,
			FileStorageCategory category,
			BoolValueEventArgs initValue) :
			base(initValue, false)
		{
			SetFunctions(
				new SwitchGenericAssignerFunction(
					new FunctionId(
						name,
						regularity,
						regular,
						index),
					legends,
					this),
				new MementoFileStorageGenericStorage(
					this,
					fileId,
					category,
					false),
				new NoGenericGrouping(this));
		}

		protected override void UpdateHardware()
		{
		}
	}
}
