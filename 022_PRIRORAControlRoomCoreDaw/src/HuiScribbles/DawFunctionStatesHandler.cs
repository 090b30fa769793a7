/*
 * Tracks which centre-section HUI functions are lit for one port and turns their LED changes into
 * three events. The constructor creates one HuiFunctionLedStateAssignerControl per HuiFunctionType
 * value and subscribes to its LedStateChanged. Each change runs ProcessHuiFunctionLedStateChange,
 * which rebuilds the lit set from all controls and updates CurrentActiveFunctions and
 * SendFunctionIsActivated. When a function turns on, it also records LastActivatedFunction. The
 * events carry no data, and state is stored before each event is raised, so subscribers read
 * current values from the properties.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class DawFunctionStatesHandler
    //========================================
    {
        #region Fields

        private readonly int m_portRegular;
        private readonly string m_controlNameRoot;

        /// <summary>
        /// Raised only when a function's LED becomes Lit, after LastActivatedFunction has been set.
        /// </summary>
        public event EventHandler FunctionActivated;
        public event EventHandler ActiveFunctionSetChanged;
        public event EventHandler SendFunctionIsActivatedChanged;

        /// <summary>
        /// Holds one control per HuiFunctionType value; it is the only source GetActiveFunctions
        /// scans.
        /// </summary>
        private readonly List<HuiFunctionLedStateAssignerControl> m_allControls = new List<HuiFunctionLedStateAssignerControl>();
        private HashSet<HuiFunctionType> m_currentActiveFunctionSet = new HashSet<HuiFunctionType>();
        #endregion 

        #region Constructors
        public DawFunctionStatesHandler(int portRegular, string controlNameRoot)
        {
            m_portRegular = portRegular;
            m_controlNameRoot = controlNameRoot;

            CreateControls(controlNameRoot);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Keeps its value when the function turns off, since only a Lit change overwrites it;
        /// before any activation it is the enum's zero value.
        /// </summary>
        public HuiFunctionType LastActivatedFunction { get; private set; }
        public bool SendFunctionIsActivated { get; private set; }
        public IReadOnlyCollection<HuiFunctionType> CurrentActiveFunctions { get { return m_currentActiveFunctionSet; } }
        #endregion

        #region implementation

        private void CreateControls(string controlNameRoot)
        {
            var funcTypes = Enum.GetValues(typeof(HuiFunctionType));
            foreach (HuiFunctionType funcType in funcTypes)
            {
                // Each control is named from the root and the enum name; for example, root
                // LabelRedirect and SendA give LabelRedirect.SendA.
                MakeLedStateControl($"{controlNameRoot}.{funcType}", funcType);
            }
        }

        private HashSet<HuiFunctionType> GetActiveFunctions()
        {
            // Rebuilds the set from scratch on each call, so it reflects every control and not
            // just the one that changed.
            var activeSet = m_allControls.Where(ctrl => ctrl.CurrentLedState == LedStatus.Lit)
                                         .Select(ctrl => ctrl.FuncType)
                                         .ToHashSet();
            return activeSet;
        }

        private void CtrlOnLedStateChanged(object sender, EventArgs e)
        //--------------------------------------------------------
        {
            HuiFunctionLedStateAssignerControl ctrl = sender as HuiFunctionLedStateAssignerControl;
            if (ctrl != null)
            {
                ProcessHuiFunctionLedStateChange(ctrl.FuncType, ctrl.CurrentLedState);
            }
        }

        private void ProcessHuiFunctionLedStateChange(HuiFunctionType functionType, LedStatus ledStatus)
        {
            s_trace.TraceInformation($"ProcessHuiFunctionLedStateChange to {ledStatus} by {functionType} for port {m_portRegular} name {m_controlNameRoot}");

            var activeFunctions = GetActiveFunctions();
            // The new set is stored before the event is raised, so handlers reading
            // CurrentActiveFunctions see it.
            if (m_currentActiveFunctionSet != activeFunctions)
            {
                m_currentActiveFunctionSet = activeFunctions;
                ActiveFunctionSetChanged?.Invoke(this, EventArgs.Empty);
            }

            // True when any of the five send functions is lit; SendFunctionIsActivatedChanged
            // fires only when this value flips.
            var sendIsActivated = activeFunctions.FunctionSetContainsSendFunction();
            if (sendIsActivated != SendFunctionIsActivated)
            {
                s_trace.TraceInformation($"ProcessHuiFunctionLedStateChange Changing SendFunctionIsActivated to {sendIsActivated}");

                SendFunctionIsActivated = sendIsActivated;
                SendFunctionIsActivatedChanged?.Invoke(this, EventArgs.Empty);
            }

            // This step runs last, so FunctionActivated handlers already see the updated set and
            // send flag.
            if (ledStatus == LedStatus.Lit)
            {
                LastActivatedFunction = functionType;
                FunctionActivated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void MakeLedStateControl(string name, HuiFunctionType type)
        {
            ControlId id = new ControlId(name, AssignerRegularity.Session, m_portRegular);
            HuiFunctionLedStateAssignerControl ctrl = new HuiFunctionLedStateAssignerControl(id, type);

            ctrl.LedStateChanged += CtrlOnLedStateChanged;
            m_allControls.Add(ctrl);
        }
        #endregion implementation

        #region Tracing
        static private readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawFunctionStatesHandler", SourceLevels.Warning);
        #endregion Tracing
    }
}
