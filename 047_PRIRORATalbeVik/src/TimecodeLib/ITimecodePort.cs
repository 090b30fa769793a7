using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    using System.Diagnostics.Contracts;
    using InputActionLib;

    /// <summary>
    /// A port that provides timecode and the frame rate it is running at.
    /// </summary>
    public interface ITimecodePort
    {
        /// <summary> Port UID for communication with the C-Dev </summary>
        int TimecodePortUid { get; }

        /// <summary> The port name. Callers should not assume the name returned is a file path or that it is unique. </summary>
        string TimecodePortName { get; }

        /// <summary> Gets the current frame rate. </summary>
        CFrameRate CurrentFrameRate { get; }

        /// <summary> Queries whether the last timecode was MMC locate. </summary>
        /// <value> <c>true</c> if last timecode was MMC locate; otherwise, <c>false</c>. </value>
        bool LastTimecodeWasMmcLocate { get; }

        /// <summary> Tries to set the frame rate. </summary>
        /// <param name="frameRate"> Frame rate. </param>
        /// <returns> True if the frame rate was set. </returns>
        bool TrySetFrameRate(CFrameRate frameRate);

        /// <summary> New timecode value arrived. </summary>
        event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;

        /// <summary> New timecode value with frame rate arrived. </summary>
        event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;

        /// <summary> Event queue for all listeners interested in FrameRateChanged events. </summary>
        event EventHandler<CFrameRate> FrameRateChanged;

        /// <summary> Event queue for all listeners interested in TimecodeSourceChanged events. </summary>
        event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged;

        /// <summary> Event queue for all listeners interested in LastTimecodeWasMmcLocateChanged events. </summary>
        event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged;

        /// <summary> Frame rates available in current mode. </summary>
        /// <returns> A bitmask of <see cref="PRIRORA.NetworkTypes.TimecodeLib.eFrameRate"/> indicating which frame rates are valid for the current source. </returns>
        eFrameRate FrameRatesAvailableInCurrentSource();

        /// <summary>
        /// Gets the valid sources.
        /// </summary>
        TimecodeSourceNames ValidSources { get; }

        /// <summary> Gets or sets the Timecode source. DEVNOTE: currently getting the value has to be done after load. </summary>
        TimecodeSourceNames CurrentSource { get; set; }
    }
}
