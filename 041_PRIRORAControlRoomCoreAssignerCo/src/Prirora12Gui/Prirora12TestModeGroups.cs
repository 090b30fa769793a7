/*
 * Declares the controls and functions for a GUI test mode: three encoders, three switches for each
 * of channels 1 to 4, five unnumbered switches, and three meters. Names are built with
 * string.Format in nested loops. Both builders add 24 entries in matching order. The control list
 * starts with ActivateTileTestMode, and the function list starts with GroupBuilder.LedOnId.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui
{
    public class Prirora12TestModeGroups : GroupBuilder
    {    
        protected override void BuildControlGroups()
        {
            // The parent group id uses regular 1 and index 0 with the Prirora12Gui regularity.
            ControlGroup parentControlGroup = new ControlGroup(new ControlGroupId("Prirora12.Controls", AssignerRegularity.Prirora12Gui, 1, 0));

            AssignerRegularity prirora12GuiRegularity = AssignerRegularity.Prirora12Gui;
            // This is the only control added with an explicit regular, 1. The others use the
            // overload without a regular argument.
            parentControlGroup.AddControl("ActivateTileTestMode", prirora12GuiRegularity, 1);

            parentControlGroup.AddControl("Evratix.Prirora12.Monitor.Encoder", prirora12GuiRegularity);
            parentControlGroup.AddControl("Evratix.Prirora12.HeadphoneA.Encoder", prirora12GuiRegularity);
            parentControlGroup.AddControl("Evratix.Prirora12.HeadphoneB.Encoder", prirora12GuiRegularity);

            // The channel is the outer loop and the switch kind the inner loop. The order is
            // therefore Plus48v1, Line1, Hpf1, Plus48v2 and so on. Channel 3 with Line gives
            // "Evratix.Prirora12.Line3.Switch". The loops add 12 controls in all.
            foreach (int i in new[] { 1, 2, 3, 4 })
            {
                foreach (string switchBaseName in new[] { "Plus48v", "Line", "Hpf" })
                {
                    parentControlGroup.AddControl(string.Format("Evratix.Prirora12.{0}{1}.Switch", switchBaseName, i), prirora12GuiRegularity);
                }
            }

            // These five switches have no channel number. For example, "Talk" gives
            // "Evratix.Prirora12.Talk.Switch".
            foreach (string switchBaseName in new[] { "Cut", "Alt", "Talk", "InstrJack1", "InstrJack2" })
            {
                parentControlGroup.AddControl(string.Format("Evratix.Prirora12.{0}.Switch", switchBaseName), prirora12GuiRegularity);
            }         

            // There are three meter controls; the first covers analogue inputs 1 and 2 together.
            parentControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue1and2.Signal", prirora12GuiRegularity);
            parentControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue3.Signal", prirora12GuiRegularity);
            parentControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue4.Signal", prirora12GuiRegularity);
        }

        protected override void BuildFunctionGroups()
        {
            FunctionGroup parentFunctionGroup = new FunctionGroup(new FunctionGroupId("Prirora12.TestFunctions", AssignerRegularity.Prirora12Gui, 1, 0));

            AssignerRegularity prirora12GuiRegularity = AssignerRegularity.Prirora12Gui;
            // The first function is the shared LedOnId from GroupBuilder, added as an id rather
            // than as a name with this regularity.
            parentFunctionGroup.AddFunction(GroupBuilder.LedOnId);

            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.Monitor", prirora12GuiRegularity);
            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA", prirora12GuiRegularity);
            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB", prirora12GuiRegularity);

            // The loop order matches the control loop, so
            // "Evratix.Prirora12.TestPushSwitchFunction.Hpf2" lands in the same list position as
            // "Evratix.Prirora12.Hpf2.Switch".
            foreach (int i in new[] { 1, 2, 3, 4 })
            {
                foreach (string switchFunctionBaseName in new[] { "Plus48v", "Line", "Hpf" })
                {
                    parentFunctionGroup.AddFunction(string.Format("Evratix.Prirora12.TestPushSwitchFunction.{0}{1}", switchFunctionBaseName, i), prirora12GuiRegularity);
                }
            }
            foreach (string switchFunctionBaseName in new[] { "Cut", "Alt", "Talk", "InstrJack1", "InstrJack2" })
            {
                parentFunctionGroup.AddFunction(string.Format("Evratix.Prirora12.TestPushSwitchFunction.{0}", switchFunctionBaseName), prirora12GuiRegularity);
            }

            // The three meter functions reuse the TestAbsEncoderFunction names with an analogue
            // suffix. They pair by position with the three meter controls.
            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.Monitor.Analogue1And2", prirora12GuiRegularity);
            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA.Analogue3", prirora12GuiRegularity);
            parentFunctionGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB.Analogue4", prirora12GuiRegularity);
        }
    }
}
