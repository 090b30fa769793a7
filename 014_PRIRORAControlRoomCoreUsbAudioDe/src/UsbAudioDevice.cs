using System;
using System.Collections.ObjectModel;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Class that represents an Audio Usb device such as an HD192 or an ADC2.
    /// </summary>
    public abstract class UsbAudioDevice : DisposableObject
    {
        /// <returns>The device's supported sample rates</returns>
        public abstract ReadOnlyCollection<uint> SupportedSampleRates { get; }

        /// <param name="sampleRate">The device's current sample rate.</param>
        /// <returns>True if successful</returns>
        public abstract bool GetCurrentSampleRate( out uint sampleRate );

        /// <param name="sampleRate">The sample rate to set.</param>
        /// <returns>True if successful</returns>
        public abstract bool SetSampleRate( uint sampleRate );

        /// <returns>The device's supported clock sources</returns>
        public abstract ReadOnlyCollection<ClockSource> ClockSources { get; }

        /// <summary>
        /// Gets the device's current clock source.
        /// </summary>
        /// <param name="clockSource">The device's current clock source.</param>
        /// <returns>True if successful</returns>
        public abstract bool GetCurrentClockSource( out ClockSource clockSource );

        /// <param name="clockSourceId">The id of the device's current clock source.</param>
        /// <returns>True if successful</returns>
        public abstract bool SetCurrentClockSource( uint clockSourceId );
        
        /// <returns>A string containing platform specific information about the device.</returns>
        protected abstract string GetDeviceInfoString();

        /// <value>The device's serial number</value>
        public string Serial { get; protected set; }
        
        /// <value>The device's product name</value>
        public string Product { get; protected set; }
        
        /// <value>The device's manufacturer name</value>
        public string Manufacturer { get; protected set; }
        
        /// <value>The device's USB Vendor ID</value>
        public uint Vid { get; protected set; }
        
        /// <value>The device's USB Product ID</value>
        public uint Pid { get; protected set; }
        
        /// <value>The device's USB Revision</value>
        public uint UsbRevision { get; protected set; }

        /// <value>The device notify SampleRate Change Event</value>
        public Action OnSampleRateChanged {set; get;}
        
        /// <value>The device's SuppportedSampleRate Update Event</value>
        public Action OnSuppportedSampleRateUpdated {set; get;}
        
        /// <value>The device's notify ClockSource Status Change Event</value>
        public Action OnClockSourceStatusChanged {set; get;}
        
        /// <value>The device's ClockSource Change Event</value>
        public Action OnClockSourceChanged {set; get;}

        /// <summary>
        /// Show Device Info on std io.
        /// </summary>
        public void ShowDeviceInfo()
        {
            // The return values are ignored, so a failed read prints whatever the implementation
            // left in the out value.
            GetCurrentSampleRate( out uint sampleRate );
            GetCurrentClockSource( out ClockSource clockSource );

            // Read once so the count and the listing below come from the same driver query; each
            // access of ClockSources asks the driver again.
            ReadOnlyCollection<ClockSource> clockSources = ClockSources;
            
            System.Console.WriteLine( "Device " + Product + " by " + Manufacturer );
            System.Console.WriteLine( " Serial '" + Serial + "'" );
            System.Console.WriteLine( string.Format( " Current sample rate {0} Hz", sampleRate ) );
            // SupportedSampleRates is queried again here and again for the loop, so the count and
            // the listed rates come from separate driver calls.
            System.Console.WriteLine( string.Format(" {0} Sample Rates", SupportedSampleRates.Count) );
            
            foreach( uint supportedSampleRate in SupportedSampleRates )
            {
                System.Console.WriteLine( string.Format( "  {0} Hz", supportedSampleRate ) );
            }
            // The current clock source can be null when the read failed or its id matched no
            // listed source, and then an empty value is printed.
            System.Console.WriteLine( string.Format(" Current ClockSource: {0}", clockSource));
            
            System.Console.WriteLine( string.Format(" {0} Clock sources", clockSources.Count) );
            
            foreach( ClockSource driverSource in clockSources )
            {
                System.Console.WriteLine( string.Format("  {0}", driverSource) );
            }

            // Platform specific details go last, after the common fields every implementation
            // provides.
            System.Console.WriteLine( " " + GetDeviceInfoString() );
        }

        /// <returns>A string describing the object</returns>
        public override string ToString()
        {
            // Each call to this method queries the driver several times, so calling it on a
            // detached device can log warnings.
            string deviceInfo = GetDeviceInfoString();

            // Kept in a local so the joined text and the count below describe the same list.
            ReadOnlyCollection<ClockSource> clockSources = ClockSources;
            // The null-conditional guards the join here and the count in the format arguments
            // below.
            string clockSourcesString = (clockSources?.Count > 0) ? string.Join( ", ", clockSources ) : "No supported ClockSources";
            // Joining with "Hz, " plus the trailing "Hz" in the format gives, for example,
            // "44100Hz, 48000Hz".
            string sampleRatesString = (SupportedSampleRates?.Count > 0) ? string.Join( "Hz, ", SupportedSampleRates ) : "No supported sample rates";
            
            // Results are ignored, so a failed read shows whatever value the implementation left
            // in the out variable.
            GetCurrentSampleRate( out uint sampleRate );
            GetCurrentClockSource( out ClockSource currentClockSource );
            
            // Pid, Vid and UsbRevision print as four hex digits, for example Pid 10 becomes
            // 0x000A.
            return string.Format( "Device: {0} Product: {1}, Manufacturer: {2}, pid: 0x{3:X4}, vid: 0x{4:X4}, " +
                                  "Serial:'{5}' Firmware:v{6:X4}, Current sample rate: {7}Hz, Supported {8} sample rates: {9}Hz, " +
                                  "Has {10} ClockSources, Current clockSource: {11}, Device ClockSources: {12}",
                deviceInfo, Product, Manufacturer, Pid, Vid, 
                Serial, UsbRevision, sampleRate, SupportedSampleRates?.Count ?? 0, sampleRatesString, clockSources?.Count ?? 0,
                currentClockSource, clockSourcesString );
        }
    }
}
