/*
 * Builds TwoToOneSwitch instances that all use the same fixed role mapping. The first overload
 * takes function names plus a regularity and regular, and places both network ids at the Surface
 * location. The second overload takes ready-made FunctionIds. Both pass GroupBuilder.LedOnId and
 * null as the fourth and fifth constructor arguments.
 */
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
/// <summary>
/// Creates instances of TwoToOneSwitch for common combinations.
/// </summary>
public static class TwoToOneSwitchCreator
{
	public static TwoToOneSwitch CreateLockedInputOutputTwoToOneSwitch(string onFunctionName,
	                                                                   string offFunctionName,
	                                                                   string combinedSwitchName,
	                                                                   AssignerRegularity regularity,
	                                                                   int regular)
	{
		// Input and legends come from the on function; output and colour from the off function.
		var onIsNegative = TwoToOneSwitchBase.FunctionType.OnFunction;
		// The four role values are the same in both overloads. Only the way the ids are built
		// differs.
		var offIsNegative = TwoToOneSwitchBase.FunctionType.OffFunction;
		var combinedIsNegative = TwoToOneSwitchBase.FunctionType.OnFunction;
		var combinedWasNegativeSentToDisplays = TwoToOneSwitchBase.FunctionType.OffFunction;

		// The constructor takes the off function's id first and the on function's id second, which
		// is the reverse of this method's parameter order. For example, for the page-down switch,
		// "PluginPageDownAvailableLed" goes first and "PluginScrollDown" second.
		var result =
			new TwoToOneSwitch(new NetworkFunctionId(offFunctionName, regularity, regular, 0, AssignerFunctionLocation.Surface),
			                   new NetworkFunctionId(onFunctionName, regularity, regular, 0, AssignerFunctionLocation.Surface),
			                   new FunctionId(combinedSwitchName, regularity, regular),
			                   GroupBuilder.LedOnId,
			                   null,
			                   onIsNegative,
			                   offIsNegative,
			                   combinedIsNegative,
			                   combinedWasNegativeSentToDisplays);

		return result;
	}


	public static TwoToOneSwitch CreateLockedInputOutputTwoToOneSwitch(
		FunctionId onFunctionId,
		FunctionId offFunctionId,
		FunctionId combinedSwitchId)
	{
		// This uses the same mapping as the name-based overload: input and legends come from the
		// on function, and output and colour come from the off function.
		var onIsNegative = TwoToOneSwitchBase.FunctionType.OnFunction;
		var offIsNegative = TwoToOneSwitchBase.FunctionType.OffFunction;
		var combinedIsNegative = TwoToOneSwitchBase.FunctionType.OnFunction;
		var combinedWasNegativeSentToDisplays = TwoToOneSwitchBase.FunctionType.OffFunction;

		// As in the other overload, the off id is passed before the on id. The ids are wrapped
		// unchanged, with no Surface location added here.
		var result =
			new TwoToOneSwitch(new NetworkFunctionId(offFunctionId),
			                   new NetworkFunctionId(onFunctionId),
			                   combinedSwitchId,
			                   GroupBuilder.LedOnId,
			                   null,
			                   onIsNegative,
			                   offIsNegative,
			                   combinedIsNegative,
			                   combinedWasNegativeSentToDisplays);

		return result;
	}
}
}
