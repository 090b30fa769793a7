/*
 * Declares two parallel lists for the Prirora12 tiles. The control list holds a test-mode entry,
 * three encoders, four strip groups of three switches, a group of three user keys, two instrument
 * jacks and three meters. Each function list gives every one of those entries a function. The
 * standard list fills unused slots with NoFunctionId or blank groups, while the test list gives
 * every slot a named test function. For the positional matching to hold, the entry counts must
 * stay equal section by section across the two methods.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui
{
    /// <summary>
    /// Builds the page group and the test group for the Prirora12 tiles. Entries are matched by
    /// position across control and function groups, so order and count matter.
    /// </summary>
    public class Prirora12TileGroups : GroupBuilder
    {
        protected override void BuildControlGroups()
        {
            // Every control and group id built in this method shares this regularity and regular
            // 1.
            const AssignerRegularity regularity = AssignerRegularity.Prirora12_Legacy;

            //build page control group
            var rootControlGroup = new ControlGroup(new ControlGroupId("Prirora12.Controls", regularity, 1, 0));

            // First entry of the page group. It lines up with LedOffId in the standard function
            // list and with LedOnId in the test list.
            rootControlGroup.AddControl("ActivateTileTestMode", regularity, 1, 0);

            //for encoders:
            rootControlGroup.AddControl("Evratix.Prirora12.Monitor.Encoder", regularity, 1, 0);
            rootControlGroup.AddControl("Evratix.Prirora12.HeadphoneA.Encoder", regularity, 1, 0);
            rootControlGroup.AddControl("Evratix.Prirora12.HeadphoneB.Encoder", regularity, 1, 0);

            //for strips, 4 input groups...
            for (int channel = 1; channel <= 4; ++channel)
            {
                // The group index is channel - 1, so channels 1 to 4 get indexes 0 to 3. This
                // matches the stripIndex - 1 used by the test strip groups.
                var inputControlGroup = new ControlGroup("Prirora12.StripControlGroup", regularity, 1, channel - 1);
                string[] switchNames = { "Plus48v", "Line", "Hpf" };
                foreach (string switchName in switchNames)
                {
                    // Builds names such as Evratix.Prirora12.Plus48v1.Switch for channel 1. The
                    // test strip group builds TestPushSwitchFunction.Plus48v1 from the same three
                    // prefixes in the same order.
                    inputControlGroup.AddControl(string.Format("Evratix.Prirora12.{0}{1}.Switch", switchName, channel), regularity, 1, 0);
                }

                rootControlGroup.AddControlGroup(inputControlGroup);
            }

            //user keys
            var userKeysControlGroup = new ControlGroup("Prirora12.UserKeyControlGroup", regularity, 1, 0);
            string[] userKeyNames = { "Cut", "Alt", "Talk" };
            foreach (string userKeyId in userKeyNames)
            {
                // Yields Evratix.Prirora12.Cut.Switch, then Alt, then Talk. The standard list
                // pairs these with UserKey indexes 1 to 3 in that order.
                userKeysControlGroup.AddControl("Evratix.Prirora12." + userKeyId + ".Switch", regularity, 1, 0);
            }
            rootControlGroup.AddControlGroup(userKeysControlGroup);

            //instrument jacks
            rootControlGroup.AddControl("Evratix.Prirora12.InstrJack1.Switch", regularity, 1, 0);
            rootControlGroup.AddControl("Evratix.Prirora12.InstrJack2.Switch", regularity, 1, 0);

            //analogue meters
            rootControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue1and2.Signal", regularity, 1, 0);
            rootControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue3.Signal", regularity, 1, 0);
            rootControlGroup.AddControl("Evratix.Prirora12.Meter.Analogue4.Signal", regularity, 1, 0);


        }

        protected override void BuildFunctionGroups()
        {
            const AssignerRegularity regularity = AssignerRegularity.Prirora12_Legacy;

            //build page function group
            var rootFuncGroup = new FunctionGroup(new FunctionGroupId("Prirora12.StandardFunctions", regularity, 1, 0));

            //Colours for gui test segment
            rootFuncGroup.AddFunction(LedOffId);
            // Three placeholders, so the standard list has four leading entries: one for
            // ActivateTileTestMode and one for each encoder.
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);

            //strip regions
            for (int stripIndex = 1; stripIndex <= 4; ++stripIndex)
            {
                // One blank group per strip keeps the four strip control groups matched without
                // giving their switches a standard function.
                rootFuncGroup.AddBlankFunctionGroup();
            }

            //user keys
            var userKeysFunctionGroup = new FunctionGroup("Prirora12.UserKeyStandardFunctionGroup", regularity, 1, 0);
            for (int index = 1; index <= 3; index++)
            {
                // Using the same name with indexes 1, 2 and 3 gives the Cut, Alt and Talk keys
                // separate instances of one function.
                userKeysFunctionGroup.AddFunction("UserKey", regularity, 1, index);
            }

            rootFuncGroup.AddFunctionGroup(userKeysFunctionGroup);
            // Five placeholders for the two instrument jacks and the three meters.
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);
            rootFuncGroup.AddFunction(NoFunctionId);

            //build test function group
            var testFuncGroup = new FunctionGroup(new FunctionGroupId("Prirora12.TestFunctions", AssignerRegularity.Prirora12_Legacy, 1, 0));

            //Colours
            testFuncGroup.AddFunction(LedOnId);
            // LedOnId fills the ActivateTileTestMode slot. These three lines cover the Monitor,
            // HeadphoneA and HeadphoneB encoders in the control order.
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.Monitor", regularity, 1, 0);
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA", regularity, 1, 0);
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB", regularity, 1, 0);

            for (int stripIndex = 1; stripIndex <= 4; ++stripIndex)
            {
                // Index stripIndex - 1 mirrors the strip control groups. funcNamePrefixes must
                // keep the same order as switchNames in BuildControlGroups.
                FunctionGroup bankGroup = new FunctionGroup("Prirora12.StripFunctionGroup", regularity, 1, stripIndex - 1);
                string[] funcNamePrefixes = { "Plus48v", "Line", "Hpf" };
                foreach (string switchString in funcNamePrefixes)
                {
                    bankGroup.AddFunction(string.Format("Evratix.Prirora12.TestPushSwitchFunction.{0}{1}", switchString, stripIndex), regularity, 1, 0);
                }

                testFuncGroup.AddFunctionGroup(bankGroup);
            }

            var userKeysTestFunctionGroup = new FunctionGroup("Prirora12.UserKeyTestFunctionGroup", regularity, 1, 0);
            string[] arr = { "Cut", "Alt", "Talk" };
            foreach (string param in arr)
            {
                // Adds Cut, Alt and Talk in the same order as the user key controls.
                userKeysTestFunctionGroup.AddFunction("Evratix.Prirora12.TestPushSwitchFunction." + param, regularity, 1, 0);
            }
            testFuncGroup.AddFunctionGroup(userKeysTestFunctionGroup);

            //gui functions
            testFuncGroup.AddFunction("Evratix.Prirora12.TestPushSwitchFunction.InstrJack1", regularity, 1, 0);
            testFuncGroup.AddFunction("Evratix.Prirora12.TestPushSwitchFunction.InstrJack2", regularity, 1, 0);
            // The three meter slots get encoder test functions tied to Monitor, HeadphoneA and
            // HeadphoneB, in the same order as the three meter controls.
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.Monitor.Analogue1And2", regularity, 1, 0);
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA.Analogue3", regularity, 1, 0);
            testFuncGroup.AddFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB.Analogue4", regularity, 1, 0);
        }
    }
}
