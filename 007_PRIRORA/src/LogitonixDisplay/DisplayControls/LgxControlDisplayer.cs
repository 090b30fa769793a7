/*
 * Turns IDisplayer calls into events. Each prepare and value is re-raised unchanged, while
 * DisplayIfValidChanged carries values only after a prepare marked the output valid, and gets null
 * args when a prepare marks it invalid.
 */
using System;

using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    public class LgxControlDisplayer : IDisplayer
    {
        public event EventHandler<PrepareEventArgs>? PrepareChanged;

        public event EventHandler<ValueEventArgs>? DisplayChanged;

        public event EventHandler<ValueEventArgs>? DisplayIfValidChanged;

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            this.PrepareChanged?.Invoke(this, e);
            this.m_outputValid = (e.OutputValid == OutputValidity.Valid);
            if (!this.m_outputValid)
            {
                this.DisplayIfValidChanged?.Invoke(this, null);
            }
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            this.DisplayChanged?.Invoke(this, e);
            if (this.m_outputValid)
            {
                this.DisplayIfValidChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Starts false, so no value reaches DisplayIfValidChanged until a valid prepare arrives.
        /// </summary>
        private bool m_outputValid;
    }
}
