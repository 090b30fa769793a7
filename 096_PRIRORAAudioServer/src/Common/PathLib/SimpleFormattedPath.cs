using System;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// A path that carries a whole format of its own: the format source's when one is given, else
    /// its own format, which starts Mono and which the path's format block may change.
    /// </summary>
    public class SimpleFormattedPath : Path, IHasFormatAware
    {
        private readonly PathFormat m_ownFormat;

        public IFormatAware FormatAware { get; }

        public SimpleFormattedPath(AssignerRegularity regularity, int regular, IFormatAware formatSource)
            : base(regularity, regular)
        {
            m_ownFormat = new PathFormat(Format.Mono);
            FormatAware = formatSource ?? m_ownFormat;
        }

        /// <summary>
        /// Sets the path's own format; ignored (false) when the path follows a format source.
        /// </summary>
        public bool SetFormat(Format format)
        {
            if (!ReferenceEquals(FormatAware, m_ownFormat))
            {
                return false;
            }

            m_ownFormat.SetFormat(format);
            return true;
        }
    }

    /// <summary>
    /// A format that can be changed, reporting each change of its number of components.
    /// </summary>
    public class PathFormat : IFormatAware
    {
        private Format m_format;

        public event Action<FormatChangeType> FormatChangedEvent;

        public PathFormat(Format initialFormat)
        {
            m_format = initialFormat;
        }

        public Format GetFormat() => m_format;

        public void SetFormat(Format format)
        {
            if (ReferenceEquals(format, m_format))
            {
                return;
            }

            m_format = format;
            FormatChangedEvent?.Invoke(FormatChangeType.NumComponents);
        }
    }
}
