using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.HuiPluginEditor
{
    /// <summary>
    /// The Insert keys of one port's strips. Presses and releases of any of them are passed on by
    /// the port's "Insert.InputNotify" function, so the plugin editor sees an insert being chosen
    /// before the DAW answers; each key also gets a single-press switch (press and release in
    /// one) for controls that pulse it.
    /// </summary>
    public class InsertSwitchManager
    {
        private readonly SwitchInputNotifierManager m_insertInputNotifierManager =
            new DawPortSwitchInputNotifierManager(SwitchEventType.Press, SwitchEventType.Release);

        public InsertSwitchManager(int port)
        {
            m_insertInputNotifierManager.AddInputNotifierFunction(
                new SwitchValueSenderAssignerFunction(new FunctionId("Insert.InputNotify", AssignerRegularity.PerDawControlMidiPort, port)));
        }

        public DawAssignerFunction AddInsertFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
                                                     DawControlMessage dawControlMessage, string singlePressSwitchName)
        {
            var insertFunction = new InputNotifierSwitchLedDawAssignerFunction(new FunctionId(name, regularity, regular, index), legends,
                                                                                dawControlMessage, m_insertInputNotifierManager);
            new PressReleaseSwitch(insertFunction.Id, singlePressSwitchName);
            return insertFunction;
        }
    }
}
