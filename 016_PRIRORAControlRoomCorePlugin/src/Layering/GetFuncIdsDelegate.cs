/*
 * Delegate type for a parameterless source of FunctionId values.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public delegate IEnumerable<FunctionId> GetFuncIdsDelegate();
}
