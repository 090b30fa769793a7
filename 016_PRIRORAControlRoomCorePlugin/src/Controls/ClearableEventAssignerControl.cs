/*
 * An assigner control that turns each Display, Prepare and disconnection callback from the
 * assigner into one of three events. Its owner can drop every subscriber at once with
 * ClearAllEventHandlers.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Controls
{
    public class ClearableEventAssignerControl : AssignerLib.AssignerControl
    {
        public ClearableEventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }

        /// <summary>
        /// Raised when a Display message is received.
        /// </summary>
        public event EventHandler<ValueEventArgs> ClearableDisplayChanged;


        /// <summary>
        /// Raised when a Prepare message is received.
        /// </summary>
        public event EventHandler<PrepareEventArgs> ClearablePrepareChanged;

        /// <summary>
        /// Raised when a disconnect has occurred.
        /// </summary>
        public event EventHandler ClearableProcessDisconnectChanged;

        /// <summary>
        /// Overrides without calling the base, so only subscribers of ClearableDisplayChanged see
        /// the value; with no subscribers the call does nothing.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            ClearableDisplayChanged?.Invoke(this, e);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            ClearablePrepareChanged?.Invoke(this, e);
        }

        protected override void ProcessDisconnection()
        {
            ClearableProcessDisconnectChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Setting each event field to null detaches every handler; later callbacks then hit the
        /// null-conditional invoke and are ignored.
        /// </summary>
        public void ClearAllEventHandlers()
        {
            ClearableDisplayChanged = null;
            ClearablePrepareChanged = null;
            ClearableProcessDisconnectChanged = null;
        }
    }
}
