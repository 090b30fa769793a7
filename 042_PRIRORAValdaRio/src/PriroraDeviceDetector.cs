/*
 * Runs a single background thread that repeatedly asks every registered detector for its current
 * device list and keeps, per DetectionType, the set of devices seen on the previous pass. Each
 * pass closes and drops devices that have vanished and records new ones. It then hands every
 * present device to the all-device callbacks and to those registered under its Description.
 * RegisterDeviceDetector creates the per-type set the loop expects, and PromptRedetection and
 * shutdown both signal the shared wait handle to cut the sleep between passes short.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    public static class PriroraDeviceDetector
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDeviceDetector", SourceLevels.Information);

        /// <summary>
        /// Set by PromptRedetection and cleared by the detection thread, which then zeroes
        /// searchCount so the following wait is skipped.
        /// </summary>
        private static bool s_resetSearchCount;
        /// <summary>
        /// Auto-reset, so one Set releases a single wait; if the thread is not waiting at the time,
        /// the signal stays pending and the next WaitOne returns at once.
        /// </summary>
        private static readonly EventWaitHandle s_searchWait = new AutoResetEvent(false);

        private static readonly object s_detectionDelegateLock = new object();
        /// <summary>
        /// The lock is also held for a whole detection pass, so registering a detector blocks until
        /// any running pass finishes.
        /// </summary>
        private static readonly List<IDetectsDevices> s_detectDevicesDelegates = new List<IDetectsDevices>();

        private static readonly object s_deviceCallbackLock = new object();
        private static readonly List<HandleDeviceInfoCallback> s_callbacksForAnyDevice = new List<HandleDeviceInfoCallback>();
        /// <summary>
        /// Keyed by exact Description string; several callbacks may share a key and all of them run
        /// for a matching device.
        /// </summary>
        private static readonly Dictionary<string, List<HandleDeviceInfoCallback>> s_callbacksByDeviceDescription = new Dictionary<string, List<HandleDeviceInfoCallback>>();

        /// <summary>
        /// One set per DetectionType, created by RegisterDeviceDetector; membership uses
        /// PriroraDeviceCommunication equality, which means Identifier.
        /// </summary>
        private static readonly Dictionary<string, HashSet<PriroraDeviceCommunication>> s_detectedDeviceCommunicationsByType = new Dictionary<string, HashSet<PriroraDeviceCommunication>>();
        private static Thread s_deviceDetectionThread;
        /// <summary>
        /// Milliseconds between passes; changed only by the SetDetectionInterval terminal command
        /// and read by the thread at each wait.
        /// </summary>
        private static int s_detectionInterval = 1000;

        public delegate void HandleDeviceInfoCallback(PriroraDeviceCommunication info);

        /// <summary>
        /// Runs on first use of the class, so the shutdown hook and terminal commands exist before
        /// any detector is registered or the thread started.
        /// </summary>
        static PriroraDeviceDetector()
        {
            LifetimeManagement.OnBeginShutDown += OnBeginShutdown;
            AddTerminalCommands();
        }

        private static void AddTerminalCommands()
        {
            var cmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("DeviceDetector", "Device detector diagnostics");
            cmdLevel.AddCmd(new Cmd("ShowDetected", "Show all detected devices", ShowDetectedDevices));
            cmdLevel.AddCmd(new Cmd("SetDetectionInterval", "Sets the interval in milliseconds between performing detections", SetDetectionInterval
                , new MandatoryArgument("DetectionInterval", "Number of milliseconds to wait between detections.")));
        }

        /// <summary>
        /// Prints each detection type followed by the devices held from the latest pass, using
        /// PriroraDeviceCommunication.Show for the details.
        /// </summary>
        private static void ShowDetectedDevices()
        {
            Console.WriteLine("Detected Devices:");
            foreach (var typeDevicesPair in s_detectedDeviceCommunicationsByType)
            {
                Console.WriteLine("    " + typeDevicesPair.Key + " Detected Devices:");
                foreach (var detectedDevice in typeDevicesPair.Value)
                {
                    detectedDevice.Show("        ");
                }
            }
        }

        /// <summary>
        /// Zero is accepted and makes passes run back to back; a negative value becomes 1000 ms.
        /// The new value takes effect at the thread's next wait, not the one in progress.
        /// </summary>
        private static void SetDetectionInterval(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("DetectionInterval", out var interval))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "SetDetectionInterval: You must supply an integer value for the delay in milliseconds.");
                return;
            }

            if (interval < 0)
            {
                interval = 1000;
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"SetDetectionInterval: Receieved negative value for milliseconds. Defaulting to {interval}ms.");
            }

            s_detectionInterval = interval;
            s_trace.TraceEvent(TraceEventType.Warning, 0,
                $"SetDetectionInterval: Setting device detection interval value to {s_detectionInterval}ms.");
        }

        /// <summary>
        /// Wakes the detection thread from its wait so it can see the shutdown flag and leave the
        /// loop without waiting out the interval.
        /// </summary>
        private static void OnBeginShutdown(object sender, System.EventArgs e)
        {
            s_searchWait.Set();
        }

        /// <summary>
        /// A detector whose library is missing is only logged and never added, so it is never
        /// scanned.
        /// </summary>
        public static void RegisterDeviceDetector(IDetectsDevices deviceDetector)
        {
            if (!deviceDetector.LibraryIsPresent())
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    deviceDetector.DetectionType + " No library detected. Prirora devices will not be discovered.");
                return;
            }

            if (deviceDetector.GetLibraryVersion(out var libraryVersion))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    deviceDetector.DetectionType + " Using library version " + libraryVersion);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    deviceDetector.DetectionType + " Unable to determine library version");
            }

            // Registering a second detector with the same DetectionType replaces that type's set
            // with an empty one, so its devices count as new on the next pass.
            s_detectedDeviceCommunicationsByType[deviceDetector.DetectionType] = new HashSet<PriroraDeviceCommunication>();
            lock (s_detectionDelegateLock)
            {
                s_detectDevicesDelegates.Add(deviceDetector);
            }
        }

        /// <summary>
        /// Only the first call starts a thread; later calls just log. The thread starts even with
        /// no detectors, in which case each pass does nothing but wait.
        /// </summary>
        public static void StartDetection()
        {
            if (s_deviceDetectionThread != null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Detection thread is already running.");
                return;
            }

            lock (s_detectionDelegateLock)
            {
                if (s_detectDevicesDelegates.Count == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "No device detectors registered.");
                }
            }

            s_deviceDetectionThread = new Thread(DeviceDetectionThread) { IsBackground = true, Name = "PriroraDeviceDetector" };
            ThreadManager.Add(s_deviceDetectionThread);
            s_deviceDetectionThread.Start();
        }

        /// <summary>
        /// Rechecks LibraryIsPresent on every registered detector at call time and returns false on
        /// the first one that fails, or when none are registered.
        /// </summary>
        public static bool DeviceDetectorsRegisteredAndHasLibrary()
        {
            lock (s_detectionDelegateLock)
            {
                if (s_detectDevicesDelegates.Count == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "No device detectors registered.");
                    return false;
                }

                foreach (var detectDelegate in s_detectDevicesDelegates)
                {
                    if (!detectDelegate.LibraryIsPresent())
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0,
                            detectDelegate.DetectionType + " Detector library wasn't present.");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Trace: the thread is waiting on a 1000 ms interval, and this sets the flag and the
        /// event. The wait ends at once and a pass runs. The next iteration then sees the flag,
        /// resets searchCount to 0 and runs another pass with no wait.
        /// </summary>
        public static void PromptRedetection()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Prirora device detector prompted for redetection");
            s_resetSearchCount = true;
            s_searchWait.Set();
        }

        public static void RegisterForAllDeviceInfo(HandleDeviceInfoCallback deviceInfoCallback)
        {
            lock (s_deviceCallbackLock)
            {
                s_callbacksForAnyDevice.Add(deviceInfoCallback);
            }
        }

        /// <summary>
        /// Asserts a non-empty description, then appends to the list for that key, creating the
        /// list on first use; registering the same callback twice makes it run twice.
        /// </summary>
        public static void RegisterForDeviceInfo(string deviceDescription, HandleDeviceInfoCallback deviceInfoCallback)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceDescription), "Unable to register for device info without Device Description");
            lock (s_deviceCallbackLock)
            {
                if (!s_callbacksByDeviceDescription.TryGetValue(deviceDescription, out var deviceCallbacks))
                {
                    deviceCallbacks = new List<HandleDeviceInfoCallback>();
                    s_callbacksByDeviceDescription.Add(deviceDescription, deviceCallbacks);
                }
                deviceCallbacks.Add(deviceInfoCallback);
            }
        }

        /// <summary>
        /// Starts every callback on the thread pool so they run in parallel, then blocks the
        /// detection thread until all finish. Faults from any callback surface as one
        /// AggregateException. Each inner exception is logged rather than rethrown, so one failing
        /// callback does not stop the pass.
        /// </summary>
        private static void ProcessDeviceCallbacks(PriroraDeviceCommunication priroraDevice, List<HandleDeviceInfoCallback> deviceCallbacks)
        {
            var callbackTasks = new List<Task>();
            foreach (var deviceInfoCallback in deviceCallbacks)
            {
                callbackTasks.Add(Task.Run(() => deviceInfoCallback(priroraDevice)));
            }
            try
            {
                Task.WaitAll(callbackTasks.ToArray());
            }
            catch (AggregateException ae)
            {
                foreach (var ex in ae.InnerExceptions)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        $"Exception processing deviceCallback for {priroraDevice.Identifier}. Exception: {ex}");
                }
            }
        }
    
        /// <summary>
        /// Loops until shutdown, running one pass over all detectors per iteration after a wait on
        /// s_searchWait. searchCount is incremented before each wait unless a redetection was
        /// prompted. With no prompt it is already 1 on the first iteration, so the default 1000 ms
        /// wait applies; after PromptRedetection it is reset to 0 and that iteration waits 0 ms.
        /// </summary>
        private static void DeviceDetectionThread()
        {
            ThreadManager.Add((string)null);
            int searchCount = 0;
            s_trace.TraceEvent(TraceEventType.Information, 0, "Prirora devices detection thread started.");
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                if (s_resetSearchCount)
                {
                    s_resetSearchCount = false;
                    searchCount = 0;
                }
                else
                {
                    searchCount++;
                }

                // The first detection runs immediately, subsequent ones wait for the interval.
                var waitTime = (searchCount == 0) ? 0 : s_detectionInterval;
                s_searchWait.WaitOne(waitTime);
                // Checked again after the wait because the shutdown handler signals the same
                // event, and a pass must not start once shutdown has begun.
                if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    break;
                }
                
                lock (s_detectionDelegateLock)
                {
                    try
                    {
                        foreach (var detectDevicesDelegate in s_detectDevicesDelegates)
                        {
                            if (!detectDevicesDelegate.DetectDevices(out var devices))
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "DeviceDetectionThread: Failed to detect devices");
                                continue;
                            }

                            // The diff against the previous pass uses Identifier-based equality,
                            // so a device object recreated by the detector with the same
                            // Identifier counts as already present.
                            if (!s_detectedDeviceCommunicationsByType.TryGetValue(detectDevicesDelegate.DetectionType, out var previouslyDetectedDevices))
                            {
                                PriroraAssert.Fail("No entry found for " + detectDevicesDelegate.DetectionType);
                            }

                            // ToArray snapshots the removals before the loop body edits the set,
                            // which would otherwise invalidate the enumeration.
                            foreach (var removedPreviousDevice in
                                previouslyDetectedDevices.Where(n => !devices.Contains(n)).ToArray())
                            {
                                s_trace.TraceEvent(TraceEventType.Information,
                                    "DeviceDetectionThread device removed: " + removedPreviousDevice.Identifier + " - " + removedPreviousDevice.Description);
                                // A vanished device is closed, if still open, before it is dropped
                                // from the set.
                                if (removedPreviousDevice.IsOpen)
                                {
                                    removedPreviousDevice.CloseDevice();
                                }

                                previouslyDetectedDevices.Remove(removedPreviousDevice);
                            }

                            // Computed after removals; anything not in the remaining set is new
                            // and gets added, while the set keeps its earlier object for devices
                            // already present.
                            var newDevices = devices.Where(n => !previouslyDetectedDevices.Contains(n)).ToArray();

                            foreach (var newDevice in newDevices)
                            {
                                s_trace.TraceEvent(TraceEventType.Information,
                                    "DeviceDetectionThread device connected: " + newDevice.Identifier + " - " + newDevice.Description);
                                previouslyDetectedDevices.Add(newDevice);
                            }

                            // Callbacks run for every device returned by this pass, not only new
                            // ones, so a callback fires once per pass for as long as its device
                            // stays detected.
                            foreach (var deviceInfo in devices)
                            {
                                if (deviceInfo == null)
                                {
                                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                                        "DeviceDetectionThread: deviceInfo node was null.");
                                    continue;
                                }

                                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                    "DeviceDetectionThread: Detected device {0} - {1}", deviceInfo.Identifier, deviceInfo.Description);
                                // Holding the callback lock for the whole dispatch keeps the
                                // callback lists from changing while tasks run; registration calls
                                // wait until dispatch ends.
                                lock (s_deviceCallbackLock)
                                {
                                    ProcessDeviceCallbacks(deviceInfo, s_callbacksForAnyDevice);
                                    if (s_callbacksByDeviceDescription.TryGetValue(deviceInfo.Description, out var deviceCallbacks))
                                    {
                                        ProcessDeviceCallbacks(deviceInfo, deviceCallbacks);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"DeviceDetectionThread: Exception: {ex}");
                        // When the process is configured to terminate on unhandled exceptions the
                        // error is rethrown; otherwise the loop carries on with the next pass.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Prirora devices detection thread finished.");
        }

        /// <summary>
        /// One-off synchronous scan that returns the first non-null device whose Identifier matches
        /// devIdentifier. It returns null when no detector reports a match, or when an exception is
        /// caught and not rethrown. It neither takes s_detectionDelegateLock nor updates the
        /// detected sets or runs callbacks.
        /// </summary>
        public static PriroraDeviceCommunication DetectSpecificDevice(string devIdentifier)
        {
            try
            {
                foreach (var detectDevicesDelegate in s_detectDevicesDelegates)
                {
                    if (!detectDevicesDelegate.DetectDevices(out var devices))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            "DetectSpecificDevice: Failed to detect devices");
                        continue;
                    }

                    foreach (var deviceInfo in devices)
                    {
                        if (deviceInfo == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0,
                                "DetectSpecificDevice: deviceInfo node was null.");
                            continue;
                        }

                        if (deviceInfo.Identifier == devIdentifier)
                        {
                            return deviceInfo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"DetectSpecificDevice: Exception: {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            return null;
        }
    }
}
