using Options;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;

namespace PRIRORA.Communication.Ftdi
{
    /// <summary>Class to allow usage of the Ftdi driver.</summary>
    public static class FtdiDriver
    {
        /// <summary>Trace source.</summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Communication) + "." + nameof(FtdiDriver), SourceLevels.Warning);

        /// <summary>Event to notify subscribers of a Access Violation Exception.</summary>
        public static EventHandler AccessViolationExceptionCaught;

        #region Private Properties and Implementation

        /// <summary>Name of the library to use when making PInvoke calls.</summary>
        private const string LibraryFileName = "ssld2xx";

        #region FtdiDriverLock implementation.
        /// <summary>Lock to prevent device access while performing operations such as 
        /// querying, scanning, opening and closing devices. While the device must first 
        /// be opened, the handle is released by the native driver while in use, this lock 
        /// will prevent the device being closed in a new while it is in use.</summary>
        private static readonly FtdiDriverLock s_ftdiDriverLock = new FtdiDriverLock();
        #endregion
        #endregion

        #region Public Properties and Implementation
        /// <summary>
        /// Checks whether the native library file exists where each platform is expected to load it
        /// from: the system folder on Windows, and the application base directory on macOS and
        /// Linux. It only tests that the file is present; it does not load the library or check its
        /// exports.
        /// </summary>
        public static bool LibraryIsPresent()
        {
            // if file exists
            bool check = false;
            var path = string.Empty;

            if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                var fileName = LibraryFileName + ".dll";
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), fileName);
                check = File.Exists(path);
            }
            else if (ProcessUtil.SoftwarePlatform.IsMacOS())
            {
                var fileName = LibraryFileName + ".dylib";
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                check = File.Exists(path);
            }
            else if (ProcessUtil.SoftwarePlatform.IsLinux())
            {
                // Linux shared libraries carry a lib prefix, so the file checked here is
                // libssld2xx.so, while the DllImport name stays ssld2xx.
                var fileName = "lib" + LibraryFileName + ".so";
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                check = File.Exists(path);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Ftdi Driver is unable to determine the os platform");
            }

            // On an unrecognised platform path stays empty, so only the platform warning is logged
            // and the missing library warning is not added on top of it.
            if (!check && !string.IsNullOrEmpty(path))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Ftdi unable to find library in '{path}'");
            }

            return check;
        }

        /// <summary>The static constructor to register our vid and pid on non-Windows platform.</summary>
        static FtdiDriver()
        {
            // The vendor and product ids are registered only on platforms other than Windows,
            // because SetVidPid refuses the call on Windows. Running this in the static
            // constructor means the ids are registered before any other member of the class
            // touches the native library.
            if (!ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                var productIds = new List<uint> { 0x21, 0x23 };
                // The extra product id is added only when the Prirora12Tile option is on, so with the
                // option off those devices are not registered by this constructor.
                if (Options.Options.SupportsPrirora12Tile)
                {
                    productIds.Add(0x24);
                }

                // A failure to register one id is logged and the loop continues, so one rejected
                // pair does not stop the others from being registered, and the type initializer
                // never throws for this reason.
                foreach (uint productId in productIds)
                {
                    // This call goes through SetVidPid, which takes the driver read lock and
                    // catches native exceptions. This keeps a crash in the library from turning
                    // into a TypeInitializationException.
                    var ftStatus = SetVidPid(0x31E9, productId);
                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Ftdi failed to register vid 0x{0x31E9u:x4} and pid 0x{productId:x4}");
                    }
                }
            }
        }

        /// <summary>Sets the vendor id (VID) and product id (PID).</summary>
        /// <param name="vid">The vendor id to use.</param>
        /// <param name="pid">The product id to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetVidPid(uint vid, uint pid)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();

                // The platform check is done inside the lock and try block so that the finally
                // clause always releases the lock it entered, including on this early return.
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Windows Ftdi library does not support setting vid and pid.");
                    // On Windows the call returns FT_NOT_SUPPORTED without touching the native
                    // library.
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }

                return NativeMethods.FT_SetVIDPID(vid, pid);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"FT_SetVIDPID failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the device driver version.</summary>
        /// <param name="deviceHandle">The handle for the device from which the driver version is to be retrieved.</param>
        /// <param name="driverVersion">
        /// The 4 byte unsigned integer representing the version
        /// number as follows: A.B.C.D becomes 0xAABBCCDD.
        /// </param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetDriverVersion(IntPtr deviceHandle, out uint driverVersion)
        {
            // driverVersion is zeroed first so that it reads 0 on platforms other than Windows and
            // when an exception is caught.
            driverVersion = 0;

            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();

                // The version queries are passed to the native library only on Windows; on other
                // platforms they return FT_NOT_SUPPORTED and leave the value at 0.
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    return NativeMethods.FT_GetDriverVersion(deviceHandle, out driverVersion);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "GetDriverVersion is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"FT_GetDriverVersion failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the D2XX DLL version number.</summary>
        /// <param name="libraryVersion">
        /// The 4 byte unsigned integer representing the version
        /// number.
        /// </param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetLibraryVersion(out uint libraryVersion)
        {
            // libraryVersion reads 0 whenever FT_OK is not returned from the native call,
            // including on platforms other than Windows.
            libraryVersion = 0;

            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();

                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    return NativeMethods.FT_GetLibraryVersion(out libraryVersion);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "GetLibraryVersion is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception ex)
            {
                // An exception here is logged and reported as FT_OTHER_ERROR, but the
                // AccessViolationExceptionCaught event is not raised from this method.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetLibraryVersion failed with {ex}");
                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets a list of device descriptions.</summary>
        /// <param name="deviceInfos">The resulting device descriptions.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetDeviceList(out List<FT_DEVICE_LIST_INFO_NODE> deviceInfos)
        {
            // The list is created before the try block, so the out parameter is never null, even
            // when the native call fails or throws.
            deviceInfos = new List<FT_DEVICE_LIST_INFO_NODE>();
            try
            {
                // Listing takes the write lock because FT_CreateDeviceInfoList rebuilds the
                // driver's device table. No read-locked call on an open handle may run while the
                // table is being rebuilt.
                s_ftdiDriverLock.EnterDeviceHandleWriteLock();
                var deviceCount = 0u;
                var ftStatus = NativeMethods.FT_CreateDeviceInfoList(out deviceCount);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Failed to get create device info list with {ftStatus}");
                    return ftStatus;
                }

                // Devices whose detail query fails, or that report a blank serial number, are
                // skipped rather than failing the whole list. Because of this the returned list
                // can be shorter than deviceCount, and an empty list with FT_OK is a valid result.
                for (uint deviceIndex = 0; deviceIndex < deviceCount; deviceIndex++)
                {
                    var flags = (FT_DEVICE_INFO_FLAGS)0;
                    var type = FT_DEVICE.FT_DEVICE_BM;
                    var id = 0u;
                    var locId = 0u;
                    // The buffers are sized from the node's length limits of 16 and 64 characters.
                    // The native call writes into them as ANSI strings, so their capacity has to
                    // stay at least as large as what the driver may write.
                    var serialNumberBuf = new StringBuilder(FT_DEVICE_LIST_INFO_NODE.SerialNumberLengthMax);
                    var descriptionBuf = new StringBuilder(FT_DEVICE_LIST_INFO_NODE.DescriptionLengthMax);

                    // The handle returned here is copied into the node as reported by the driver
                    // for this index; the wrapper does not open or close anything while listing,
                    // so the node does not own a handle that needs closing.
                    var deviceStatus = NativeMethods.FT_GetDeviceInfoDetail(deviceIndex, out flags, out type, out id, out locId, serialNumberBuf, descriptionBuf, out var handle);
                    if (deviceStatus != FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Failed to get device info with {deviceStatus}");
                        continue;
                    }

                    // Trim removes padding around the serial number. A serial made only of
                    // whitespace becomes empty and is skipped, since devices are later opened by
                    // serial number and such a device could not be addressed.
                    var serialNumber = serialNumberBuf.ToString().Trim();
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "Failed to get valid device serial number");
                        continue;
                    }

                    var description = descriptionBuf.ToString().Trim();

                    // Note, the native FT_DEVICE_LIST_INFO_NODE structure contains the Description and SerialNumber fields as
                    // a fixed length unicode char arrays. As a consequence, the interop marshaller copies them into managed null
                    // terminated C# strings. See: http://msdn.microsoft.com/en-us/library/x4k2b0kh.aspx http://msdn.microsoft.com/en-us/library/s9ts558h.aspx
                    var deviceInfoNode = new FT_DEVICE_LIST_INFO_NODE(flags, type, id, locId, serialNumber, description, handle);
                    deviceInfos.Add(deviceInfoNode);
                }

                // At this point ftStatus is always FT_OK, because the only non-OK value returned
                // earlier in the method.
                return ftStatus;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetDeviceList failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleWriteLock();
            }
        }

        /// <summary>Opens the device with the serial number specified.</summary>
        /// <param name="serialNumber">The serial number of the device to be opened.</param>
        /// <param name="deviceHandle">The handle assigned to the open device.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS OpenBySerialNumber(string serialNumber, out IntPtr deviceHandle)
        {
            // deviceHandle stays IntPtr.Zero when FT_OpenEx throws. On a returned failure status
            // it holds whatever the native call wrote, so callers should decide by the status and
            // not by the handle.
            deviceHandle = IntPtr.Zero;
            try
            {
                // Opening takes the write lock so that it cannot overlap with listing, closing, or
                // any read-locked call on another handle while the driver changes its set of open
                // devices.
                s_ftdiDriverLock.EnterDeviceHandleWriteLock();
                return NativeMethods.FT_OpenEx(serialNumber, FT_OPEN_EX_FLAGS.FT_OPEN_BY_SERIAL_NUMBER, out deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"OpenBySerialNumber on device with serial {serialNumber} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleWriteLock();
            }
        }

        /// <summary>Sets data characteristics for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="ddc">The <see cref="DeviceDataCharacteristics"/> to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetDataCharacteristics(IntPtr deviceHandle, DeviceDataCharacteristics ddc)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // The enum values are narrowed to single bytes to match the native signature. For
                // example, FT_STOP_BITS_2 is passed as 0x02 and FT_BITS_8 as 8. A null ddc throws
                // NullReferenceException here, which the catch block turns into FT_OTHER_ERROR.
                return NativeMethods.FT_SetDataCharacteristics(deviceHandle, (byte)ddc.WordLength, (byte)ddc.StopBits, (byte)ddc.Parity);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetDataCharacteristics on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the flow control for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="deviceFlowControl">The <see cref="DeviceFlowControl"/> to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetFlowControl(IntPtr deviceHandle, DeviceFlowControl deviceFlowControl)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // FlowControl is passed as a ushort, for example 0x0100 for RTS/CTS. The Xon and
                // Xoff bytes are sent with every mode, including when the mode does not use them.
                // A null argument ends up as FT_OTHER_ERROR through the catch block.
                return NativeMethods.FT_SetFlowControl(deviceHandle, (ushort)deviceFlowControl.FlowControl, deviceFlowControl.Xon, deviceFlowControl.Xoff);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetFlowControl on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the baud rate for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="baudRate">The <see cref="FT_BAUD_RATE"/> to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetBaudRate(IntPtr deviceHandle, FT_BAUD_RATE baudRate)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // The enum value is the rate in bits per second, so FT_BAUD_115200 is passed as
                // 115200. Any uint can be cast to this enum, and values outside the list reach the
                // driver unchanged.
                return NativeMethods.FT_SetBaudRate(deviceHandle, (uint)baudRate);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetBaudRate on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the read and write timeouts for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="readTimeoutMs">The timeout for read operations in units of milliseconds.</param>
        /// <param name="writeTimeoutMs">The timeout for write operations in units of milliseconds.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetTimeouts(IntPtr deviceHandle, uint readTimeoutMs, uint writeTimeoutMs)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_SetTimeouts(deviceHandle, readTimeoutMs, writeTimeoutMs);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetTimeouts on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the latency timer for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="latencyMs">The latency timeout value to set in units of milliseconds.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetLatencyTimer(IntPtr deviceHandle, byte latencyMs)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // The latency is a byte, so at most 255 ms can be requested. Range checking beyond
                // that is left to the native driver.
                return NativeMethods.FT_SetLatencyTimer(deviceHandle, latencyMs);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetLatencyTimer on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the latency timer for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="latencyMs">The latency timeout value in units of milliseconds.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetLatencyTimer(IntPtr deviceHandle, out byte latencyMs)
        {
            // latencyMs is zeroed before the call so that it has a defined value when an exception
            // is thrown.
            latencyMs = 0;
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_GetLatencyTimer(deviceHandle, out latencyMs);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetLatencyTimer on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the events to monitor and handle for notification.</summary>
        /// <param name="deviceHandle">The handle of the device on which to set notification.</param>
        /// <param name="eventHandle">Event handle.</param>
        /// <param name="eventFlags">The <see cref="FT_EVENT_FLAGS"/> to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetEventNotification(IntPtr deviceHandle, FT_EVENT_FLAGS eventFlags, EventWaitHandle eventHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // The SafeWaitHandle is passed as a SafeHandle, which keeps the event handle alive
                // for the duration of the call. The native driver signals this event later, so the
                // EventWaitHandle must not be disposed while notification is active. A null
                // eventHandle ends up as FT_OTHER_ERROR.
                return NativeMethods.FT_SetEventNotification(deviceHandle, eventFlags, eventHandle.SafeWaitHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetEventNotification on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Sets the break condition.</summary>
        /// <param name="deviceHandle">The handle of the device on which to set the break condition.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetBreakOn(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_SetBreakOn(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetBreakOn on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Clears the break condition.</summary>
        /// <param name="deviceHandle">The handle of the device on which to clear the break condition.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS SetBreakOff(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_SetBreakOff(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetBreakOff on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Stops the device task in progress for synchronous operation. </summary>
        /// <param name="deviceHandle">The handle of the device on which to stop the task.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS StopInTask(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // Stopping the input task uses the read lock, so it can be called while another
                // thread is blocked in Read on the same handle.
                return NativeMethods.FT_StopInTask(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetBreakOff on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Restarts the device task after interruption for synchronous operation.</summary>
        /// <param name="deviceHandle">The handle of the device on which to restart the task.</param>
        /// <returns>A <see cref="FT_STATUS"/> code</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS RestartInTask(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // Restarting the input task is meant to pair with StopInTask on the same handle.
                return NativeMethods.FT_RestartInTask(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SetBreakOff on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>The FT ft_purge flags</summary>
        [Flags]
        public enum FT_PURGE_FLAGS : uint
        {
            /// <summary>Purge the receive buffer</summary>
            FT_PURGE_RX = 0x00000001,
            /// <summary>Purge the transmit buffer</summary>
            FT_PURGE_TX = 0x00000002
        }

        /// <summary>Purges the device.</summary>
        /// <param name="deviceHandle">The handle of the device to purge.</param>
        /// <param name="purgeFlags">The flags to use.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeFlags = FT_PURGE_FLAGS.FT_PURGE_RX | FT_PURGE_FLAGS.FT_PURGE_TX)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_Purge(deviceHandle, purgeFlags);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Purge on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Closes the device.</summary>
        /// <param name="deviceHandle">The handle of the device to close.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS Close(IntPtr deviceHandle)
        {
            try
            {
                // Close takes the write lock, so it waits until every read-locked call that uses a
                // handle has finished. Without this, a handle could be released while a Read or
                // Write on another thread was still using it.
                s_ftdiDriverLock.EnterDeviceHandleWriteLock();
                return NativeMethods.FT_Close(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Close on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleWriteLock();
            }
        }

        /// <summary>Reads data from the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="dataBuffer">The buffer into which the data is read.</param>
        /// <param name="numBytesToRead">The number of bytes to read.</param>
        /// <param name="numBytesRead">The number of bytes read.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS Read(IntPtr deviceHandle, byte[] dataBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            // numBytesRead is set to zero before the try block so that it has a defined value when
            // an exception is caught before or during the native call.
            numBytesRead = 0;

            try
            {
                // Read and write operations on an open handle share the read lock, so they can run
                // at the same time as each other but never during an open, close, or device
                // listing.
                s_ftdiDriverLock.EnterDeviceHandleReadLock();

                // The requested count is clamped to the buffer length so that the native call
                // never writes past the end of the managed array. For example, asking for 512
                // bytes with a 256 byte buffer reads at most 256. A null buffer throws here, and
                // the catch block turns that into FT_OTHER_ERROR.
                if (numBytesToRead > dataBuffer.Length)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "Trying to read more bytes than the provided buffer");
                    numBytesToRead = (uint)dataBuffer.Length;
                }

                return NativeMethods.FT_Read(deviceHandle, dataBuffer, numBytesToRead, out numBytesRead);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Read on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Writes data to the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="dataBuffer">The buffer containing the data to write.</param>
        /// <param name="numBytesToWrite">The number of bytes to write.</param>
        /// <param name="numBytesWritten">The number of bytes written.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS Write(IntPtr deviceHandle, byte[] dataBuffer, uint numBytesToWrite, out uint numBytesWritten)
        {
            // numBytesWritten is zeroed first so that it reads 0 when the call throws.
            numBytesWritten = 0;

            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();

                // Clamping to the buffer length keeps the native call from reading past the end of
                // the managed array. For example, numBytesToWrite of 100 with a 64 byte buffer
                // sends 64. numBytesWritten then reports what was actually sent.
                if (numBytesToWrite > dataBuffer.Length)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "Trying to write more bytes than the provided buffer");
                    numBytesToWrite = (uint)dataBuffer.Length;
                }

                return NativeMethods.FT_Write(deviceHandle, dataBuffer, numBytesToWrite, out numBytesWritten);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Write on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the bit flags containing both the modem status (CTS, DSR, RI, DCD)
        /// and line status (overrun, parity, framing, break).</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="modemStatus">The modem and line status of the device.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetLineAndModemStatus(IntPtr deviceHandle, out uint modemStatus)
        {
            // modemStatus is zeroed before the call and holds the modem and line status bits
            // together in one uint.
            modemStatus = 0;
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_GetModemStatus(deviceHandle, out modemStatus);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetLineAndModemStatus on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the number of bytes available to be read from the receive buffer.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="numBytesAvailable">The number of bytes available to be read.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetRxBytesAvailable(IntPtr deviceHandle, out uint numBytesAvailable)
        {
            numBytesAvailable = 0;
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // This uses the same native queue query as GetQueueStatus. The only difference is
                // that the out value here is pre-zeroed rather than set in the catch block.
                return NativeMethods.FT_GetQueueStatus(deviceHandle, out numBytesAvailable);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetRxBytesAvailable on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the number of bytes in the receive queue, the number of bytes in
        ///     the transmit queue, and an EVENT_STATUS bitmap. The application can determine
        ///     exactly what has happened from this.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="amountInRxQueue">The number of bytes in the receive queue.</param>
        /// <param name="amountInTxQueue">The number of bytes in the transmit queue.</param>
        /// <param name="eventStatus">The event status.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetStatus(IntPtr deviceHandle, out uint amountInRxQueue, out uint amountInTxQueue, out FT_EVENT_FLAGS eventStatus)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // The out parameters are assigned only by the native call. The catch block sets
                // them itself, because C# requires every out parameter to be assigned on every
                // exit path.
                return NativeMethods.FT_GetStatus(deviceHandle, out amountInRxQueue, out amountInTxQueue, out eventStatus);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetStatus on device with handle {deviceHandle} failed with {ex}");
                // On an exception all three outputs are reported as zero, so callers see empty
                // queues and no events alongside FT_OTHER_ERROR.
                amountInRxQueue = 0;
                amountInTxQueue = 0;
                eventStatus = 0;

                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Gets the queue status for the device.</summary>
        /// <param name="deviceHandle">The handle of the device.</param>
        /// <param name="amountInRxQueue">The number of bytes in the receive queue.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS GetQueueStatus(IntPtr deviceHandle, out uint amountInRxQueue)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_GetQueueStatus(deviceHandle, out amountInRxQueue);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetQueueStatus on device with handle {deviceHandle} failed with {ex}");
                // Assigning the out value in the catch block satisfies definite assignment and
                // reports an empty queue on failure.
                amountInRxQueue = 0;
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Resets the device.</summary>
        /// <param name="deviceHandle">The handle of the device to reset.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS ResetDevice(IntPtr deviceHandle)
        {
            try
            {
                // Resetting a device runs under the read lock, the same as other handle
                // operations, so it can overlap with Read or Write on other threads but never with
                // Close.
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                return NativeMethods.FT_ResetDevice(deviceHandle);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ResetDevice on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Resets the port for the device.</summary>
        /// <param name="deviceHandle">The handle of the device on which to reset the port.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS ResetPort(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // Resetting the port is passed to the native library only on Windows; elsewhere it
                // returns FT_NOT_SUPPORTED.
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    return NativeMethods.FT_ResetPort(deviceHandle);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "ResetPort is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ResetPort on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }

        /// <summary>Cycles the port for the device.</summary>
        /// <param name="deviceHandle">The handle of the device on which to cycle the port.</param>
        /// <returns>A <see cref="FT_STATUS"/> code.</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static FT_STATUS CyclePort(IntPtr deviceHandle)
        {
            try
            {
                s_ftdiDriverLock.EnterDeviceHandleReadLock();
                // Cycling the port is passed to the native library only on Windows; elsewhere it
                // returns FT_NOT_SUPPORTED without touching the handle.
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    return NativeMethods.FT_CyclePort(deviceHandle);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "CyclePort is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"CyclePort on device with handle {deviceHandle} failed with {ex}");
                if (ex is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }

                return FT_STATUS.FT_OTHER_ERROR;
            }
            finally
            {
                s_ftdiDriverLock.ExitDeviceHandleReadLock();
            }
        }
        #endregion

        #region Classes

        /// <summary>The device data characteristics.</summary>
        public class DeviceDataCharacteristics
        {
            /// <summary>Gets or sets the word length to use.</summary>
            public FT_DATA_BITS WordLength { get; set; }

            /// <summary>Gets or sets the number of stop bits.</summary>
            public FT_STOP_BITS StopBits { get; set; }

            /// <summary>Get the the parity used.</summary>
            public FT_PARITY Parity { get; set; }
        }

        /// <summary>The device flow control.</summary>
        public class DeviceFlowControl
        {
            /// <summary>Gets or sets the flow control used.</summary>
            public FT_FLOW_CONTROL FlowControl { get; set; }

            /// <summary>Gets or sets the XON character.</summary>
            public byte Xon { get; set; }

            /// <summary>Gets or sets the XOFF character.</summary>
            public byte Xoff { get; set; }

            /// <inheritdoc/>
            public override string ToString()
            {
                // Xon and Xoff are printed in hexadecimal without padding.
                return $"FlowControl: {FlowControl} Xon {Xon:X} Xoff {Xoff:X}";
            }
        }
        #endregion

        /// <summary>Native method declarations used by FtdiDriver.</summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Every entry point is declared with StdCall and the same library name, so a single
            /// ssld2xx library has to export all of these functions on each platform.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_SetVIDPID", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetVIDPID(uint vid, uint pid);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetDriverVersion", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetDriverVersion(IntPtr deviceHandle, out uint driverVersion);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetLibraryVersion", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetLibraryVersion(out uint libraryVersion);

            [DllImport(LibraryFileName, EntryPoint = "FT_CreateDeviceInfoList", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_CreateDeviceInfoList(out uint numDevs);

            /// <summary>
            /// The ANSI charset and LPStr marshalling copy the native char buffers back into the
            /// StringBuilders up to their capacity.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_GetDeviceInfoDetail", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
            internal static extern FT_STATUS FT_GetDeviceInfoDetail(uint index, out FT_DEVICE_INFO_FLAGS flags, out FT_DEVICE type, out uint id, out uint locId, [MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumber, [MarshalAs(UnmanagedType.LPStr)] StringBuilder description, out IntPtr deviceHandle);

            /// <summary>
            /// The serial number is marshalled as an ANSI string to match FT_OPEN_BY_SERIAL_NUMBER.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_OpenEx", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
            internal static extern FT_STATUS FT_OpenEx(string args1, FT_OPEN_EX_FLAGS flags, out IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_Close", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Close(IntPtr deviceHandle);

            /// <summary>
            /// With [Out] set, the bytes written by the native call are copied back into the
            /// managed array. The bytesToRead value must not be larger than the array; Read
            /// enforces this.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_Read", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Read(IntPtr deviceHandle, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint bytesToRead, out uint bytesReturned);

            /// <summary>
            /// With [In] set, the array is copied to native code only and is not copied back.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_Write", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Write(IntPtr deviceHandle, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint bytesToWrite, out uint bytesWritten);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetBaudRate", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBaudRate(IntPtr deviceHandle, uint baudRate);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetDataCharacteristics", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetDataCharacteristics(IntPtr deviceHandle, byte wordLength, byte stopBits, byte parity);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetFlowControl", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetFlowControl(IntPtr deviceHandle, ushort flowControl, byte xOn, byte xOff);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetTimeouts", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetTimeouts(IntPtr deviceHandle, uint readTimeout, uint writeTimeout);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetLatencyTimer", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetLatencyTimer(IntPtr deviceHandle, byte latency);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetLatencyTimer", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetLatencyTimer(IntPtr deviceHandle, out byte latency);

            /// <summary>
            /// The SafeHandle parameter keeps the handle from being released while the call is in
            /// progress, and is marshalled as the raw event handle.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "FT_SetEventNotification", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetEventNotification(IntPtr deviceHandle, FT_EVENT_FLAGS eventMask, SafeHandle eventHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetBreakOn", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBreakOn(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_SetBreakOff", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBreakOff(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_Purge", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeMask);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetModemStatus", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetModemStatus(IntPtr deviceHandle, out uint modemStatus);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetQueueStatus", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetQueueStatus(IntPtr deviceHandle, out uint numBytesAvailable);

            [DllImport(LibraryFileName, EntryPoint = "FT_GetStatus", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetStatus(IntPtr deviceHandle, out uint amountInRxQueue, out uint amountInTxQueue, out FT_EVENT_FLAGS eventStatus);

            [DllImport(LibraryFileName, EntryPoint = "FT_ResetDevice", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ResetDevice(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_ResetPort", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ResetPort(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_CyclePort", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_CyclePort(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_StopInTask", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_StopInTask(IntPtr deviceHandle);

            [DllImport(LibraryFileName, EntryPoint = "FT_RestartInTask", CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_RestartInTask(IntPtr deviceHandle);
        }

        /// <summary>The FtdiDriver FT_DEVICE_LIST_INFO_NODE.</summary>
        public class FT_DEVICE_LIST_INFO_NODE
        {
            /// <summary>The maximum length of the serial number.</summary>
            public const int SerialNumberLengthMax = 16;

            /// <summary>The maximum length of the description.</summary>
            public const int DescriptionLengthMax = 64;

            /// <summary>The initialised flags.</summary>
            public FT_DEVICE_INFO_FLAGS Flags;

            /// <summary>The type.</summary>
            public FT_DEVICE Type;

            /// <summary>The device id.</summary>
            public uint ID;

            /// <summary>The device location id.</summary>
            public uint LocId;

            /// <summary>The serial number.</summary>
            public string SerialNumber;

            /// <summary>The description.</summary>
            public string Description;

            /// <summary>The device handle.</summary>
            public IntPtr DeviceHandle;

            /// <summary>Initializes a new instance of the <see cref="FT_DEVICE_LIST_INFO_NODE"/> class.</summary>
            /// <param name="flags">The flags assigned to the device.</param>
            /// <param name="type">The device type.</param>
            /// <param name="id">The device id.</param>
            /// <param name="lockId">The location id.</param>
            /// <param name="serialNumber">The serial number of the device.</param>
            /// <param name="description">The description of the device.</param>
            /// <param name="deviceHandle">The device handle assigned to the device.</param>
            public FT_DEVICE_LIST_INFO_NODE(FT_DEVICE_INFO_FLAGS flags, FT_DEVICE type, uint id, uint lockId, string serialNumber, string description, IntPtr deviceHandle)
            {
                // The constructor only stores the values it is given. It does not trim or check
                // them; GetDeviceList does that before calling it.
                Flags = flags;
                Type = type;
                ID = id;
                LocId = lockId;
                SerialNumber = serialNumber;
                Description = description;
                DeviceHandle = deviceHandle;
            }

            /// <inheritdoc/>
            public override string ToString()
            {
                // LocId and ID are printed as eight hexadecimal digits with zero padding, and the
                // handle is shown so that list entries can be matched to handles in the logs.
                return $"[{Type}] \"{Description}\", Serial:{SerialNumber}, LocId:0x{LocId:x8}, Id:0x{ID:x8}, Flags:{Flags} Handle[{DeviceHandle}]";
            }
        }

        #region Enumerations

        /// <summary>The open ex flags.</summary>
        [Flags]
        private enum FT_OPEN_EX_FLAGS : uint
        {
            /// <summary>The open by serial number.</summary>
            FT_OPEN_BY_SERIAL_NUMBER = 0x00000001,
        }

        /// <summary>Device information flags.</summary>
        [Flags]
        public enum FT_DEVICE_INFO_FLAGS : uint
        {
            /// <summary>Flag indicates that the device is open.</summary>
            FT_DI_FLAGS_OPENED = 0x00000001,

            /// <summary>Flag indicates that the device is Hi-Speed.</summary>
            FT_DI_FLAGS_HISPEED = 0x00000002,
        }

        /// <summary>The FTDriver FT_BAUD_RATE element.</summary>
        public enum FT_BAUD_RATE : uint
        {
            /// <summary>Baud rate of 300 bits per second.</summary>
            FT_BAUD_300 = 300,

            /// <summary>Baud rate of 600 bits per second.</summary>
            FT_BAUD_600 = 600,

            /// <summary>Baud rate of 1200 bits per second.</summary>
            FT_BAUD_1200 = 1200,

            /// <summary>Baud rate of 2400 bits per second.</summary>
            FT_BAUD_2400 = 2400,

            /// <summary>Baud rate of 4800 bits per second.</summary>
            FT_BAUD_4800 = 4800,

            /// <summary>Baud rate of 9600 bits per second.</summary>
            FT_BAUD_9600 = 9600,

            /// <summary>Baud rate of 14400 bits per second.</summary>
            FT_BAUD_14400 = 14400,

            /// <summary>Baud rate of 19200 bits per second.</summary>
            FT_BAUD_19200 = 19200,

            /// <summary>Baud rate of 38400 bits per second.</summary>
            FT_BAUD_38400 = 38400,

            /// <summary>Baud rate of 57600 bits per second.</summary>
            FT_BAUD_57600 = 57600,

            /// <summary>Baud rate of 115200 bits per second.</summary>
            FT_BAUD_115200 = 115200,

            /// <summary>Baud rate of 230400 bits per second.</summary>
            FT_BAUD_230400 = 230400,

            /// <summary>Baud rate of 460800 bits per second.</summary>
            FT_BAUD_460800 = 460800,

            /// <summary>Baud rate of 921600 bits per second.</summary>
            FT_BAUD_921600 = 921600,
        }

        /// <summary>Specifies the number of data bits.</summary>
        public enum FT_DATA_BITS : byte
        {
            /// <summary>The ft bits 8.</summary>
            FT_BITS_8 = 8,

            /// <summary>The ft bits 7.</summary>
            FT_BITS_7 = 7,
        }

        /// <summary>Specifies the device type.</summary>
        public enum FT_DEVICE : uint
        {
            /// <summary>The ft device bm.</summary>
            FT_DEVICE_BM,

            /// <summary>The ft device am.</summary>
            FT_DEVICE_AM,

            /// <summary>The ft device 100 ax.</summary>
            FT_DEVICE_100AX,

            /// <summary>The ft device unknown.</summary>
            FT_DEVICE_UNKNOWN,

            /// <summary>The ft device 22 32 c.</summary>
            FT_DEVICE_2232C,

            /// <summary>The ft device 23 2 r.</summary>
            FT_DEVICE_232R,

            /// <summary>The ft device 22 32 h.</summary>
            FT_DEVICE_2232H,

            /// <summary>The ft device 42 32 h.</summary>
            FT_DEVICE_4232H,

            /// <summary>The ft device 23 2 h.</summary>
            FT_DEVICE_232H,

            /// <summary>The ft device x series.</summary>
            FT_DEVICE_X_SERIES,

            /// <summary>The ft device 4222 h 0.</summary>
            FT_DEVICE_4222H_0,

            /// <summary>The ft device 4222 h 1 2.</summary>
            FT_DEVICE_4222H_1_2,

            /// <summary>The ft device 4222 h 3.</summary>
            FT_DEVICE_4222H_3,

            /// <summary>The ft device 4222 prog pid.</summary>
            FT_DEVICE_4222_PROG,

            /// <summary>The ft device 900.</summary>
            FT_DEVICE_900,

            /// <summary>The ft device 930.</summary>
            FT_DEVICE_930,

            /// <summary>The ft device umftpd 3 a.</summary>
            FT_DEVICE_UMFTPD3A,
        }

        /// <summary>Event mask flags.</summary>
        [Flags]
        public enum FT_EVENT_FLAGS : uint
        {
            /// <summary>The rx char flag.</summary>
            FT_EVENT_RXCHAR = 0x00000001,

            /// <summary>The modem status flag.</summary>
            FT_EVENT_MODEM_STATUS = 0x00000002,

            /// <summary>The line status flag.</summary>
            FT_EVENT_LINE_STATUS = 0x00000004,
        }

        /// <summary>Specifies the flow control.</summary>
        public enum FT_FLOW_CONTROL : ushort
        {
            /// <summary>No flow control.</summary>
            FT_FLOW_NONE = 0x0000,

            /// <summary>RTS CTS flow control.</summary>
            FT_FLOW_RTS_CTS = 0x0100,

            /// <summary>DTR DSR flow control.</summary>
            FT_FLOW_DTR_DSR = 0x0200,

            /// <summary>Software flow control.</summary>
            FT_FLOW_XON_XOFF = 0x0400,
        }

        /// <summary>Specifies the number of stop bits.</summary>
        public enum FT_STOP_BITS : byte
        {
            /// <summary>The ft stop bits 1.</summary>
            FT_STOP_BITS_1 = 0x00,

            /// <summary>The ft stop bits 2.</summary>
            FT_STOP_BITS_2 = 0x02,
        }

        /// <summary>Specifies the parity used.</summary>
        public enum FT_PARITY : byte
        {
            /// <summary>No parity used.</summary>
            FT_PARITY_NONE = 0,

            /// <summary>ODD parity used.</summary>
            FT_PARITY_ODD = 1,

            /// <summary>Even parity used.</summary>
            FT_PARITY_EVEN = 2,

            /// <summary>Mark parity used.</summary>
            FT_PARITY_MARK = 3,

            /// <summary>Space parity used.</summary>
            FT_PARITY_SPACE = 4,
        }

        /// <summary>Represents the status codes returned from ft_ functions</summary>
        public enum FT_STATUS : uint
        {
            /// <summary>The function completed successfully.</summary>
            FT_OK,

            /// <summary>The handle was invalid.</summary>
            FT_INVALID_HANDLE,

            /// <summary>The device was not found.</summary>
            FT_DEVICE_NOT_FOUND,

            /// <summary>The device was not opened.</summary>
            FT_DEVICE_NOT_OPENED,

            /// <summary>General IO error.</summary>
            FT_IO_ERROR,

            /// <summary>Insufficient resources.</summary>
            FT_INSUFFICIENT_RESOURCES,

            /// <summary>Invalid parameter passed to function.</summary>
            FT_INVALID_PARAMETER,

            /// <summary>Invalid baud rate passed to function.</summary>
            FT_INVALID_BAUD_RATE,

            /// <summary>The device was not opened for erase.</summary>
            FT_DEVICE_NOT_OPENED_FOR_ERASE,

            /// <summary>The device was not opened for write.</summary>
            FT_DEVICE_NOT_OPENED_FOR_WRITE,

            /// <summary>Failed to write to the device.</summary>
            FT_FAILED_TO_WRITE_DEVICE,

            /// <summary>Failed to read from EEPROM</summary>
            FT_EEPROM_READ_FAILED,

            /// <summary>Failed to write to EEPROM</summary>
            FT_EEPROM_WRITE_FAILED,

            /// <summary>Failed to erase EEPROM</summary>
            FT_EEPROM_ERASE_FAILED,

            /// <summary>No EEPROM fitted.</summary>
            FT_EEPROM_NOT_PRESENT,

            /// <summary>The EEPROM was not programmed.</summary>
            FT_EEPROM_NOT_PROGRAMMED,

            /// <summary>One or more arguments are invalid.</summary>
            FT_INVALID_ARGS,

            /// <summary>Command not supported.</summary>
            FT_NOT_SUPPORTED,

            /// <summary>Unspecified error.</summary>
            FT_OTHER_ERROR,

            /// <summary>Device list is not ready.</summary>
            FT_DEVICE_LIST_NOT_READY,
        }
        #endregion
    }
}
