/*
 * Lets the GUI edit the text of a label display and sends each edit to the control together with
 * whether the new text is blank.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.LgxViewModel
{
    public class LgxEditableLabelDisplayViewModel : LgxLabelDisplayViewModel
    {
        public LgxEditableLabelDisplayViewModel( int maxLength ) : base( maxLength )
        {
            LabelDisplayText.RequestSetDelegate += RequestSetValue;
        }


        #region Public Methods

        public void RequestSetValue(string newLabel)
        {
            NameEditStatus longNameEditSatus;
            // Whitespace-only input counts as blank: "  " is sent as an empty string with
            // EditedToBlank, while "A" is sent unchanged with EditedToNotBlank.
            if (String.IsNullOrWhiteSpace(newLabel))
            {
                newLabel = String.Empty;
                longNameEditSatus = NameEditStatus.EditedToBlank;
            }
            else
            {
                longNameEditSatus = NameEditStatus.EditedToNotBlank;
            }

            EventAssignerControl?.Send( new LongNameSetValueEventArgs( newLabel, longNameEditSatus ) );
        }

        #endregion

    }

}
