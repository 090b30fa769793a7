using System;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Assigner status received from a surface
    /// </summary>
    [Obsolete( "This is no longer used but might exist in old showfiles.")]
    public enum AssignerTxStatus
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Batch Command Set
        /// </summary>
        Batched = 1,

        /// <summary>
        /// Failed to Generate Command Set
        /// </summary>
        FailedToBatch = 2,

        /// <summary>
        /// Batch Transmitted OK, some Console Commands might have failed
        /// </summary>
        BatchTxOk = 3,

        /// <summary>
        /// Could not transmit entire batch
        /// Batch commands will have to be executed individually and may or may not succeed
        /// </summary>
        BatchTxFailed = 4
    }
}
