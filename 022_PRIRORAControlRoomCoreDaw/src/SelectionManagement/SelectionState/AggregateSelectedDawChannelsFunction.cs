/*
 * Joins the selected DAW channels from every virtual MIDI port of one DAW into a single integer
 * list that this function displays. It creates one listening control per port and assigns each
 * control to that port's PortSelectedChannels function. Whenever any port reports a change, the
 * union of all ports' current selections is sent out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{

    public class AggregateSelectedDawChannelsFunction : ReadonlyIntListAssignerFunction
    {
        private readonly HashSet<int> m_selectedChannelSet = new HashSet<int>();
        /// <summary>
        /// Keyed by port number, so each port registered for the DAW has exactly one listening
        /// control.
        /// </summary>
        private readonly Dictionary<int, SelectedRegularsAssignerControl> m_perPortMonitorControls = new Dictionary<int, SelectedRegularsAssignerControl>();
        private static readonly ReadonlyIntListAssignerFunction s_emptyListFunction;

        static AggregateSelectedDawChannelsFunction()
        {
            s_emptyListFunction = new ReadonlyIntListAssignerFunction("EmptyIntList", AssignerRegularity.NotMapped,
                0, 0, new List<int>(), LedColourType.Off);
        }

        /// <summary>
        /// The regular is used as the DAW regular when looking up the ports this function
        /// aggregates.
        /// </summary>
        public AggregateSelectedDawChannelsFunction(string name, int regular) : base(name, AssignerRegularity.Dynamic8BitType, regular, 0, new List<int>(), LedColourType.Off)
        {
            var registeredDawPorts = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(regular);

            foreach (int port in registeredDawPorts)
            {
                var ctrl = new SelectedRegularsAssignerControl();
                ctrl.DisplayChanged += CtrlOnDisplayChanged;
                m_perPortMonitorControls.Add(port, ctrl);
            }

            MakeAssignments();
        }

        private void CtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // The set is rebuilt from every port on each change, so channels dropped on one port
            // disappear, and a channel selected on several ports appears only once.
            m_selectedChannelSet.Clear();
            foreach (var ctrl in m_perPortMonitorControls.Values)
            {
                m_selectedChannelSet.AddRange(ctrl.CurrentSelection);
            }

            SendToDisplays(new IntListValueEventArgs(m_selectedChannelSet.ToList()));
        }

        /// <summary>
        /// Binds each listening control by id to the function with the same port regular, which is
        /// how the per-port selections reach CtrlOnDisplayChanged.
        /// </summary>
        private void MakeAssignments()
        {
            foreach (int port in m_perPortMonitorControls.Keys)
            {
                ControlId controlId = m_perPortMonitorControls[port].Id;
                var functionId = new FunctionId("PortSelectedChannels", AssignerRegularity.Dynamic16BitType, port, 0);

                Assigner.TheAssigner.AssignById(controlId, functionId);
            }
        }

        /// <summary>
        /// Keeps the latest integer list displayed to it; displays of any other type are ignored.
        /// </summary>
        private class SelectedRegularsAssignerControl : AutoEventAssignerControl
        {

            public SelectedRegularsAssignerControl() : base("Automatic", AssignerRegularity.Bidirectional16BitIndex, 0, 0)
            {
                DisplayChanged += OnDisplayChanged;
                CurrentSelection = new List<int>();
            }

            public event EventHandler CurrentSelectionChanged;

            public List<int> CurrentSelection { get; private set; }


            void OnDisplayChanged(object sender, ValueEventArgs e)
            {
                if (e is IntListValueEventArgs selectedRegularsArgs)
                {
                    // The incoming list is stored as it is, not copied.
                    CurrentSelection = selectedRegularsArgs.IntListValue;
                    CurrentSelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
