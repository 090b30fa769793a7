/*
 * Holds the latest text a scribble display sent to this assigner control and raises
 * CurrentTextUpdated on every set. Display events that carry text store it, and a prepare resets
 * it to an empty string, so listeners always see a fresh blank first.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    // a listener class to input text from scribbles
    public class ScribbleTextAssignerControl : AssignerControl
    {
        public ScribbleTextAssignerControl(ControlId id)
            : base(id)
        {
        }

        public string CurrentText { get; private set; }

        public override void Display(ValueEventArgs e)
        {
            var textEvent = e as TextValueEventArgs;
            // Display events without text are ignored; CurrentText and listeners are untouched.
            if (textEvent != null)
            {
                SetText(textEvent.TxtValue);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            SetText(string.Empty);
        }

        // allow other function pairs to reference this behaviour
        public event EventHandler CurrentTextUpdated;

        private void SetText(string newText)
        {
            CurrentText = newText;
            CurrentTextUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
