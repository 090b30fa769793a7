/*
 * Defines the PRIRORA12 device test set, whose controls are created on its first activation by
 * looping over the regulars of three regularities. Every control it registers is read-write, so
 * Set accepts input for each of them and Info lists their input options.
 */
namespace PRIRORA.ControlRoomCore.DeviceTest
{
    /// <summary>
    /// Device test set named "PRIRORA12"; registers one read-write test control per regular of
    /// each hardware function it exercises.
    /// </summary>
    public class Prirora12DeviceTestCommands : global::ControlRoomCore.DeviceTest.DeviceTestCommands
    {
        public Prirora12DeviceTestCommands() : base("PRIRORA12")
        {
        }

        protected override void CreateTestControls()
        {
            // Registers one PhantomPower control per analogue-input regular; each name ends with
            // its regular, so the names stay distinct.
            foreach (int aio in NetworkTypes.AssignerRegularityHelper.AllRegulars(NetworkTypes.AssignerRegularity.PerPrirora12AnalogueInput))
            {
                RegisterTestControlAndFuncId(new global::ControlRoomCore.DeviceTest.TestControlAndFuncId("PhantomPower", NetworkTypes.AssignerRegularity.PerPrirora12AnalogueInput, aio, global::ControlRoomCore.DeviceTest.TestControlMode.ReadWrite));
            }
            // Registers three controls for each TestMode regular, so n regulars give 3n controls
            // that share the regular but differ in function name.
            foreach (int psAndBrown in NetworkTypes.AssignerRegularityHelper.AllRegulars(NetworkTypes.AssignerRegularity.TestMode))
            {
                RegisterTestControlAndFuncId(new global::ControlRoomCore.DeviceTest.TestControlAndFuncId("PowerRailControl", NetworkTypes.AssignerRegularity.TestMode, psAndBrown, global::ControlRoomCore.DeviceTest.TestControlMode.ReadWrite));
                RegisterTestControlAndFuncId(new global::ControlRoomCore.DeviceTest.TestControlAndFuncId("Plus48vTrip", NetworkTypes.AssignerRegularity.TestMode, psAndBrown, global::ControlRoomCore.DeviceTest.TestControlMode.ReadWrite));
                RegisterTestControlAndFuncId(new global::ControlRoomCore.DeviceTest.TestControlAndFuncId("BrownoutTest", NetworkTypes.AssignerRegularity.TestMode, psAndBrown, global::ControlRoomCore.DeviceTest.TestControlMode.ReadWrite));
            }
            // Talkback follows the same pattern, with one control per talkback-channel regular.
            foreach (int talkback in NetworkTypes.AssignerRegularityHelper.AllRegulars(NetworkTypes.AssignerRegularity.PerPrirora12TalkbackChan))
            {
                RegisterTestControlAndFuncId(new global::ControlRoomCore.DeviceTest.TestControlAndFuncId("Talkback", NetworkTypes.AssignerRegularity.PerPrirora12TalkbackChan, talkback, global::ControlRoomCore.DeviceTest.TestControlMode.ReadWrite));
            }
        }
    }
}
