/*
 * Contract for clearing, replacing and relabelling functions held at integer positions, optionally
 * reapplying functions after a replacement.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	public interface IReplaceFunction
	{
		void Clear();
		void ReplaceFunction(int index, FunctionId newId, bool reapplyFunctions = true);
		void RenameFunction(int index, string functionLabel);
	}
}
