/*
 * Declares the grouping for the UF1 master strip's configuration. A controller-level parent
 * control group holds a per-DAW child for every DAW regular. A controller-level parent function
 * group holds a per-layer child for every UF layer regular. Each control child lists the
 * auto-select, fader selection range and layer option controls, and each function child lists the
 * matching auto-select, channel range and layer option selection functions.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1.MasterStrip
{
    public class Uf1MasterStripAssignmentGroups:GroupBuilder
    {
        public static ControlGroupId ParentControlGroupId { get; } =
            new ControlGroupId("Uf1MasterStripCtrlsParent", AssignerRegularity.Controller, regular: 1);

        protected override void BuildControlGroups()
        {
            var ctrlsParent = new ControlGroup(ParentControlGroupId);
            // One child group per DAW regular, so each DAW keeps its own set of the three
            // controls.
            foreach (var regNum in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
            {
                var ctrlsGroup = new ControlGroup("PerDawUf1MasterStripConfig", AssignerRegularity.Daw, regNum);
                ctrlsParent.AddControlGroup(ctrlsGroup);

                ctrlsGroup.AddControl("Uf1MasterStripSelectedChannel.AutoSelModeCtrl");
                ctrlsGroup.AddControl("Uf1MasterStripSelectedChannel.FaderSelRangeCtrl");
                ctrlsGroup.AddControl("Uf1MasterStripSelectedChannel.LayerOptionCtrl");
            }
        }

        public static FunctionGroupId ParentFunctionGroupId { get; } = new FunctionGroupId("Uf1MasterStripFuncsParent",
            AssignerRegularity.Controller, regular: 1);

        protected override void BuildFunctionGroups()
        {
            var funcsParent = new FunctionGroup(ParentFunctionGroupId);
            // Functions are grouped per UF layer rather than per DAW, so each layer has its own
            // copy of the three functions.
            foreach (var regNum in AssignerRegularityHelper.AllRegulars(AssignerRegularity.UfLayer))
            {
                var funcsGroup = new FunctionGroup("PerLayerUf1MasterStripConfig", AssignerRegularity.UfLayer, regNum);
                funcsParent.AddFunctionGroup(funcsGroup);

                funcsGroup.AddFunction("Uf1MasterStripAutoSelect");
                funcsGroup.AddFunction("Uf1MasterStripChanRange");
                funcsGroup.AddFunction("LayerOptionSelection");
            }
        }
    }
}
