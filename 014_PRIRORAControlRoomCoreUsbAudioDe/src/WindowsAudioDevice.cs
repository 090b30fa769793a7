/*
 * Wraps one opened driver device handle as a UsbAudioDevice. The constructor reads the device's
 * identity properties. When the driver accepts a notification registration, it also starts a
 * background thread that waits on a driver-signalled event and turns sample-rate and clock-source
 * notifications into the base class callbacks. Sample rates and clock sources are never cached:
 * each read of SupportedSampleRates or ClockSources queries the driver again, and
 * GetCurrentClockSource matches the driver's current id against a fresh ClockSources list. Dispose
 * closes the handle, then signals and joins the event thread before releasing the two wait events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;
using PelteVo;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Class that represents a Windows Audio Device.
    /// </summary>
    public class WindowsAudioDevice : UsbAudioDevice
    {
        /// <summary>
        /// One trace source shared by every instance of this class.
        /// </summary>
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource( "WindowsAudioDevice", SourceLevels.Information );
        /// <summary>
        /// Auto-reset event whose wait handle is given to the driver at registration. The driver
        /// signals it, and waiting on it resets it, so each signal leads to one
        /// ReadDeviceNotification call in the event thread.
        /// </summary>
        private readonly AutoResetEvent m_deviceEvent = new AutoResetEvent( false );
        /// <summary>
        /// Manual-reset, so once Dispose sets it, it stays signalled and the event thread's WaitAny
        /// returns index 1 on its next wait.
        /// </summary>
        private readonly ManualResetEvent m_disposeEvent = new ManualResetEvent( false );
        /// <summary>
        /// Handle opened by the detector's OpenDeviceByIndex. Every driver call here uses it, and
        /// Dispose closes it.
        /// </summary>
        private readonly IntPtr m_deviceHandle;
        /// <summary>
        /// Stays null when notification registration fails, which is why Dispose joins it through a
        /// null-conditional.
        /// </summary>
        private readonly Thread m_deviceEventThread;

        public WindowsAudioDevice( IntPtr handle )
        {
            // Only IntPtr.Zero is rejected; the handle gets no other check here.
            PriroraAssert.Assert( handle != IntPtr.Zero, "Creating a Windows Audio Device with a null handle" );
            m_deviceHandle = handle;

            // A failed property read only logs a warning. Construction continues, and the identity
            // properties below are copied from whatever the out struct holds.
            if( !ThesyconDriver.GetDeviceProperties( handle, out ThesyconDriver.TUsbAudioDeviceProperties thesyconDeviceProperties ) )
            {
                s_trace.TraceEvent( TraceEventType.Warning, "Failed to get device properties" );
            }

            // The notification thread is created only when the driver accepts the event handle.
            // Otherwise the get and set calls still work, but none of the change callbacks are
            // ever raised.
            if( ThesyconDriver.RegisterDeviceNotification( m_deviceHandle, m_deviceEvent.SafeWaitHandle ) )
            {
                // A background thread, so it does not keep the process alive. It is registered
                // with ThreadManager before it starts.
                m_deviceEventThread = new Thread( DeviceEventThread )
                                      {
                                          IsBackground = true,
                                          Name = "PriroraAudioDeviceWindows.DeviceEventThread",
                                          Priority = ThreadPriority.Normal
                                      };

                ThreadManager.Add( m_deviceEventThread );
                m_deviceEventThread.Start();
            }

            // Get Supported Sample Rates
            ReadOnlyCollection<uint> supportedSampleRates = GetSupportedSampleRates();
            
            // These rates are read only for tracing; SupportedSampleRates asks the driver again
            // each time it is read.
            s_trace.TraceEvent( TraceEventType.Verbose, "Supported Sample Rates" );
            foreach( uint sampleRate in supportedSampleRates )
            {
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format( "  {0}Hz", sampleRate ) );
            }

            s_trace.TraceEvent( TraceEventType.Verbose, string.Format( "Got device properties {0}", thesyconDeviceProperties ) );
            
            // The base class's protected setters are filled once here and are not refreshed
            // anywhere else in this class.
            Serial = thesyconDeviceProperties.serialNumberString;
            Product = thesyconDeviceProperties.productString;
            Manufacturer = thesyconDeviceProperties.manufacturerString;
            Vid = thesyconDeviceProperties.usbVendorId;
            Pid = thesyconDeviceProperties.usbProductId;
            UsbRevision = thesyconDeviceProperties.usbRevisionId;
        }

        /// <summary>
        /// Expression-bodied, so every read is a new driver query. The base ShowDeviceInfo reads it
        /// twice, once for Count and once for the loop, which costs two queries.
        /// </summary>
        public override ReadOnlyCollection<uint> SupportedSampleRates => GetSupportedSampleRates();

        private ReadOnlyCollection<uint> GetSupportedSampleRates()
        {
            // A failed query only logs a warning; the code carries on with the array the driver
            // call returned.
            if( !ThesyconDriver.GetSupportedSampleRates( m_deviceHandle, out uint[] sampleRates ) )
            {
                s_trace.TraceEvent( TraceEventType.Warning, "Failed to get supported sample rates" );
            }
            
            s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Supported {0} sample rates", sampleRates.Length) );
            
            foreach (uint sampleRate in sampleRates)
            {
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format("  {0}Hz", sampleRate) );
            }

            // The collection wraps the driver's array rather than copying it.
            return new ReadOnlyCollection<uint>( sampleRates );
        }

        /// <summary>
        /// As with SupportedSampleRates, each read queries the driver and builds new ClockSource
        /// objects, so two reads never return the same instances.
        /// </summary>
        public override ReadOnlyCollection<ClockSource> ClockSources => UpdateClockSources();

        private ReadOnlyCollection<ClockSource> UpdateClockSources()
        {
            if( !ThesyconDriver.GetSupportedClockSources( m_deviceHandle, out ThesyconDriver.TUsbAudioClockSource[] thesyconClockSources ) )
            {
                s_trace.TraceEvent( TraceEventType.Warning, "Failed to get supported clock sources" );
            }
            
            s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Supported {0} Clock Sources", thesyconClockSources.Length) );
            
            foreach( ThesyconDriver.TUsbAudioClockSource thesyconClockSource in thesyconClockSources )
            {
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format("  {0}", thesyconClockSource) );
            }
            
            return GetClockSourcesFromThesyconClockSource( thesyconClockSources );
        }

        /// <summary>
        /// Converts each driver struct into a ClockSource, keeping driver order and taking the
        /// name, the id and a validity flag. Only a clockIsValid of exactly 1 gives a valid source;
        /// 0 or any other value gives an invalid one.
        /// </summary>
        private ReadOnlyCollection<ClockSource> GetClockSourcesFromThesyconClockSource( ThesyconDriver.TUsbAudioClockSource[] thesyconClockSources )
        {
            List<ClockSource> clockSources = new List<ClockSource>();

            foreach( ThesyconDriver.TUsbAudioClockSource tUsbAudioClockSource in thesyconClockSources )
            {
                ClockSource newClockSource = new ClockSource( tUsbAudioClockSource.clockNameString,
                    tUsbAudioClockSource.clockSourceId, tUsbAudioClockSource.clockIsValid == 1 );
                
                clockSources.Add(newClockSource);
            }

            return new ReadOnlyCollection<ClockSource>( clockSources );
        }

        /// <summary>
        /// Runs until shutdown or dispose. WaitAny returns the lowest index among signalled
        /// handles, so shutdown wins over dispose, and both win over a device event signalled at
        /// the same time.
        /// </summary>
        private void DeviceEventThread()
        {
            try
            {
                WaitHandle[] waitHandles = new WaitHandle[]
                                           {
                                               LifetimeManagement.ApplicationHasBegunShuttingDownEvent,
                                               m_disposeEvent, m_deviceEvent
                                           };

                // The loop condition is checked again after each handled device event, so a
                // shutdown already under way ends the thread even if its event did not win
                // WaitAny.
                while( !LifetimeManagement.ApplicationIsShuttingDown )
                {
                    int waitResult = WaitHandle.WaitAny( waitHandles );

                    switch( waitResult )
                    {
                        case 0: //application has begun shutting down so quit thread
                            s_trace.TraceEvent( TraceEventType.Information, "DeviceEventThread signalled to shutdown" );
                            return;
                        
                        case 1: // Dispose object
                            s_trace.TraceEvent( TraceEventType.Verbose, "DeviceEventThread signalled to finish" );
                            return;
                        
                        case 2: // Read event from driver.
                            
                            // One notification is read per wake-up. The callbacks run on this
                            // thread, so a slow handler delays the next read.
                            if( ThesyconDriver.ReadDeviceNotification( m_deviceHandle, out ThesyconDriver.TUsbAudioNotifyEvent eventType ) )
                            {
                                switch( eventType )
                                {
                                    case ThesyconDriver.TUsbAudioNotifyEvent.NotifyEvent_SampleRateChanged:
                                        OnSampleRateChanged?.Invoke();
                                        break;
                                    
                                    // These three notification types share one branch that raises
                                    // OnClockSourceChanged and then OnClockSourceStatusChanged, so
                                    // a handler subscribed to both is called twice per
                                    // notification.
                                    case ThesyconDriver.TUsbAudioNotifyEvent.NotifyEvent_ClockSourceStatusChanged:
                                    case ThesyconDriver.TUsbAudioNotifyEvent.NotifyEvent_CurrentClockSourceChanged:
                                    case ThesyconDriver.TUsbAudioNotifyEvent.NotifyEvent_AcNodeInterrupt:
                                        OnClockSourceChanged?.Invoke();
                                        OnClockSourceStatusChanged?.Invoke();
                                        break;
                                    
                                    // Any other notification type is logged and otherwise ignored.
                                    default:
                                        s_trace.TraceEvent( TraceEventType.Verbose, string.Format( "DeviceEventThread read unknown event type {0}", eventType ) );
                                        break;
                                }
                            }
                            else
                            {
                                s_trace.TraceEvent( TraceEventType.Warning, "DeviceEventThread failed to read device notification type." );
                            }

                            break;
                    }
                }
            }
            catch( Exception exception )
            {
                // An exception ends the thread. It is rethrown only when ProcessUtil says
                // unhandled exceptions terminate the process; otherwise the device just stops
                // delivering callbacks.
                s_trace.TraceEvent( TraceEventType.Error, 0, string.Format( "PriroraAudioDeviceDetectorWindows.DeviceEventThread failed with {0}", exception ) );
                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
        }

        /// <param name="sampleRate">The device's current sample rate.</param>
        /// <returns>True if successful</returns>
        public override bool GetCurrentSampleRate( out uint sampleRate )
        {
            // The out value comes straight from the driver and holds a real rate only when true is
            // returned.
            bool success = ThesyconDriver.GetCurrentSampleRate( m_deviceHandle, out sampleRate );

            if( success )
            {
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Current sample rate is {0}Hz", sampleRate) );
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Warning, "Failed to GetCurrentSampleRate" );
            }
            
            return success;
        }

        /// <param name="sampleRate">The sample rate to set.</param>
        /// <returns>True if successful</returns>
        public override bool SetSampleRate( uint sampleRate )
        {
            // The rate is not checked against SupportedSampleRates here; the driver decides
            // whether to accept it, and its result is returned unchanged.
            bool success = ThesyconDriver.SetSampleRate( m_deviceHandle, sampleRate );
            if( success )
            {
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Set sample rate to {0}Hz", sampleRate) );
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Warning, string.Format( "Failed to SetSampleRate to {0}Hz.", sampleRate ) );
            }
            
            return success;
        }

        /// <summary>
        /// Gets the device's current clock source.
        /// </summary>
        /// <param name="clockSource">The device's current clock source.</param>
        /// <returns>True if successful</returns>
        public override bool GetCurrentClockSource( out ClockSource clockSource )
        {
            // Starts as null so that a failed driver call returns false with a null source.
            clockSource = null;
            ThesyconDriver.TUsbAudioClockSource thesyconClockSource = default( ThesyconDriver.TUsbAudioClockSource );
            // The driver fills the default struct passed by ref with the current source's data,
            // including its id.
            var success = ThesyconDriver.GetCurrentClockSource( m_deviceHandle, ref thesyconClockSource );

            if( success )
            {
                // Searches a freshly queried ClockSources list for the driver's id. If no listed
                // source has that id, the method still returns true but with a null source. For
                // example, a current id of 3 against listed ids 1 and 2 gives true and null.
                clockSource = ClockSources.FirstOrDefault(source => source.Identifier == thesyconClockSource.clockSourceId);
                s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Got current clock source {0}", clockSource) );
                return true;
            }
            
            s_trace.TraceEvent( TraceEventType.Warning, "Failed to GetCurrentClockSource." );
            return success;
        }

        /// <param name="clockSourceId">The id of the device's current clock source.</param>
        /// <returns>True if successful</returns>
        public override bool SetCurrentClockSource( uint clockSourceId )
        {
            // The id is passed on unchecked; the driver's result alone decides success.
            if( !ThesyconDriver.SetCurrentClockSource( m_deviceHandle, clockSourceId ) )
            {
                s_trace.TraceEvent( TraceEventType.Warning, string.Format( "Failed to SetCurrentClockSource to {0}.", clockSourceId ) );
                return false;
            }
            
            s_trace.TraceEvent( TraceEventType.Verbose, string.Format("SetCurrentClockSource to {0}.", clockSourceId ) );
            return true;
        }

        /// <summary>
        /// Used by the base ShowDeviceInfo and ToString, and shows only the raw handle value.
        /// </summary>
        protected override string GetDeviceInfoString()
        {
            return string.Format( "Audio handle: {0}", m_deviceHandle );
        }

        protected override void Dispose( bool canDisposeManagedResources )
        {
            
            try
            {
                // The handle is closed only while the driver reports successful initialisation;
                // otherwise the close call is skipped.
                if( ThesyconDriver.InitialisedSuccessfully )
                {
                    var success = ThesyconDriver.CloseDevice( m_deviceHandle );
                    s_trace.TraceEvent( TraceEventType.Verbose, string.Format("Disposed closed device {0}.", success ) );
                }
                
                // The managed part runs only for an explicit Dispose. The thread is woken through
                // the dispose event and joined before the two events it waits on are disposed.
                if( canDisposeManagedResources )
                {
                    m_disposeEvent.Set();
                    // Null when notification registration failed, in which case there is no thread
                    // to join.
                    m_deviceEventThread?.Join();
                    m_deviceEvent.Dispose();
                    m_disposeEvent.Dispose();
                }
            }
            finally
            {
                // Runs in finally so the base disposal happens even if closing, joining or
                // disposing the events throws.
                base.Dispose( canDisposeManagedResources );
            }
        }
    }
}
