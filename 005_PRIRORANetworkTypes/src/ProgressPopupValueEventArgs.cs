using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Handles passing information when the progress popup is updated
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ProgressPopupValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Boolean value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        public bool UpdateInProgress { get; set; }

        /// <summary>
        /// Text value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        public string Message { get; set; }

        /// <summary>
        /// Percetage progress value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        public int PercentageProgress { get; set; }

        /// <summary>
        /// Whether the update has failed or succeeded. If null then unknown
        /// </summary>
        [DataMember]
        [ProtoMember( 4 )]
        public bool? HasFailed { get; set; }

        /// <summary>
        /// Instantiate the custom event args object.
        /// </summary>
        /// <param name="updateInProgress">Update in progress value.</param>
        /// <param name="message">Message value.</param>
        /// <param name="percentageProgress">Percentage progress value.</param>
        /// <param name="hasFailed">updated failed (true) or not (false)</param>
        public ProgressPopupValueEventArgs( bool updateInProgress, string message, int percentageProgress, bool? hasFailed = null ) : base()
        {
            // All values are stored as given. No range is enforced on PercentageProgress.
            UpdateInProgress = updateInProgress;
            Message = message;
            PercentageProgress = percentageProgress;
            // The default null means success or failure is not known yet, which is different from
            // false.
            HasFailed = hasFailed;
        }

         /// <summary>
         /// Parameterless constructor for deserialization. Message stays null and HasFailed stays
         /// unknown.
         /// </summary>
         public ProgressPopupValueEventArgs() 
         {
        }

    }
}
