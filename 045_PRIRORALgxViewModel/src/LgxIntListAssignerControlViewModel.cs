/*
 * Binds a control whose value is a list of integers. Each prepare event is kept so that later
 * display events can check its output validity. While the last prepare marked the output ReadOnly,
 * the list is cleared and incoming display values are ignored. GUI edits to IntList are forwarded
 * to the control as a List<int>.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
    public class LgxIntListAssignerControlViewModel : LgxAssignerControlViewModel
    {

        #region members
        private PrepareEventArgs m_lastPrepareEventArgs;

        #endregion

        public LgxIntListAssignerControlViewModel()
        {
            AddProperty(IntList = new LgxPropertyIntArray(), nameof(IntList));
            IntList.RequestSetDelegate += SetIntList;
        }


        public LgxPropertyIntArray IntList { get; }

        public void SetIntList(int[] values)
        {

            // A null array is dropped without sending anything.
            if (values != null)
            {
                EventAssignerControl.Send( new IntListValueEventArgs(values.ToList()) );
            }
        }


        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Stored before the validity check because HandleDisplay reads it on every later
            // display event.
            m_lastPrepareEventArgs = prepareEventArgs;

            // update the values
            if (prepareEventArgs.OutputValid == OutputValidity.ReadOnly)
            {
                IntList.SetValue(new List<int>());
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is IntListValueEventArgs valueIntListArgs)
            {
                // After a ReadOnly prepare, a display of [1, 2] leaves IntList empty; after a
                // prepare with any other validity the same display sets [1, 2].
                if (m_lastPrepareEventArgs.OutputValid != OutputValidity.ReadOnly)
                {
                    IntList.SetValue(valueIntListArgs.IntListValue.ToArray());
                }
            }
        }

        /// <summary>
        /// False when IntList holds an empty array, true once it has at least one element.
        /// </summary>
        public bool Any => IntList != null && IntList.GetValue().Length != 0;
    }
}
