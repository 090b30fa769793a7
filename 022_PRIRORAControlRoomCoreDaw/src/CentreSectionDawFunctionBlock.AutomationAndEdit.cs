/*
 * Registers the centre section's automation-mode and edit-key assigner functions, one method per
 * group, each taking the same regularity and regular values so that every FunctionId it builds
 * differs only by its name. Each function is a SwitchLedDawAssignerFunction that ties a
 * DawControlMessage and a set of legends to an id and is handed to StoreAssignerFunction. The
 * automation group also stores an LED colour per function and finishes by building a
 * VirtualDawAutoOffFunction from the Ids of functions made earlier in the same call. In the edit
 * group, the four modifier keys are each also wrapped in a MomentaryToLatchSwitch under a "Latch."
 * name.
 */
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw.Functions;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.AssignerLib.Adaptors;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// Builds seven automation functions: AutoOff, AutoRead, AutoWrite, AutoLatch, AutoTouch,
        /// AutoTrim and DoublePressAutoRead. It then builds one VirtualDawAutoOffFunction over five
        /// of them. Each switch passes true as its fourth constructor argument, and each is stored
        /// with an LED colour: Red, White, GreenHigh, YellowHigh or DawCommandAutomation.
        /// </summary>
        private void CreateAutomationSetterFunctions(AssignerRegularity regularity, int regular)
        {
            // Legends are looked up by the message they describe. AutoOff is the one exception: it
            // uses the static s_autoOffLegends instead of a lookup here.
            var readLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutomationRead);
            var writeLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutomationWrite);
            var latchLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutomationLatch);
            var touchLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutomationTouch);
            var trimLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutomationTrim);

            // AutoOff is stored straight away with no local, because nothing later in this method
            // needs its Id.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("AutoOff", regularity, regular), s_autoOffLegends,
                                                 DawControlMessage.AutomationOff,
                                                 true),
                LedColourType.DawCommandAutomation);

            // Read, write, latch and touch are kept in locals, because their Ids are passed to the
            // virtual auto-off function at the end of the method.
            var autoReadFunction =
                new SwitchLedDawAssignerFunction(new FunctionId("AutoRead", regularity, regular), readLegends,
                                                 DawControlMessage.AutomationRead,
                                                 true);
            StoreAssignerFunction(autoReadFunction, LedColourType.Red);

            var autoWriteFunction =
                new SwitchLedDawAssignerFunction(new FunctionId("AutoWrite", regularity, regular), writeLegends,
                                                 DawControlMessage.AutomationWrite,
                                                 true);
            StoreAssignerFunction(autoWriteFunction, LedColourType.White);
            // Latch is stored with White, the same colour as write, so the colour alone does not
            // tell these two modes apart.
            var autoLatchFunction =
                new SwitchLedDawAssignerFunction(new FunctionId("AutoLatch", regularity, regular), latchLegends,
                                                 DawControlMessage.AutomationLatch,
                                                 true);
            StoreAssignerFunction(autoLatchFunction, LedColourType.White);
            var autoTouchFunction =
                new SwitchLedDawAssignerFunction(new FunctionId("AutoTouch", regularity, regular), touchLegends,
                                                 DawControlMessage.AutomationTouch,
                                                 true);
            StoreAssignerFunction(autoTouchFunction, LedColourType.GreenHigh);
            // Trim is stored inline, so its Id is not among those passed to
            // VirtualDawAutoOffFunction below.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("AutoTrim", regularity, regular), trimLegends,
                                                 DawControlMessage.AutomationTrim,
                                                 true),
                LedColourType.YellowHigh);
            // The double-press function reuses readLegends and the Red colour from AutoRead. It
            // sends AutomationDoubleRead instead, so the only difference from AutoRead is the
            // message sent.
            var autoDoubleReadFunction =
                new SwitchLedDawAssignerFunction(new FunctionId("DoublePressAutoRead", regularity, regular), readLegends,
                                                 DawControlMessage.AutomationDoubleRead,
                                                 true);
            StoreAssignerFunction(autoDoubleReadFunction, LedColourType.Red);

            // The virtual function is not stored through StoreAssignerFunction here. It receives
            // the name "VirtualAutoOff", the same regularity and regular values, a 0 argument, the
            // auto-off legends and five Ids in this order: read, double-read, write, latch, touch.
            // These functions must therefore be built before it.
            new VirtualDawAutoOffFunction("VirtualAutoOff", regularity, regular, 0, s_autoOffLegends, autoReadFunction.Id,
                                          autoDoubleReadFunction.Id, autoWriteFunction.Id, autoLatchFunction.Id, autoTouchFunction.Id);
        }

        /// <summary>
        /// Builds sixteen edit functions, one per legend lookup below. Each is stored without a
        /// colour argument, unlike the automation functions.
        /// </summary>
        private void CreateEditFunctions(AssignerRegularity regularity, int regular)
        {
            var editAlt = DawCommandLegends.LookUpLegends(DawControlMessage.EditAlt);
            var editControl = DawCommandLegends.LookUpLegends(DawControlMessage.EditControl);
            var editShift = DawCommandLegends.LookUpLegends(DawControlMessage.EditShift);
            var editOption = DawCommandLegends.LookUpLegends(DawControlMessage.EditOption);
            var editUndo = DawCommandLegends.LookUpLegends(DawControlMessage.EditUndo);
            var editSave = DawCommandLegends.LookUpLegends(DawControlMessage.EditSave);
            var editCapture = DawCommandLegends.LookUpLegends(DawControlMessage.EditCapture);
            var editPaste = DawCommandLegends.LookUpLegends(DawControlMessage.EditPaste);
            var editCut = DawCommandLegends.LookUpLegends(DawControlMessage.EditCut);
            var editRedo = DawCommandLegends.LookUpLegends(DawControlMessage.EditRedo);
            var editSeparate = DawCommandLegends.LookUpLegends(DawControlMessage.EditSeparate);
            var editCopy = DawCommandLegends.LookUpLegends(DawControlMessage.EditCopy);
            var editDelete = DawCommandLegends.LookUpLegends(DawControlMessage.EditDelete);
            var editMode = DawCommandLegends.LookUpLegends(DawControlMessage.EditMode);
            var editTool = DawCommandLegends.LookUpLegends(DawControlMessage.EditTool);
            // The Revert key uses the LogicRevert message and its legends, not an Edit message.
            var editRevert = DawCommandLegends.LookUpLegends(DawControlMessage.LogicRevert);

            // Edit buttons ============
            var edShift =
                new SwitchLedDawAssignerFunction(new FunctionId("EdShift", regularity, regular), editShift,
                                                 DawControlMessage.EditShift,
                                                 true);
            // Each modifier is stored before it is wrapped, and the wrapper takes its Id rather
            // than the function object. The order is the same for Option, Alt and Control.
            StoreAssignerFunction(edShift);
            // The latch wrapper's name is the function name with a "Latch." prefix, for example
            // "EdShift" becomes "Latch.EdShift".
            new MomentaryToLatchSwitch(edShift.Id, "Latch.EdShift");
            // Unlike EdShift, Option, Alt and Control pass no fourth argument, so they take the
            // constructor's default for that parameter.
            var edOption =
                new SwitchLedDawAssignerFunction(new FunctionId("EdOption", regularity, regular), editOption,
                                                 DawControlMessage.EditOption);
            StoreAssignerFunction(edOption);
            // The object created here is not kept in a local, the same as the other three latch
            // wrappers.
            new MomentaryToLatchSwitch(edOption.Id, "Latch.EdOption");
            var edAlt =
                new SwitchLedDawAssignerFunction(new FunctionId("EdAlt", regularity, regular), editAlt,
                                                 DawControlMessage.EditAlt);
            StoreAssignerFunction(edAlt);
            new MomentaryToLatchSwitch(edAlt.Id, "Latch.EdAlt");
            var edControl =
                new SwitchLedDawAssignerFunction(new FunctionId("EdControl", regularity, regular), editControl,
                                                 DawControlMessage.EditControl);
            StoreAssignerFunction(edControl);
            new MomentaryToLatchSwitch(edControl.Id, "Latch.EdControl");
            // From here on, each edit key is a plain one-to-one pairing of legend, message and id.
            // None of these keys gets a latch wrapper or a fourth argument.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdUndo", regularity, regular), editUndo,
                                                 DawControlMessage.EditUndo));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdSave", regularity, regular), editSave,
                                                 DawControlMessage.EditSave));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdCapture", regularity, regular), editCapture,
                                                 DawControlMessage.EditCapture));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdCut", regularity, regular), editCut,
                                                 DawControlMessage.EditCut));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdPaste", regularity, regular), editPaste,
                                                 DawControlMessage.EditPaste));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdSeparate", regularity, regular), editSeparate,
                                                 DawControlMessage.EditSeparate));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdCopy", regularity, regular), editCopy,
                                                 DawControlMessage.EditCopy));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdDelete", regularity, regular), editDelete,
                                                 DawControlMessage.EditDelete));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdMode", regularity, regular), editMode,
                                                 DawControlMessage.EditMode));
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("EdTool", regularity, regular), editTool,
                                                 DawControlMessage.EditTool));
            // Redo and Revert use ids without the "Ed" prefix that every other edit id in this
            // method carries. Anything looking up these functions by name must use "Redo" and
            // "Revert".
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("Redo", regularity, regular), editRedo,
                                                 DawControlMessage.EditRedo));
            // Revert is the last function registered. Its id is built from the same regularity and
            // regular values as every other id in this call.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(new FunctionId("Revert", regularity, regular), editRevert,
                                                 DawControlMessage.LogicRevert));
        }
    }
}
