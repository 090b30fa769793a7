/*
 * Passes input to the straight-through base function except while the select-assign mode for the
 * same regularity and regular is a pan mode. The current mode is learned from an automatic control
 * assigned to the SelectAssignMode function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.Functions
{
    public class PanModeActivatorFunction : StraightThroughFunction
    {
        private readonly AutoEventAssignerControl m_selectAssignModeControl = new AutoEventAssignerControl(
            "Automatic",
            AssignerRegularity.FullyFlexible, 0, 0);

        /// <summary>
        /// Until the first mode display arrives, this holds the enum's default value, and input is
        /// passed or dropped according to that.
        /// </summary>
        private SelectAssignMode m_currentSelectAssignMode;

        public PanModeActivatorFunction(FunctionId functionId, EventAssignerControl control,
            LedColourType? overrideColour = null, string[] overrideLegends = null,
            bool preserveBlankLegends = true)
            : base(functionId, control, overrideColour, overrideLegends, preserveBlankLegends)
        {
            m_selectAssignModeControl.DisplayChanged += SelectAssignModeOnDisplayChanged;
            Assigner.TheAssigner.AssignById(m_selectAssignModeControl,
                new FunctionId(nameof(SelectAssignMode), functionId.Regularity, functionId.Regular));
        }

        private void SelectAssignModeOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (
                e is EnumValueEventArgs<SelectAssignMode>
                    selectAssignModeArgs)
            {
                m_currentSelectAssignMode = selectAssignModeArgs.EnumValue;
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Input arriving during a pan mode is dropped, not queued.
            if (!m_currentSelectAssignMode.IsPan())
            {
                base.Input(e);
            }
        }
    }
}
