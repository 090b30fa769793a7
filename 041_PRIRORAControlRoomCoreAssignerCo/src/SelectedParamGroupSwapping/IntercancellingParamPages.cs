/*
 * Ties a set of page LED switch functions to one integer function that holds the current page, so
 * that pressing a page makes it the only lit one. A press or focus on a page function sends its
 * page number through the control assigned to the integer function. The integer function's action
 * echoes the value and turns each page LED on only if its number matches. The integer value ranges
 * from 1 to numberOfPages and starts at 1, with only page 1's LED on.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.SelectedParamGroupSwapping
{
    /// <summary>
    /// This class will create an integer function which will take integers specifying pages, new LED functions which when activated will set the page to it's page number
    /// and listen for the activation of the LED functions and set the correct page accordingly.
    /// </summary>
    public class IntercancellingParamPages
    {
        /// <summary>
        /// Keyed by page number starting at 1. CurrentPageIntegerFunctionInput walks its values to
        /// light only the matching page.
        /// </summary>
        private readonly Dictionary<int, IntercancellingParamPageFunction> m_pageNumberLedSwitchFunctions = new Dictionary<int, IntercancellingParamPageFunction>();

        private readonly ParamPageIntAssignerFunction m_currentPageIntegerFunction;
        private readonly EventAssignerControl m_pageValueApplierControl;

        private const int DefaultPageNumber = 1;

        private class ParamPageIntAssignerFunction : EventIntAssignerFunction
        {
            public ParamPageIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, Action<int> action, int initialValue, int minValue, int maxValue, string[] legends)
                : base(name, regularity, regular, index, action, DisplayAs.Display_Int, initialValue, minValue, maxValue)
            {
                // Legends are optional; a null array skips AddLegends.
                if (legends != null)
                {
                    AddLegends(legends);
                }
            }
        }

        private class IntercancellingParamPageFunction : AssignerFunction
        {
            private readonly IntercancellingParamPages m_intercancellingParamPages;
            /// <summary>
            /// m_isPressed keeps the LED lit while a press is held. m_isOn is the selected state
            /// set through SetLedOnState.
            /// </summary>
            private bool m_isPressed;
            private bool m_isOn;

            internal int PageNumber { get; }

            public IntercancellingParamPageFunction(string name, AssignerRegularity regularity, int regular, int pageNumber, string[] legends, bool initVal,
                IntercancellingParamPages paramPages)
                : base(name, regularity, regular, 0, DisplayAs.Display_LedGTOn, initVal ? LedValueEventArgs.On : LedValueEventArgs.Off, InputValidity.InputValid_SwitchEvent,
                    OutputValidity.OutputValid_Led, DisplayUnits.Plain, LedColourType.Normal, true)
            {
                m_intercancellingParamPages = paramPages;
                m_isOn = initVal;
                PageNumber = pageNumber;

                if (legends != null)
                {
                    AddLegends(legends);
                }
            }

            internal void SetLedOnState(bool state)
            {
                m_isOn = state;
                UpdateDisplay();
            }

            protected internal override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs swEvent)
                {
                    var performSelectedAction = false;
                    // Press both marks the switch as held and selects the page. Focus selects
                    // without marking it held, and Release only clears the held flag.
                    if (swEvent.SwitchValue == SwitchEventType.SwitchEvent_Press)
                    {
                        m_isPressed = true;
                        performSelectedAction = true;
                    }

                    if (swEvent.SwitchValue == SwitchEventType.SwitchEvent_Focus)
                    {
                        performSelectedAction = true;
                    }

                    if (swEvent.SwitchValue == SwitchEventType.SwitchEvent_Release)
                    {
                        m_isPressed = false;
                    }

                    // The display is refreshed before the page is selected, so a pressed page
                    // lights at once, even before its selected state is set.
                    UpdateDisplay();

                    if (performSelectedAction)
                    {
                        m_intercancellingParamPages.PageSwitchFunctionPressed(PageNumber);
                    }
                }
            }

            private void UpdateDisplay()
            {
                // Lit if held or selected. For example, pressing page 2 while page 1 is selected
                // lights page 2 during the press, and page 2 stays lit after release only if its
                // selected state was set.
                SendToDisplays(m_isPressed || m_isOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }
        
        public IntercancellingParamPages(
            string prefix,
            AssignerRegularity regularity,
            int regular,
            int numberOfPages)
        {
            // Initial and minimum value are both DefaultPageNumber, the maximum is numberOfPages,
            // and the action is CurrentPageIntegerFunctionInput.
            m_currentPageIntegerFunction = new ParamPageIntAssignerFunction(prefix + ".CurPageNumber", regularity, regular, 0, CurrentPageIntegerFunctionInput, DefaultPageNumber, DefaultPageNumber, numberOfPages, new[] { "Cur Page" });
            m_pageValueApplierControl = new EventAssignerControl(prefix + ".Ctrl", regularity, regular, 0);

            Assigner.TheAssigner.AssignById(m_pageValueApplierControl.Id, m_currentPageIntegerFunction.Id);

            for (int page = 1; page <= numberOfPages; ++page)
            {
                // Only the default page starts lit, matching the integer function's initial value.
                bool initVal = page == DefaultPageNumber;
                // Every page function uses index 0, so they are told apart by name, such as
                // prefix.Page2.
                m_pageNumberLedSwitchFunctions[page] = new IntercancellingParamPageFunction(
                    $"{prefix}.Page{page}",
                    regularity,
                    regular,
                    page,
                    new[] { "Page " + page },
                    initVal,
                    this);
            }
        }

        private void CurrentPageIntegerFunctionInput(int pageNumber)
        {
            // Echoes the new page number from the integer function before updating the LEDs.
            m_currentPageIntegerFunction.SendIntValue(pageNumber);

            foreach (IntercancellingParamPageFunction func in m_pageNumberLedSwitchFunctions.Values)
            {
                func.SetLedOnState(func.PageNumber == pageNumber);
            }
        }

        private void PageSwitchFunctionPressed(int pageNumber)
        {
            // Sends the page through the control assigned in the constructor, rather than calling
            // CurrentPageIntegerFunctionInput directly.
            m_pageValueApplierControl.Send(new IntValueEventArgs(pageNumber));
        }
    }
}
