using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    /// <summary>
    /// Lets followers read a track's DAW selection and its regularity and regular value.
    /// </summary>
    public interface IShowsSelectedDawTrackState
    {
        /// <summary>
        /// True if the track is the selected track in the DAW.
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// When the value of <see cref="IsSelected"/> changes, raise the PropertyChanged event on
        /// <see cref="INotifyPropertyChanged"/> and also update the contents of this property which should then be
        /// used by descendants to read the new value. The <see cref="RegularValuesFollower"/> constructor takes a reference
        /// to the this property which means the value can always be read correctly. This "hack" has been introduced because
        /// the PropertyChanged event may not occur at the correct time to allow the update of the regularity/regular value
        /// followers with a property changed event.
        /// </summary>
        RegularityRegularValueEventArgs RegularityRegularValue { get; }
    }
}
