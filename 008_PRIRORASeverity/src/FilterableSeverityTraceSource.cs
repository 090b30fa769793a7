/*
 * Passes trace messages to the base SeverityTraceSource only when they match a set of filter
 * strings. SetFilters stores the set and the match mode, and every message passes while the set is
 * null. The formatting overload checks the switch, formats with the invariant culture, then hands
 * the text to the plain overload, which applies the filters.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PRIRORA.Severity {

    public class FilterableSeverityTraceSource : SeverityTraceSource{
        private HashSet<string> m_filters;
        private bool m_matchWholeWord;

        public FilterableSeverityTraceSource(string name) : base(name) {
        }

        public FilterableSeverityTraceSource(string name, SourceLevels defaultLevel) : base(name, defaultLevel) {
        }


        /// <summary>
        /// Wraps each filter in quotes and joins them with spaces in set order, for example "a"
        /// "b", and is empty when no filters are set.
        /// </summary>
        internal string FiltersDisplay {
            get {
                if (m_filters == null || m_filters.Count == 0) {
                    return string.Empty;
                } else {
                    var sb = new StringBuilder();
                    foreach (var item in m_filters) {
                        sb.Append("\"").Append(item).Append("\"").Append(" ");
                    }
                    return sb.ToString().Trim();
                }
            }
        }

        /// <summary>
        /// The caller's set is kept by reference, so later edits to it change filtering.
        /// </summary>
        public void SetFilters(HashSet<string> filters, bool matchWholeWord = false) {
            m_filters = filters;
            this.m_matchWholeWord = matchWholeWord;
        }


        public void TraceEvent(TraceEventType type, int messageId, string message, params object[] arguments) {
            if (this.Switch.ShouldTrace(type)) {
                string messateToTrace = string.Format(CultureInfo.InvariantCulture, message, arguments);
                this.TraceEvent(type, messageId, messateToTrace);
            }
        }

        public void TraceEvent(TraceEventType type, int messageId, string message) {
            if (m_filters != null) {
                if (m_matchWholeWord) {
                    // Splitting on single spaces means "disk full." does not match the filter
                    // "full", while substring mode would; an empty set drops every message in
                    // either mode.
                    if (!message.Split(' ').Any(m_filters.Contains)) {
                        return;
                    }

                } else if (!m_filters.Any(message.Contains)) {
                    //  if none of the filters match the message, quit - we want to log only matching messages
                    return;
                }
            }

            base.TraceEvent(type, messageId, message);
        }
    }
}
