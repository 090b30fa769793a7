/*
 * Creates and tears down one event-driven assigner control per view model. It wires the control's
 * display, prepare and process-disconnect events to virtual handlers that subclasses override.
 * Derived code reaches the control through EventAssignerControl, which is null until
 * BuildAssignerControl succeeds and again after DestroyAssignerControl. A view model holds at most
 * one control at a time, so building again returns false until the current control is destroyed.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    public class LgxAssignerControlBuilderViewModel : LgxViewModel
    {
        protected EventAssignerControl   EventAssignerControl { get; private set; }
        public    bool                   HasBuiltControl      => EventAssignerControl != null;

        public bool BuildAssignerControl(ControlIdBuilder id, string controlName)
        {
            // A second build is refused so the existing control and its event subscriptions are
            // not replaced, and the caller gets false.
            if (EventAssignerControl != null) return false;

            ControlId controlId = id.ToControlId(controlName);
            // The control is created from the parts of the ControlId derived from the builder and
            // the name, not from the raw name.
            EventAssignerControl = new AutoEventAssignerControl(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index);
            EventAssignerControl.DisplayChanged += OnDisplayChanged;
            EventAssignerControl.PrepareChanged += OnPrepareChanged;
            EventAssignerControl.ProcessDisconnectChanged += OnProcessDisconnect;

            Trace.TraceEvent(TraceEventType.Verbose, 0, "Created control {0}", EventAssignerControl);

            // The hook runs only after all three events are wired, so overrides can rely on the
            // control being fully set up.
            OnHandleAssignerControlBuilt();

            return true;
        }


        /// <summary>
        /// @brief      Destroys the assigner control.
        /// </summary>
        public bool DestroyAssignerControl()
        {
            if (EventAssignerControl == null) return false;

            // PrepareForDestroy is called while the reference is still held, and only then is the
            // property cleared so HasBuiltControl turns false.
            EventAssignerControl.PrepareForDestroy();
            EventAssignerControl = null;
            return true;
        }

        protected virtual void OnPrepareChanged(object sender, PrepareEventArgs prepareEventArgs)
        {
        }

        protected virtual void OnDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
        }

        protected virtual void OnProcessDisconnect(object sender, EventArgs eventArgs)
        {
        }

        protected virtual void OnHandleAssignerControlBuilt()
        {
        }

    }
}
