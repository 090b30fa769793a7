/*
 * Abstract group-builder base that holds the parent control group and function group given at
 * construction, for subclasses to read.
 */
using PRIRORA.AssignerGroups;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public abstract class ControlRoomGuiGroupBuilder : GroupBuilder
    {
        protected ControlGroup ParentControlGroup { get; }
        protected FunctionGroup ParentFunctionGroup { get; }

        /// <summary>
        /// Both arguments are stored as passed, and the get-only properties keep them fixed
        /// afterwards.
        /// </summary>
        protected ControlRoomGuiGroupBuilder(ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup)
        {
            ParentControlGroup = parentControlGroup;
            ParentFunctionGroup = parentFunctionGroup;
        }
    }
}
