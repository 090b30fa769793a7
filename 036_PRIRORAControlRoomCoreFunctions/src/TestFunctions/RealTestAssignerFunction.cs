/*
 * Test fader that forwards real values to displays and describes its range, acceleration points
 * and inversion in the prepare data. Console SetValue clamps a typed value to the range before
 * sending it, while real input is forwarded as it arrives. Inversion can change later through
 * SetInverted, which can optionally trigger a fresh prepare.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class RealTestAssignerFunction : TestAssignerFunction
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealTestAssignerFunction");

        private static CmdLevel s_realRootCmdLevel = null;
        private readonly double m_minValue;

        private readonly double m_maxValue;
        private readonly double m_accelerateBelow;
        private readonly double m_accelerateAbove;
        private bool m_inverted;

        /// <summary>
        /// Acceleration limits default to NaN. Registering commands reads none of the range fields,
        /// which are set only afterwards.
        /// </summary>
        public RealTestAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, double minValue, double maxValue,
                                        double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, bool inverted = false)
            : base(name, regularity, regular, index)
        {
            InitCommands(name, regularity, regular, index);

            m_minValue = minValue;
            m_maxValue = maxValue;
            m_accelerateBelow = accelerateBelow;
            m_accelerateAbove = accelerateAbove;
            m_inverted = inverted;
        }

        private void InitCommands(string name, AssignerRegularity regularity, int regular, int index)
        {
            var realLevel = new CmdLevel($"{name}_{regularity}_{regular}_{index}", "Real test function commands");
            realLevel.AddCmd(new Cmd("SetValue", "Set the target real value for this function", SetValue,
                                      new MandatoryArgument("value", "A new real value to set for this function")));

            if (s_realRootCmdLevel == null)
            {
                s_realRootCmdLevel = RootCmdLevel.FindOrAddLevel("Faders", "Access to Real Test Function Commands");
            }

            s_realRootCmdLevel.AddCmd(realLevel);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is RealValueEventArgs realValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "New real value  : {0}.", realValueEventArgs.RealValue);
                // Input values are not clamped to the min and max, unlike SetValue.
                SendToDisplays(realValueEventArgs);
            }
        }

        public void SetInverted(bool inverted, bool prepareAgain = false)
        {
            // Nothing happens when the flag is unchanged; with prepareAgain false, the new flag is
            // picked up only at the next CollatePrepareData.
            if (m_inverted != inverted)
            {
                m_inverted = inverted;

                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        protected override void CollatePrepareData()
        {
            // Creates the RealPrepareEventArgs on first use and reuses it afterwards; the fields
            // are refilled on every call before the base class finishes collation.
            if (PrepareData == null)
                // ReSharper disable once RedundantCast - more readable.
                PrepareData = (PrepareEventArgs)new RealPrepareEventArgs();
            var realPrepareData = PrepareData as RealPrepareEventArgs;
            // Travel and scaled ranges get the same limits; for example, min -10 and max 6 set
            // both ranges to -10..6.
            realPrepareData.TravelMin = realPrepareData.ScaledMin = m_minValue;
            realPrepareData.TravelMax = realPrepareData.ScaledMax = m_maxValue;
            realPrepareData.AccelerateBelow = m_accelerateBelow;
            realPrepareData.AccelerateAbove = m_accelerateAbove;
            realPrepareData.TravelInverted = m_inverted;
            base.CollatePrepareData();
        }

        private void SetValue(UserArgumentValues args)
        {
            args.GetDoubleValueForArgument("value", out double value);
            // Clamping example: with a range of 0 to 10, input 12 logs a warning and sends 10, and
            // -3 sends 0. A NaN input fails both comparisons and is sent unchanged. The value is
            // never stored here.
            if (value < m_minValue)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Attempt to set a new real value below our minimum ({0}). Will use minimum.", m_minValue);
                value = m_minValue;
            }

            if (value > m_maxValue)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Attempt to set a new real value above our maximum ({0}). Will use maximum.", m_maxValue);
                value = m_maxValue;
            }

            var returnRealValueEventArgs = new RealValueEventArgs(value);
            SendToDisplays(returnRealValueEventArgs);
        }
    }
}
