/*
 * Declares one conversion from a function group name to a FunctionGroupId.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.AssignerGroups
{
	public interface IConvertsToFunctionGroupId
	{
		PRIRORA.NetworkTypes.FunctionGroupId ToFunctionGroupId(string functionGroupName);
	}
}
