using PRIRORA.Severity;
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.FunctionViewer
{
    /// <summary>
    /// A control that mirrors the value of one function and raises ValueChanged whenever that value
    /// is set or cleared.
    /// </summary>
    public class FunctionViewerControl : AssignerControl
    {
        public event EventHandler ValueChanged;
        private OutputValidity m_outputValidity;
        protected ValueEventArgs m_lastValue;
        readonly ValueEventArgs m_defaultValue;
        protected readonly FunctionId m_functionId;
        protected void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
        protected readonly object m_dataLock = new object();
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FunctionViewerControl));

        public FunctionViewerControl(FunctionId assignerFunctionId, ValueEventArgs defaultValue = null) :
            base(assignerFunctionId.Name + "Control",
                 assignerFunctionId.Regularity,
                 assignerFunctionId.Regular,
                 assignerFunctionId.Index)
        {
            m_functionId = assignerFunctionId;
            m_defaultValue = defaultValue;
            Assigner.TheAssigner.AssignById(this, assignerFunctionId);
        }

        /// <summary>Called when we receive a Prepare request from the backend.</summary>
        /// <param name="e">Provides access to the prepare arguments.</param>
        public override void Prepare(PrepareEventArgs e)
        {
            bool announceValueChanged = false;
            // The flag is set under the lock but the announcement runs after it is released, so
            // handlers never run while m_dataLock is held.
            lock (m_dataLock)
            {
                m_outputValidity = e.OutputValid;
                // Any non-valid output drops the stored value, so Value falls back to the default
                // until a valid Prepare arrives.
                if (m_outputValidity != OutputValidity.Valid)
                {
                    m_lastValue = null;
                    announceValueChanged = true;
                }
            }

            if (announceValueChanged)
            {
                AnnounceValueChanged();
            }
        }

        /// <summary>Called when we receive a display request from the backend.</summary>
        /// <param name="e">Provides access to the drawing surface and value of the control.</param>
        public override void Display(ValueEventArgs e)
        {
            lock (m_dataLock)
            {
                // Display values that arrive while the output is not valid are ignored and
                // announce nothing.
                if (m_outputValidity != OutputValidity.Valid)
                {
                    return;
                }

                m_lastValue = e;
            }

            AnnounceValueChanged();
        }

        /// <summary>Lets the derived classes know that the value has changed.</summary>
        private void AnnounceValueChanged()
        {
            // Derived classes hear of the change before external ValueChanged subscribers do.
            FunctionValueChanged();
            OnValueChanged(EventArgs.Empty);
        }
        protected virtual void FunctionValueChanged()
        {
        }

        /// <summary>Gets the control's value.</summary>
        public ValueEventArgs Value => m_lastValue ?? m_defaultValue;
    }
}
