/*
 * Shows a string value and sends edited strings to the assigner control as text events. Invalid
 * output clears the text, and text events from the assigner control replace it.
 */
using PRIRORA.AssignerLib;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
	public class LgxStringAssignerControlViewModel : LgxAssignerControlViewModel
	{
		public LgxProperty<string> StringDisplay { get; }

        public LgxStringAssignerControlViewModel()
        {
            AddProperty(StringDisplay = new LgxProperty<string>(), nameof(StringDisplay));
            StringDisplay.RequestSetDelegate += RequestSetDelegate;
        }

        private void RequestSetDelegate(string newStringValue)
        {
            EventAssignerControl?.Send(new TextValueEventArgs(newStringValue));
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Valid output leaves the shown text as it is; the base handler is not called.
            if (prepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                StringDisplay.SetValue(string.Empty, true);
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is TextValueEventArgs textValueEventArgs)
            {
                StringDisplay.SetValue(textValueEventArgs.TxtValue, true);
            }
        }

		/// <summary>
		/// Does nothing when no assigner control is attached or when the value is not a string.
		/// </summary>
		public void Send(object value)
		{
			if (EventAssignerControl == null)
			{
				return;
			}
			if (value is string txtValue)
			{
				EventAssignerControl.Send(new TextValueEventArgs(txtValue));
			}
		}
	}
}
