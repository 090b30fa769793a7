using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A control that will have display blocked if
    /// the prepare argument OutputValid valid is false
    /// </summary>
    public class DisplayIfValidEventAssignerControl : EventAssignerControl
    {
        /// <summary>
        /// Starts false, so displays are blocked until a Prepare reports valid output.
        /// </summary>
        bool m_outputValid;
        public ValueEventArgs LastValidDisplayValue { get; private set; }
        public DisplayIfValidEventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }
        public DisplayIfValidEventAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index = 0)
            : this(new ControlId(name, regularity, regular, index))
        { }

        private event EventHandler<ValueEventArgs> m_displayIfValidChanged;
        public event EventHandler<ValueEventArgs> DisplayIfValidChanged
        {
            add
            {
                m_displayIfValidChanged += value;
            }
            remove
            {
                m_displayIfValidChanged -= value;
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            m_outputValid = e.OutputValid == OutputValidity.Valid;
            if (!m_outputValid)
            {
                // Pushes null to subscribers to clear the display, and LastValidDisplayValue
                // becomes null.
                ApplyDisplayValue(null);
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // The plain DisplayChanged event is always raised; only DisplayIfValidChanged is
            // gated.
            base.Display(e);
            if (m_outputValid)
            {
                ApplyDisplayValue(e);
            }
        }

        // pass the display to registered display handlers
        // and mark it as the last valid display
        void ApplyDisplayValue(ValueEventArgs displayValue)
        {
            LastValidDisplayValue = displayValue;
            // Copied to a local so that unsubscribing on another thread cannot null it between the
            // check and the call.
            EventHandler<ValueEventArgs> display = m_displayIfValidChanged;
            if (display != null)
            {
                display(this, displayValue);
            }
        }
    }
}
