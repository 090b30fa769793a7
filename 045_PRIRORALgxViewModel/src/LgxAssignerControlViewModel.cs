/*
 * Base for GUI view models bound to one assigner control. It registers the properties every
 * control shares (legends, input and output validity, display mode) and two touch actions, then
 * maps incoming control events onto them. A prepare event first fills the shared properties in
 * CorePrepare and then calls HandlePrepare, a display event goes straight to HandleDisplay, and a
 * disconnect calls HandleProcessDisconnect. Subclasses override those hooks for their value type
 * and send values back through EventAssignerControl; the sends shown use the null-conditional
 * operator, so with no control built they do nothing.
 */
using System;
using System.Text;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    /// <summary>
    /// @brief      This is the base class that every GUI ViewModel should inherit from.
    ///             It lets the GUI Programmer build up an AssignerControl and then
    ///             do stuff with it.
    /// </summary>
    public abstract class LgxAssignerControlViewModel : LgxAssignerControlBuilderViewModel
    {
        #region Construction Methods
     
        protected LgxAssignerControlViewModel()
        {
            // Each property is registered under its own nameof, keeping the registered name equal
            // to the member name; BaseColour and MainColour are created but not registered here.
            AddProperty(FunctionLegends = new LgxPropertyStringArray(), nameof(FunctionLegends));
            AddProperty(InputValid = new LgxProperty<InputValidity>(), nameof(InputValid));
            AddProperty(OutputValid = new LgxProperty<OutputValidity>(), nameof(OutputValid));
            AddProperty(DisplayAs = new LgxProperty<DisplayAs>(), nameof(DisplayAs));
            
            // The touch actions are registered by name so the GUI can invoke them like the
            // properties.
            AddAction(() => SendTouchOn(), nameof(SendTouchOn));
            AddAction(() => SendTouchOff(), nameof(SendTouchOff));
        }
        #endregion

        #region GetVariables

        /// <summary>
        /// Null whenever no control has been built or it has been destroyed.
        /// </summary>
        public ControlId ControlId => EventAssignerControl?.Id;

        #endregion

        #region Variables

        protected LgxProperty<LedColourType> BaseColour { get; } = new LgxProperty<LedColourType>();

        protected LgxPropertyStringArray FunctionLegends { get; }

        protected LgxProperty<InputValidity> InputValid { get; }

        public LgxProperty<OutputValidity> OutputValid { get; }

        protected LgxProperty<DisplayAs> DisplayAs { get; }

        protected LgxProperty<LedColourType> MainColour { get; } = new LgxProperty<LedColourType>();
        #endregion

        #region Prepare and Display Handling
        protected override void OnPrepareChanged(object sender, PrepareEventArgs prepareEventArgs)
        {
            ApplyPrepareArgs(prepareEventArgs);
        }

        protected override void OnDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            ApplyDisplayArgs(valueEventArgs);
        }

        protected override void OnProcessDisconnect(object sender, EventArgs eventArgs)
        {
            HandleProcessDisconnect();
        }

        protected virtual void ApplyPrepareArgs(PrepareEventArgs prepareEventArgs)
        {
            // Shared properties are set before the subclass hook, so HandlePrepare already sees
            // them updated for this event.
            CorePrepare(prepareEventArgs);
            HandlePrepare(prepareEventArgs);
        }

        protected virtual void ApplyDisplayArgs(ValueEventArgs valueEventArgs)
        {
            HandleDisplay(valueEventArgs);
        }

        private void CorePrepare(PrepareEventArgs prepareEventArgs)
        {
            FunctionLegends.SetValue(prepareEventArgs.Legends);
            InputValid.SetValue(prepareEventArgs.InputValid);
            OutputValid.SetValue(prepareEventArgs.OutputValid);
            BaseColour.SetValue(prepareEventArgs.BaseColour);
            // MainColour is reset to the base colour on every prepare, so any other main colour
            // must be set after this runs.
            MainColour.SetValue(prepareEventArgs.BaseColour);
            DisplayAs.SetValue(prepareEventArgs.DisplayAs);
        }
        #endregion

        #region Send Methods
        public void SendTouchOn()
        {
            SendTouchArgs(TouchValueEventArgs.TouchOn);
        }

        public void SendTouchOff()
        {
            SendTouchArgs(TouchValueEventArgs.TouchOff);
        }

        protected virtual void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            // With no control built the touch is dropped silently.
            EventAssignerControl?.Send(touchArgs);
        }
        #endregion

        #region Virtual Functions

        protected virtual void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            
        }

        protected virtual void HandleDisplay(ValueEventArgs valueEventArgs)
        {
        }

        protected virtual void HandleProcessDisconnect()
        {
        }
        #endregion

        #region ToString override
        public override string ToString()
        {
            // Yields "TypeName (id)"; when ControlId is null, StringBuilder.Append appends
            // nothing, giving "TypeName ()".
            return new StringBuilder().Append(GetType()).Append(" (").Append(ControlId).Append(")").ToString();
        }
        #endregion

    }
}
