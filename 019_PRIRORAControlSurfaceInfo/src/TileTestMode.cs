/*
 * Holds the tile test-mode control: a function named "TileTestMode" whose value is a
 * TileTestModeType, starting at Off. The value can change three ways. Four EnumToSwitch controls
 * map named switches to Off, Interactive, Soak and WhackAMole; valid input to the function is
 * echoed to displays; and the TEST command level under TileConfig sends each mode directly.
 * TileAssignment binds its monitors by this function's name, and TileInfo obtains the instance
 * through Singleton<TileTestMode>.Instance.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlSurfaceInfo
{
  public class TileTestMode: Singleton<TileTestMode>
  {
    public TileTestMode()
    {
      // NotSet regularity with regular 0 and index 0, the same values TileAssignment passes when
      // it assigns by the name "TileTestMode".
      m_testModeAssignerFunction = new TestModeAssignerFunction("TileTestMode", AssignerRegularity.NotSet, 0, 0);

      CreateTypeSwitches(AssignerRegularity.NotSet, 0);

      CmdLevel configLevel = new CmdLevel("TEST", "Tile test mode commands");
      configLevel.AddCmd(new Cmd("Off", "Disable Test Mode", TestModeOffCmd));
      configLevel.AddCmd(new Cmd("Test", "Enable Interactive Test Mode", TestModeOnCmd));
      configLevel.AddCmd(new Cmd("Soak", "Enable Soak Test Mode", TestModeSoakCmd));
      configLevel.AddCmd(new Cmd("Mole", "Enable Whack-A-Mole Test Mode", TestModeMoleCmd));
      Singleton<Interp>.Instance.FindOrAddLevel("TileConfig", "Tile config diagnostics").AddCmd(configLevel);
    }

    /// <summary>
    /// Function holding the test-mode value. It is displayed as an enum with initial value Off,
    /// valid input and output, no units and the LED off.
    /// </summary>
    private class TestModeAssignerFunction:AssignerFunction
    {
      public TestModeAssignerFunction(string name, AssignerRegularity regularity, int regular, int index) : base(name,
                                      regularity,
                                      regular,
                                      index,
                                      DisplayAs.DisplayAsEnum,
                                      new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Off),
                                      InputValidity.InputValid,
                                      OutputValidity.OutputValid,
                                      DisplayUnits.None,
                                      LedColourType.Off,
                                      true)
      {
      }

      /// <summary>
      /// A value that is not a TileTestModeType is logged and dropped, leaving displays unchanged.
      /// Any valid mode is sent on to displays as received.
      /// </summary>
      protected internal override void Input(ValueEventArgs e)
      {
        EnumValueEventArgs<TileTestModeType> evea = e as EnumValueEventArgs<TileTestModeType>;
        if (evea == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, "Input received value of unsupported type {0}", e.GetType());
          return;
        }

        s_trace.TraceEvent(TraceEventType.Information, 0,
                           "About to apply tile test mode: {0}.",
                           evea.EnumValueName);
        SendToDisplays(evea);
      }
    }

    /// <summary>
    /// Each switch ties named switches to one TileTestModeType value on the "TileTestMode"
    /// function. The Mole switch gets three alternative names and the others one. The created
    /// objects are not kept in fields here.
    /// </summary>
    private void CreateTypeSwitches(AssignerRegularity regularity, int regular)
    {
      new EnumToSwitch<TileTestModeType>("TileTestMode",
                                         regularity, regular, 0,
                                         "TileTestOff", new[] { "Off" },
                                         TileTestModeType.Off,
                                         null, null,
                                         true, false);
      new EnumToSwitch<TileTestModeType>("TileTestMode",
                                         regularity, regular, 0,
                                         "TileTestOn", new[] { "Test" },
                                         TileTestModeType.Interactive,
                                         null, null,
                                         true, false);
      new EnumToSwitch<TileTestModeType>("TileTestMode",
                                         regularity, regular, 0,
                                         "TileTestSoak", new[] { "Soak" },
                                         TileTestModeType.Soak,
                                         null, null,
                                         true, false);
      new EnumToSwitch<TileTestModeType>("TileTestMode",
                                         regularity, regular, 0,
                                         "TileTestMole", new[] { "Mole", "WhckMole", "Whack a Mole" },
                                         TileTestModeType.WhackAMole,
                                         null, null,
                                         true, false);
    }

    /// <summary>
    /// Calling this through Singleton&lt;TileTestMode&gt;.Instance is enough to run the
    /// constructor.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// The terminal commands skip Input and its type check, sending the chosen mode straight to
    /// displays.
    /// </summary>
    private void TestModeOffCmd()
    {
      m_testModeAssignerFunction?.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Off));
    }

    private void TestModeOnCmd()
    {
      m_testModeAssignerFunction
        ?.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Interactive));
    }

    private void TestModeSoakCmd()
    {
      m_testModeAssignerFunction
        ?.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Soak));
    }

    private void TestModeMoleCmd()
    {
      m_testModeAssignerFunction
        ?.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.WhackAMole));
    }

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileTestMode", SourceLevels.Information);

    /// <summary>
    /// Assigned only in the constructor; all four command handlers send through it.
    /// </summary>
    private readonly TestModeAssignerFunction m_testModeAssignerFunction;
  }
}
