/*
 * Keeps the base detector's shared device list in step with the USB audio devices the driver
 * reports. Once the driver is initialised, it registers two driver-signalled events for arrival
 * and removal and runs a background thread. On either signal, that thread rebuilds the whole list
 * through DetectAudioDevices and passes it to OnDevicesChangedEvent. Driver library events stop
 * the thread and unregister before an unload, then restart registration or rebuild the list after
 * a load or unload. Detection holds a lock, disposes every previously created device and opens a
 * new WindowsAudioDevice per enumerated index.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib;
using PelteVo;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Class that detects USB audio devices.
    /// </summary>
    public class WindowsAudioDeviceDetector : UsbAudioDeviceDetector, IDisposable
    {
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource( "WindowsAudioDeviceDetector", SourceLevels.Information );        
        
        /// <summary>
        /// Its handle is passed to the driver at PnP registration. Auto-reset, so each arrival
        /// signal triggers one rebuild.
        /// </summary>
        private readonly AutoResetEvent m_deviceAddedEvent = new AutoResetEvent( false );
        /// <summary>
        /// Removal counterpart of the added event, also auto-reset, so each signal triggers one
        /// rebuild.
        /// </summary>
        private readonly AutoResetEvent m_deviceRemovedEvent = new AutoResetEvent( false );
        /// <summary>
        /// Manual-reset and set only by Dispose, so it stays signalled and the thread exits on its
        /// next wait.
        /// </summary>
        private readonly ManualResetEvent m_disposingClassEvent = new ManualResetEvent( false );
        /// <summary>
        /// Manual-reset, set by StopDetecting before a library unload and reset by StartDetecting
        /// for the next thread.
        /// </summary>
        private readonly ManualResetEvent m_unloadingLibraryEvent = new ManualResetEvent( false );
        /// <summary>
        /// Replaced on each successful StartDetecting and set to null by StopDetecting. Stays null
        /// if registration never succeeded.
        /// </summary>
        private Thread m_deviceEventThread;
        /// <summary>
        /// True between a successful registration and StopDetecting. It keeps StopDetecting from
        /// acting twice and gates unregistering in Dispose.
        /// </summary>
        private bool m_registeredForNotifications;
        /// <summary>
        /// Serialises DetectAudioDevices, which can be entered from the PnP thread and from the
        /// library-event handlers.
        /// </summary>
        private readonly object m_detectLock = new object();

        public WindowsAudioDeviceDetector()
        {
            // Handlers are attached before the initialisation check, so a driver that is not ready
            // now can still start detection later when LibraryLoaded fires.
            ThesyconDriver.LibraryUnloading += ThesyconDriverOnLibraryUnloading;
            ThesyconDriver.LibraryUnloaded += ThesyconDriverOnLibraryUnloaded;
            ThesyconDriver.LibraryLoaded += ThesyconDriverOnLibraryLoaded;
            
            // On failure the constructor returns with nothing registered and no thread. A later
            // DetectAudioDevices call then returns an empty collection.
            if( !ThesyconDriver.InitialisedSuccessfully ) // Driver issue
            {
                s_trace.TraceEvent( TraceEventType.Warning, "Failed to initialise the Prirora Usb Audio Device driver." );
                return; // There's nothing more that can be done here.
            }

            StartDetecting();
            s_trace.TraceEvent( TraceEventType.Verbose, "WindowsAudioDeviceDetector: Started correctly." );
        }

        private void StartDetecting()
        {
            try
            {
                // Registers the added and removed wait handles with the driver. Any status other
                // than success leaves the detector unregistered and without a thread.
                var pnpRegistrationResult =
                    ThesyconDriver.TUSBAUDIO_RegisterPnpNotification( m_deviceAddedEvent.SafeWaitHandle,
                        m_deviceRemovedEvent.SafeWaitHandle, IntPtr.Zero, 0u, 0u );
                if( pnpRegistrationResult != ThesyconDriver.TUsbAudioStatus.TSTATUS_SUCCESS ) // Driver issue
                {
                    s_trace.TraceEvent( TraceEventType.Warning, // Driver issue.
                        $"StartDetecting: Failed to register for PnP notifications. TUSBAUDIO_RegisterPnpNotification returned {pnpRegistrationResult}" );
                    return;
                }

                m_registeredForNotifications = true;
                // A previous StopDetecting leaves this manual-reset event set; without the reset,
                // the new thread's WaitAny would return index 2 at once and the thread would exit.
                m_unloadingLibraryEvent.Reset();
                m_deviceEventThread = new Thread( DeviceEventThread )
                                      {
                                          IsBackground = true,
                                          Name = "PriroraAudioDeviceDetectorWindows.DeviceEventThread",
                                          Priority = ThreadPriority.Normal
                                      };
                ThreadManager.Add( m_deviceEventThread );
                m_deviceEventThread.Start();
            }
            catch( Exception e )
            {
                // Exceptions are only logged, so neither the constructor nor the LibraryLoaded
                // handler fails because detection could not start.
                s_trace.TraceEvent( TraceEventType.Error, 0, $"StartDetecting: Encountered exception: {e}" );
            }
        }

        private void StopDetecting()
        {
            // Does nothing unless registered, so a second call with no new registration in between
            // has no effect.
            if( m_registeredForNotifications )
            {
                try
                {
                    // Setting this makes the thread's WaitAny return index 2, so the Join below
                    // can complete.
                    m_unloadingLibraryEvent.Set();
                    m_deviceEventThread.Join(); // Thread must end before calling TUSBAUDIO_UnregisterPnpNotification
                    m_deviceEventThread = null;
                    ThesyconDriver.TUSBAUDIO_UnregisterPnpNotification();
                    m_registeredForNotifications = false;
                }
                catch( Exception e )
                {
                    // Only logged; if the exception comes before the flag is cleared, the flag
                    // stays true.
                    s_trace.TraceEvent( TraceEventType.Error, 0, $"StopDetecting: Encountered exception: {e}" );
                }
            }
        }

        /// <summary>
        /// After a load, registration restarts and the list is rebuilt at once, so listeners learn
        /// about devices already present without waiting for a PnP signal.
        /// </summary>
        private void ThesyconDriverOnLibraryLoaded( object sender, EventArgs e )
        {
            StartDetecting();
            PlugAndPlayEvent();
        }

        /// <summary>
        /// Runs on the unloading notification, so the thread is stopped and PnP notification
        /// unregistered before the unload completes.
        /// </summary>
        private void ThesyconDriverOnLibraryUnloading( object sender, EventArgs e )
        {
            StopDetecting();
        }

        /// <summary>
        /// The rebuild disposes the previous devices. If the driver then reports it is not
        /// initialised, listeners receive an empty collection.
        /// </summary>
        private void ThesyconDriverOnLibraryUnloaded( object sender, EventArgs e )
        {
            // Determine which devices are still there.
            PlugAndPlayEvent();
        }

        /// <summary>
        /// The order of the handle array sets priority: WaitAny returns the lowest signalled index,
        /// so shutdown, dispose and unload each end the thread even while a device event is
        /// pending.
        /// </summary>
        private void DeviceEventThread()
        {
            try
            {
                s_trace.TraceEvent( TraceEventType.Information, "Starting DeviceEventThread" );
                var waitHandles = new WaitHandle[]
                                  {
                                      LifetimeManagement.ApplicationHasBegunShuttingDownEvent,
                                      m_disposingClassEvent, m_unloadingLibraryEvent, m_deviceAddedEvent,
                                      m_deviceRemovedEvent
                                  };

                while( !LifetimeManagement.ApplicationIsShuttingDown )
                {
                    int waitResult = WaitHandle.WaitAny( waitHandles );

                    switch( waitResult )
                    {
                        case 0: // Application has begun shutting down so quit thread.
                            s_trace.TraceEvent( TraceEventType.Information,
                                "DeviceEventThread signalled to shutdown" );
                            return;

                        case 1: // Dispose object.
                            s_trace.TraceEvent( TraceEventType.Information,
                                "DeviceEventThread signalled to stop because of dispose" );
                            return;

                        case 2: // Driver is Unloading.
                            s_trace.TraceEvent( TraceEventType.Information,
                                "DeviceEventThread signalled to stop because library unloaded." );
                            return;

                        // Arrival and removal are handled alike: the whole list is rebuilt rather
                        // than changed by one device.
                        case 3: // Event signalled that a device was added.
                            s_trace.TraceEvent( TraceEventType.Verbose,
                                "DeviceEventThread signalled that a device was added" );
                            PlugAndPlayEvent();
                            break;

                        case 4: // Event signalled that a device was removed.
                            s_trace.TraceEvent( TraceEventType.Verbose,
                                "DeviceEventThread signalled that a device was removed" );
                            PlugAndPlayEvent();
                            break;

                    }
                }
            }
            catch( Exception exception )
            {
                // Rethrown only when ProcessUtil says unhandled exceptions terminate the process.
                // The finally below logs the stop on every exit path.
                s_trace.TraceEvent( TraceEventType.Error, 0, $"DeviceEventThread failed with {exception}" );
                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                s_trace.TraceEvent( TraceEventType.Information, "DeviceEventThread Stopped" );
            }
        }

        /// <summary>
        /// Can run on the event thread or on the library-event thread; detection locks the shared
        /// list.
        /// </summary>
        private void PlugAndPlayEvent()
        {
            // The callback runs on the caller's thread, outside the detection lock, and receives a
            // read-only view over the live list rather than a snapshot.
            ReadOnlyCollection<UsbAudioDevice> detectedDevices = DetectAudioDevices();
            OnDevicesChangedEvent?.Invoke( detectedDevices );
        }

        /// <returns>A readonly collection of the detected UsbAudioDevices</returns>
        public override ReadOnlyCollection<UsbAudioDevice> DetectAudioDevices()
        {
            // The lock covers the whole try, including the catch, so two rebuilds never interleave
            // their dispose, clear and add steps.
            lock( m_detectLock )
            try
            {
                // Every device from the previous rebuild is disposed, which closes its handle and
                // stops its event thread. Because AsReadOnly returns a view of this same list,
                // collections handed out earlier see it cleared and refilled.
                foreach( UsbAudioDevice device in m_detectedAudioDevices )
                {
                    device?.Dispose();
                }

                m_detectedAudioDevices.Clear();

                // When the driver is not initialised, the list stays empty after the Clear and an
                // empty collection is returned.
                if( !ThesyconDriver.InitialisedSuccessfully )
                {
                    s_trace.TraceEvent( TraceEventType.Warning, "DetectAudioDevices unable to detect devices because Thesycon Driver was not initialised correctly" );
                }
                else
                {
                    // Enumerate audio devices.
                    var enumDevicesResult = ThesyconDriver.EnumerateDevices();
                    if( enumDevicesResult != ThesyconDriver.TUsbAudioStatus.TSTATUS_SUCCESS ) // error enumerating devices driver issues
                    {
                        s_trace.TraceEvent( TraceEventType.Warning, "DetectAudioDevices: Failed to enumerate Prirora Audio Devices" );
                    }
                    else
                    {
                        // get number of USB audio devices
                        var numDevices = ThesyconDriver.GetDeviceCount();
                        // Indexes run from 0 to count minus one. An index that fails to open is
                        // logged and skipped, so with 3 reported devices and index 1 failing, the
                        // list ends up with 2 devices.
                        for( uint uiDevIndex = 0; uiDevIndex < numDevices; uiDevIndex++ )
                        {
                            var openResult =
                                ThesyconDriver.OpenDeviceByIndex( uiDevIndex, out IntPtr deviceHandle );
                            if( openResult != ThesyconDriver.TUsbAudioStatus.TSTATUS_SUCCESS )
                            {
                                s_trace.TraceEvent( TraceEventType.Warning, $"GetAudioDevices failed to open TUsbAudio {openResult}" );
                            }
                             else
                             {
                                 s_trace.TraceEvent( TraceEventType.Verbose, "GetAudioDevices detected device" );
                                 // From here the new device owns the handle and closes it in its
                                 // own Dispose.
                                 m_detectedAudioDevices.Add( new WindowsAudioDevice( deviceHandle ) );
                            }
                        }
                    }
                }

                return m_detectedAudioDevices.AsReadOnly();
            }
            catch( Exception e )
            {
                s_trace.TraceEvent( TraceEventType.Warning, $"DetectAudioDevices Exception {e}" );
                // On an exception, the devices added before it are returned; indexes not yet
                // reached are missing.
                return m_detectedAudioDevices.AsReadOnly();
            }
        }
        
        protected virtual void Dispose( bool canDisposeManagedResources )
        {
            if( canDisposeManagedResources )
            {
                // Signal, then join before unregistering and before disposing the events the
                // thread is waiting on.
                m_disposingClassEvent.Set();

                m_deviceEventThread?.Join();

                // Unregistering and disposing the devices both happen only in this branch. Devices
                // are therefore not disposed here when registration never succeeded or the driver
                // no longer reports successful initialisation.
                if( m_registeredForNotifications && ThesyconDriver.InitialisedSuccessfully )
                {
                    ThesyconDriver.TUSBAUDIO_UnregisterPnpNotification();

                    foreach( UsbAudioDevice device in m_detectedAudioDevices )
                    {
                        device?.Dispose();
                    }
                }

                m_deviceAddedEvent.Dispose();
                m_deviceRemovedEvent.Dispose();
                m_disposingClassEvent.Dispose();
                m_unloadingLibraryEvent.Dispose();
            }
            
            s_trace.TraceEvent( TraceEventType.Verbose, "Dispose completed");
        }
        
        /// <summary>
        /// Passes true, so the thread is joined and the wait events are released along with any
        /// devices the branch above disposes.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
