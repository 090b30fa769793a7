using System;

namespace PRIRORA.AudioServer.Common.AudioUtils
{
    /// <summary>
    /// Reports the format of whatever it is pointed at (a whole format, one component of a format,
    /// or both) and raises FormattingChanged whenever either changes. Subclasses recompute their own
    /// figures in UpdateOnFormatOrFormatComponentChanged, which runs before the event, so handlers
    /// read up-to-date values.
    /// </summary>
    public class FormattingReporter
    {
        private readonly object m_lock = new object();

        public IFormatAware FormatAware { get; private set; }

        public IFormatComponentAware FormatComponentAware { get; private set; }

        /// <summary>
        /// True when reporting on a whole format rather than on one component of one.
        /// </summary>
        public bool IsFormatAware => FormatAware != null;

        /// <summary>
        /// The format of the component when reporting on a component (e.g. the stereo format of a
        /// sibling pair), else the whole format; null while nothing is reported on.
        /// </summary>
        public Format Format => FormatComponentAware?.GetFormatComponent()?.ParentFormat ?? FormatAware?.GetFormat();

        public event EventHandler FormattingChanged;

        /// <summary>
        /// Points the reporter at new objects (either may be null), moving the change subscriptions
        /// from the old ones, then reports a change.
        /// </summary>
        protected void SetObjectsToReport(IFormatAware formatAware, IFormatComponentAware formatComponentAware)
        {
            lock (m_lock)
            {
                if (FormatAware != null)
                {
                    FormatAware.FormatChangedEvent -= OnFormatChanged;
                }

                if (FormatComponentAware != null)
                {
                    FormatComponentAware.FormatComponentChangedEvent -= OnFormatComponentChanged;
                }

                FormatAware = formatAware;
                FormatComponentAware = formatComponentAware;

                if (formatAware != null)
                {
                    formatAware.FormatChangedEvent += OnFormatChanged;
                }

                if (formatComponentAware != null)
                {
                    formatComponentAware.FormatComponentChangedEvent += OnFormatComponentChanged;
                }
            }

            ReportChange();
        }

        /// <summary>
        /// Subclasses recompute what they derive from the format here.
        /// </summary>
        protected virtual void UpdateOnFormatOrFormatComponentChanged()
        {
        }

        private void OnFormatChanged(FormatChangeType formatChangeType) => ReportChange();

        private void OnFormatComponentChanged() => ReportChange();

        private void ReportChange()
        {
            UpdateOnFormatOrFormatComponentChanged();
            FormattingChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
