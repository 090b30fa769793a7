using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// This control allows subscribing to the prepare and display
    /// events without the possibility of those events not being
    /// sent to the control.
    /// Both prepare and display occur before the control is known
    /// so this control keeps the event arguments from those events.
    /// When one of these events is subscribed to, the most recent
    /// event arguments are immediately sent to the event.
    /// </summary>
    public class CachedEventAssignerControl: EventAssignerControl
    {
        /// <summary>
        /// Kept so that a subscriber registering late still receives the latest state.
        /// </summary>
        public ValueEventArgs LastDisplayEventArgs { get; private set; }
        public PrepareEventArgs LastPrepareEventArgs { get; private set; }

        public CachedEventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }
        public CachedEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
            : base(name,regularity,regular,index)
        {
        }

        /// <summary>
        /// register to receive the prepare event
        /// and get most recent event arguments.
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterForPrepareEvent(EventHandler<PrepareEventArgs> callback)
        {
            // Subscribes first so that the immediate replay below reaches the new callback.
            PrepareChanged += callback;
            if (LastPrepareEventArgs != null)
            {
                // now we know who is interested,
                // send the current state
                Prepare(LastPrepareEventArgs);
            }
        }
        /// <summary>
        /// register to receive the display event
        /// and get most recent event arguments.
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterForDisplayEvent(EventHandler<ValueEventArgs> callback)
        {
            DisplayChanged += callback;
            if (LastDisplayEventArgs != null)
            {
                // now we know who is interested,
                // send the current state
                Display(LastDisplayEventArgs);
            }
        }
        /// <summary>
        /// call the base method and save the event args
        /// </summary>
        /// <param name="e"></param>
        public override void Display(ValueEventArgs e)
        {
            // Handlers run before the value is cached, so a handler that reads
            // LastDisplayEventArgs sees the previous value.
            base.Display(e);
            LastDisplayEventArgs = e;
        }
        /// <summary>
        /// call the base method and save the event args
        /// </summary>
        /// <param name="e"></param>
        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            LastPrepareEventArgs = e;
        }
    }
}
