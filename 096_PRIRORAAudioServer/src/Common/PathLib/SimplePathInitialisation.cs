using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// A path builder whose paths each carry their own format.
    /// </summary>
    public abstract class SimplePathInitialisation : PathBuilder
    {
        protected override Path BuildPath(AssignerRegularity regularity, int regular)
        {
            return new SimpleFormattedPath(regularity, regular, null);
        }
    }
}
