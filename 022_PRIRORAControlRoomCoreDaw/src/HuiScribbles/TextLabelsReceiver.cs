/*
 * Keeps the current text label of each DAW channel on one port. The constructor creates a control
 * per channel regular of the port, all with the same control name. A text display value stores the
 * label in a labels bank, and a prepare event clears it to an empty string. Either way,
 * TextLabelChanged is raised with the label and the channel regular.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class TextLabelsReceiver
    {
        /// <summary>
        /// Label text that marks a send as inactive; LabelIsInactiveSend compares against it
        /// exactly, including the leading space.
        /// </summary>
        public const string InactiveSendName = " -";
        private readonly int m_portRegular;
        private readonly List<EventAssignerControl> m_ctrls = new List<EventAssignerControl>();
        private readonly LabelsBank m_labels;

        public TextLabelsReceiver(int portRegular, string controlName)
        {
            m_portRegular = portRegular;
            m_labels = new LabelsBank(m_portRegular, false);
            CreateControls(controlName);
        }

        public event EventHandler<TextLabelAndRegularEventArgs> TextLabelChanged;

        public IReadOnlyCollection<string> Labels => m_labels.CurrentLabels;

        public string GetLabelForChanRegular(int chanRegular)
        {
            return m_labels.GetLabel(chanRegular);
        }

        public bool LabelIsInactiveSend(int chanRegular)
        {
            // The static Equals gives false for a null label instead of throwing.
            return Equals(GetLabelForChanRegular(chanRegular), InactiveSendName);
        }

        private void CreateControls(string controlName)
        {
            var chanRegs = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular);
            foreach (var chanReg in chanRegs)
            {
                var ctrl = new EventAssignerControl(controlName,
                                                    AssignerRegularity.PerDawChannel, chanReg,
                                                    0);
                ctrl.DisplayChanged += CtrlOnDisplayChanged;
                ctrl.PrepareChanged += CtrlOnPrepareChanged;
                m_ctrls.Add(ctrl);
            }
        }

        /// <summary>
        /// Only text values from EventAssignerControl senders are used; the control's own regular
        /// tells which channel the label belongs to.
        /// </summary>
        private void CtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            var ctrl = sender as EventAssignerControl;
            var textValueEventArgs = e as TextValueEventArgs;
            if ((ctrl != null) && (textValueEventArgs != null))
            {
                SetNewTextLabel(ctrl.Regular, textValueEventArgs.TxtValue);
            }
        }

        /// <summary>
        /// A prepare event clears the channel's label, which raises TextLabelChanged with an empty
        /// string.
        /// </summary>
        private void CtrlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            var ctrl = sender as EventAssignerControl;
            if (ctrl != null)
            {
                SetNewTextLabel(ctrl.Regular, string.Empty);
            }
        }

        /// <summary>
        /// The bank is updated before the event fires, so handlers that read Labels or
        /// GetLabelForChanRegular see the new value.
        /// </summary>
        private void SetNewTextLabel(int controlRegular, string label)
        {
            m_labels.SetLabel(controlRegular, label);
            TextLabelChanged?.Invoke(this,
                                     new TextLabelAndRegularEventArgs(label, controlRegular));
        }
    }
}
