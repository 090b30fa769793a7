using PRIRORA.AudioServer.Common.AudioUtils;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// A path that carries a whole format.
    /// </summary>
    public interface IHasFormatAware
    {
        IFormatAware FormatAware { get; }
    }

    /// <summary>
    /// A path that carries one component (leg) of a format shared with its siblings.
    /// </summary>
    public interface IHasFormatComponentAware
    {
        IFormatComponentAware FormatComponentAware { get; }
    }
}
