/*
 * A plugin function group that follows one selected plugin instance. It owns a selection control,
 * named after the group with a fixed suffix, that can be assigned to a function reporting the
 * current instance. Each reported change stores the new instance, re-applies the group's functions
 * under the group content lock, and switches the optional swapper to the instance's regularity.
 * Every member uses slot 0, because the mapping always returns the single selected instance
 * whatever slot is asked for.
 */
using System;

using PRIRORA.NetworkTypes;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    internal class SelectedPluginFunctionGroup : PluginFunctionGroup
    {
        /// <summary>
        /// Appended to the group name to build the selection control's name. The control keeps the
        /// group's regularity, regular and index.
        /// </summary>
        public const string ControlNameSuffix = ".SelectedPluginGroupCtrl";

        private readonly DisplayIfValidEventAssignerControl m_selectionControl;
        /// <summary>
        /// Null until a selection arrives, and set back to null when the selection is cleared.
        /// While it is null, every encoded member maps to the blank function.
        /// </summary>
        private RegularAndRegularity m_selectedPluginRegularityAndRegular;

        public ControlId SelectionControlId => m_selectionControl.Id;

        public SelectedPluginFunctionGroup(string name, AssignerRegularity regularity, int regular, int index, AssignerRegularity pluginRegularity, PluginFunctionGroupGroupSwapper groupSwapper = null)
            : this(new FunctionGroupId(name, regularity, regular, index), pluginRegularity, groupSwapper)
        { }

        public SelectedPluginFunctionGroup(FunctionGroupId functionGroupId, AssignerRegularity pluginRegularity, PluginFunctionGroupGroupSwapper groupSwapper = null)
            : base(functionGroupId, pluginRegularity, groupSwapper)
        {
            m_selectionControl = new DisplayIfValidEventAssignerControl(new ControlId(functionGroupId.Name + ControlNameSuffix, functionGroupId.Regularity, functionGroupId.Regular, functionGroupId.Index));
            m_selectionControl.DisplayIfValidChanged += SelectedPluginChanged;
        }

        public SelectedPluginFunctionGroup(string name, AssignerRegularity regularity, int regular, int index, AssignerRegularity pluginRegularity, FunctionId selectedPluginFunctionId, PluginFunctionGroupGroupSwapper groupSwapper = null)
            : this(new FunctionGroupId(name, regularity, regular, index), pluginRegularity, selectedPluginFunctionId, groupSwapper)
        { }

        /// <summary>
        /// Assigns the selection control to the given function, so the group follows that
        /// function's value from construction.
        /// </summary>
        public SelectedPluginFunctionGroup(FunctionGroupId functionGroupId, AssignerRegularity pluginRegularity, FunctionId selectedPluginFunctionId, PluginFunctionGroupGroupSwapper groupSwapper = null)
            : this(functionGroupId, pluginRegularity, groupSwapper)
        {
            Assigner.TheAssigner.AssignById(m_selectionControl, selectedPluginFunctionId);
        }

        public FunctionGroup AddPluginFunction(string functionName, int? index = null, AssignerFunctionLocation? location = null)
        {
            AddMappedPluginFunction(functionName, 0, index, location);
            return this;
        }

        public FunctionGroup AddFunctionOrBlankIfNoPlugin(FunctionId functionId)
        {
            AddMappedFunctionOrBlankIfNoPlugin(functionId, 0);
            return this;
        }

        /// <summary>
        /// Only RegularityRegularValueEventArgs or null are expected, and null clears the
        /// selection. The field is set before the functions are re-applied, because
        /// GetMappedPluginRegularityAndRegular reads it. The swap happens after the lock is
        /// released.
        /// </summary>
        private void SelectedPluginChanged(object sender, ValueEventArgs e)
        {
            var rre = e as RegularityRegularValueEventArgs;
            PriroraAssert.Assert(e == null || rre != null);
            m_selectedPluginRegularityAndRegular = rre?.RegularAndRegularity;
            lock (GroupManager.GroupContentLock)
            {
                ApplyContainedFunctionsToAllControlGroups();
            }

            ApplyGroupForPluginRegularity(m_selectedPluginRegularityAndRegular?.Regularity);
        }

        /// <summary>
        /// The slot number is ignored; every slot maps to the one selected instance.
        /// </summary>
        protected override RegularAndRegularity GetMappedPluginRegularityAndRegular(int regularToMap)
        {
            return m_selectedPluginRegularityAndRegular;
        }

        protected internal override void ShowInfo()
        {
            base.ShowInfo();
            Console.WriteLine($"Selected Plugin instance: {m_selectedPluginRegularityAndRegular}");
        }
    }
}
