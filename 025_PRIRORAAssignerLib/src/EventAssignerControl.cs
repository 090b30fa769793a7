using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Turns the output callbacks into events. With no subscribers, updates are silently discarded.
    /// </summary>
    public class EventAssignerControl : AssignerControl
    {
        public EventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }
        public EventAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular = 0,
            int index = 0)
            : this (new ControlId(name, regularity, regular, index))
        { }
        

        /// <summary>
        /// Method for subscribing handlers to events in the client control
        /// </summary>
        public event EventHandler<ValueEventArgs> DisplayChanged;


        /// <summary>
        /// Output function which raises the ValueDisplay event to any subscribers/listeners
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            
            // The local copy avoids a race with unsubscribing between the null check and the call.
            EventHandler < ValueEventArgs > handlers = DisplayChanged;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }

        /// <summary>
        /// Method for subscribing handlers to events in the client control
        /// </summary>
        public event EventHandler<PrepareEventArgs> PrepareChanged;

       /// <summary>
       /// Output function which raises the Prepare event to any subscribers/listeners
       /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            EventHandler<PrepareEventArgs> handlers = PrepareChanged;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }

        /// <summary>
        /// occurs when the local controller is deassigned from this
        /// control, as opposed to the function being deassigned.
        /// </summary>
        public event EventHandler ProcessDisconnectChanged;

        /// <summary>
        /// Allows the client control
        /// to be informed if it's function is deassigned
        /// </summary>
        protected override void ProcessDisconnection()
        {
            // Raised both when the function is deassigned and on PassOnInformOfDisconnect.
            EventHandler handlers = ProcessDisconnectChanged;
            if (handlers != null)
            {
                handlers(this, EventArgs.Empty);
            }
        }
    }
}
