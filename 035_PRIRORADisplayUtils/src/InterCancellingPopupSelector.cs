using System;
using System.Collections.Concurrent;


namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Process-wide singleton that tracks the one simple popup that is open. It is not
    /// synchronised, so calls are expected from a single thread.
    /// </summary>
    public class InterCancellingPopupSelector
    {
        private static readonly Lazy<InterCancellingPopupSelector> s_lazy =
            new Lazy<InterCancellingPopupSelector>(() => { return new InterCancellingPopupSelector(); });

        /// <summary>
        /// Lazy is thread-safe by default, so only one instance is ever created.
        /// </summary>
        public static InterCancellingPopupSelector Instance => s_lazy.Value;

        private InterCancellingPopupSelector()
        {
        }

        private IInterCancellingPopup m_currentOpenPopupInstance;

        /// <summary>
        /// Controls which simple popup (if any) is open. Any control that opens a simple popup
        /// (e.g. any text box control) must notify the simple popup selector when they do so.
        /// This then checks if any other simple popup instances are open and closes them as
        /// required. This way, we can make sure only one simple popup is open at any one time.
        /// </summary>
        public void SetCurrentOpenPopupInstance(IInterCancellingPopup instance)
        {
            // The same text box may send back to back notifications in response to MouseDown and
            // MouseUp events. If this is the case, we'll really only want to keep it open.
            if (m_currentOpenPopupInstance == instance)
            {
                return;
            }

            if (m_currentOpenPopupInstance != null)
            {
                // The previous popup is closed before the new one is stored and opened, so two are
                // never open together.
                m_currentOpenPopupInstance.Close();
            }

            m_currentOpenPopupInstance = instance;

            // Passing null closes the current popup and leaves none open.
            if (m_currentOpenPopupInstance != null)
            {
                m_currentOpenPopupInstance.Open();
            }
        }
    }
}
