using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Arguments in a graph update event.
    /// </summary>
    public class GraphUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// returned by GetIndex to indicate an invalid
        /// index, i.e. it's not a multieq
        /// </summary>
        public const int InvalidIndex = -1;

        /// <summary>
        /// Null means a change affecting the whole graph rather than one EQ function.
        /// </summary>
        private int? m_index;

        /// <summary>
        /// Constructor for GraphUpdateEventArgs.
        /// If no arguments are provided, then this
        /// object corresponds to a global change in graph
        /// state (e.g. if you're seeing everything).
        /// </summary>
        /// <param name="index">the EQ function number, if any, that was updated</param>
        public GraphUpdateEventArgs(int? index = null)
        {
            m_index = index;
        }

        /// <summary>
        /// Global change in graph state (e.g. if you're seeing
        /// everything)? This is equivalent to (!GetIndex)
        /// </summary>
        public bool IsGlobal => !m_index.HasValue;

        /// <summary>
        /// Gets the EQ function number and returns it. If
        /// there is no function number, InvalidIndex is given.
        /// </summary>
        /// <param name="index">the EQ function number</param>
        /// <returns>true if the change valid</returns>
        public bool GetIndex(out int index)
        {
            if (!m_index.HasValue)
            {
                // The out value is always set, so a caller that ignores the return value still
                // gets a defined index.
                index = GraphUpdateEventArgs.InvalidIndex;
                return false;
            }

            index = m_index.Value;
            return true;
        }
    }
}
