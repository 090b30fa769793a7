using PRIRORA.GenericFunctionLib;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    public static class FormatLockableGroupingBuilder
    {
        /// <summary>
        /// The grouping of a function while its format locks it to its partners (e.g. the other
        /// leg of a stereo pair): it follows its master.
        /// </summary>
        public static GenericGrouping BuildFormatLockedGrouping(GenericFunction genericFunction)
        {
            return new LinkToMasterSlaveGenericGrouping(genericFunction);
        }
    }
}
