using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Holds the details of a layer bank swap
    /// </summary>
    [DataContract( Namespace = "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib" )]
    public class SwapMetaData
    {
        /// <summary>
        /// Whether a swap is currently in place
        /// </summary>
        [DataMember]
        public bool IsSwapped { get; set; }

        /// <summary>
        /// Id of the layer that was swapped in
        /// </summary>
        [DataMember]
        public string SwappedLayerId { get; set; }

        /// <summary>
        /// Bank regular that was swapped in
        /// </summary>
        [DataMember( Name = "SwappedBankIndex" )]
        public int SwappedBankRegular { get; set; }

        /// <summary>
        /// Id of the layer that was originally in place
        /// </summary>
        [DataMember]
        public string OriginalLayerId { get; set; }

        /// <summary>
        /// Bank regular that was originally in place
        /// </summary>
        [DataMember( Name = "OriginalBankIndex" )]
        public int OriginalBankRegular { get; set; }

        /// <summary>
        /// Resets all swap details to their defaults
        /// </summary>
        public void ClearMetaData()
        {
            // Clearing leaves the object in the same state as a freshly constructed one, with both
            // layer ids null and both bank regulars zero.
            IsSwapped = false;
            SwappedLayerId = null;
            SwappedBankRegular = 0;
            OriginalLayerId = null;
            OriginalBankRegular = 0;
        }

        /// <summary>
        /// Copies all swap details from the given source
        /// </summary>
        /// <param name="source">Metadata to copy from</param>
        public void SetMetadata( SwapMetaData source )
        {
            // The source must not be null, because it is dereferenced without a check. IsSwapped
            // is copied last, after the layer and bank fields it describes.
            OriginalBankRegular = source.OriginalBankRegular;
            OriginalLayerId = source.OriginalLayerId;
            SwappedBankRegular = source.SwappedBankRegular;
            SwappedLayerId = source.SwappedLayerId;
            IsSwapped = source.IsSwapped;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SwapMetaData()
        {
        }
    }
}
