/*
 * Wraps one FTDI USB serial device behind the PriroraDeviceCommunication contract by forwarding
 * each open, close, configure, read and write call to the FtdiDriver calls on a stored device node
 * and its handle. Instances exist only through GetInstanceForDeviceNodeAndUpdate, which keeps one
 * object per serial number in a static list and refreshes that object's node details when the
 * device is enumerated again. Each instance guards its node and handle with its own lock. The
 * static constructor registers a set of FTDI terminal commands, and those commands look up entries
 * in the same static list by serial number to query or control the driver directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// Class FtdiDeviceCommunication.
    /// </summary>
    /// <seealso cref="PRIRORA.ValdaRio.PriroraDeviceCommunication" />
    public sealed class FtdiDeviceCommunication : PriroraDeviceCommunication
    {
        /// <summary>
        /// Shared by every instance and by the static terminal commands. It is created in the
        /// static constructor, so it is ready before any instance or command can run.
        /// </summary>
        private static readonly SeverityTraceSource s_trace;
        /// <summary>
        /// Guards m_deviceNode, including its DeviceHandle, for every instance member that reads or
        /// writes it. C# lock statements are reentrant for the owning thread, so OpenDevice can
        /// call CloseDevice and GetDriverVersion, and SetFlowControl can call GetFtdiFlowControl,
        /// while already holding this lock without deadlocking.
        /// </summary>
        private readonly object m_deviceLock = new object();

        /// <summary>
        /// The s active devices
        /// </summary>
        private static readonly List<FtdiDeviceCommunication> s_activeDevices;

        /// <summary>
        /// The ftdi device node
        /// </summary>
        private readonly FtdiDriver.FT_DEVICE_LIST_INFO_NODE m_deviceNode;

        /// <summary>
        /// The ftdi device max size
        /// </summary>
        private const uint FtdiDeviceMaxSize = 0x10000;

        /// <summary>
        /// Gets the ftdi device maximum rx bytes buffer size.
        /// </summary>
        /// <value>The ftdi device maximum rx bytes buffer size.</value>
        public override uint? MaxRxBytesBufferSize => FtdiDeviceMaxSize;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public override string Identifier
        {
            get
            {
                lock (m_deviceLock)
                {
                    // The serial number is also the key GetInstanceForDeviceNodeAndUpdate matches
                    // on and the value the terminal commands' FTDISerial argument is compared
                    // with, so it identifies the physical device for the lifetime of the instance.
                    return m_deviceNode.SerialNumber;
                }
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get
            {
                lock (m_deviceLock)
                {
                    // Reads under the device lock because UpdateDevice may replace Description on
                    // another thread when the device list is enumerated again.
                    return m_deviceNode.Description;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public override bool IsOpen
        {
            get
            {
                lock (m_deviceLock)
                {
                    // "Open" means only that a nonzero handle is stored. OpenDevice sets the
                    // handle through the driver's out parameter, and CloseDevice resets it to
                    // IntPtr.Zero even when the driver's Close call reports an error.
                    return m_deviceNode.DeviceHandle != IntPtr.Zero;
                }
            }
        }

        static FtdiDeviceCommunication()
        {
            // s_trace and s_activeDevices are assigned before AddTerminalCommands runs, so any
            // registered command that executes later finds both already initialised.
            s_trace = new SeverityTraceSource("FtdiDeviceCommunication", SourceLevels.Information);
            s_activeDevices = new List<FtdiDeviceCommunication>();
            // Commands are registered when the type is first used, not when a device is opened.
            // They therefore exist even while the list is empty, and in that case the serial-based
            // commands simply find no match and print nothing.
            AddTerminalCommands();
        }

        /// <summary>
        ///     Add any debug terminal commands
        /// </summary>
#pragma warning disable CC0068 // Disable warning pointing to Terminal command methods
        private static void AddTerminalCommands()
        {
            // All the commands below are grouped under the "FTDI" interpreter level. Each one
            // taking FTDISerial matches that argument against s_activeDevices case-insensitively
            // and acts on every entry that matches.
            CmdLevel level = Interp.Instance.FindOrAddLevel("FTDI", "FTDI Library Diagnostics");
            level.AddCmd(new Cmd("Active", "Show active devices", DevicesCmd));
            level.AddCmd(new Cmd("DriverVersion", "Show driver version", DriverVersionCmd));
            // Every serial-based command can only reach devices already created by
            // GetInstanceForDeviceNodeAndUpdate. A serial that was never enumerated produces no
            // output at all.
            level.AddCmd(new Cmd("OpenBySerial", "Open Ftdi device by serial number", OpenBySerialCmd,
                new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
            level.AddCmd(new Cmd("ModemStatus", "Show Modem status and line status", ModemStatusCmd,
                new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
            level.AddCmd(new Cmd("CyclePort", "Cycle the port. Like a USB un/plug", CyclePortCmd, new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
            level.AddCmd(new Cmd("GetStatus", "Get device status - chars in Tx/Rx queues, event status", GetStatusCmd, new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
            level.AddCmd(new Cmd("ResetDevice", "Reset the device", ResetDeviceCmd, new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
            level.AddCmd(new Cmd("CloseDevice", "Close the device", CloseDeviceCmd, new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
        }
#pragma warning restore CC0068 // Disable warning pointing to Terminal command methods

        /// <summary>
        /// Link the specified FtdiDevice node and create an FtdiDeviceCommunication object
        /// </summary>
        /// <param name="ftdiNode">The Ftdi device node</param>
        private FtdiDeviceCommunication(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
        {
            // The constructor is private, so every instance is created by
            // GetInstanceForDeviceNodeAndUpdate, which first checks for an existing entry with the
            // same serial number.
            m_deviceNode = ftdiNode;
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "Created FtdiDevice with serial " + m_deviceNode.SerialNumber + ", description: " +
                m_deviceNode.Description);

            // Instances are added here and never removed anywhere in this type. The list therefore
            // grows by one for each distinct serial number seen, and devices that are closed stay
            // visible to the terminal commands.
            lock (s_activeDevices)
            {
                s_activeDevices.Add(this);
            }
        }

        /// <summary>
        /// Gets the instance for device node and update.
        ///
        /// Only allow one instance per physical device node. The FTDI DLL will return a  new
        /// handle each time you request the device list and populate the ftdiNode.
        ///
        /// 1. Add the device with the populated node that has a handle.
        /// 2. Subsequently open/close the device with GetInstanceForDeviceNodeAndUpdate that has the
        /// serial number, update
        ///    the ftdiNode with open/close config information
        /// </summary>
        /// <param name="ftdiNode">The ftdi device node.</param>
        /// <returns>FtdiDeviceCommunication.</returns>
        public static FtdiDeviceCommunication GetInstanceForDeviceNodeAndUpdate(
            FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
        {
            // Holding the list lock keeps the search consistent with additions from the
            // constructor and with iteration by the terminal commands.
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDevice in s_activeDevices)
                {
                    // This is an exact, case-sensitive string comparison, whereas the terminal
                    // commands use OrdinalIgnoreCase. Two nodes whose serials differ only in
                    // letter case, such as "AL74KR38" and "al74kr38", would therefore get two
                    // separate instances here.
                    if (ftdiDevice.m_deviceNode.SerialNumber == ftdiNode.SerialNumber)
                    {
                        // The device lock is taken inside UpdateDevice while the list lock is
                        // still held, so the lock order along this path is list first, then
                        // device.
                        ftdiDevice.UpdateDevice(ftdiNode);
                        return ftdiDevice;
                    }
                }
            }
            // This runs after the list lock has been released. The constructor takes the list lock
            // again to add the new instance.
            return new FtdiDeviceCommunication(ftdiNode);
        }

        /// <summary>
        /// Updates the device for any changes in properties.
        /// </summary>
        /// <param name="ftdiNode">The ftdi device node.</param>
        private void UpdateDevice(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
        {
            lock (m_deviceLock)
            {
                // Because GetInstanceForDeviceNodeAndUpdate has already matched the serial, its
                // calls always take this branch. The else branch only traces and leaves the node
                // unchanged.
                if (m_deviceNode.SerialNumber == ftdiNode.SerialNumber)
                {
                    if (m_deviceNode.Description != ftdiNode.Description)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            "UpdateDevice: Update Description for " + m_deviceNode.SerialNumber + " from \"" +
                            m_deviceNode.Description + "\" to \"" + ftdiNode.Description + "\"");
                        // Only Description, Flags, ID, LocId and Type are copied, each only when
                        // it differs, and each change is traced. DeviceHandle is not copied, so
                        // the handle this instance opened survives a fresh enumeration that
                        // carries a different handle.
                        m_deviceNode.Description = ftdiNode.Description;
                    }

                    if (m_deviceNode.Flags != ftdiNode.Flags)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            $"UpdateDevice: Update Flags for {m_deviceNode.SerialNumber} from {m_deviceNode.Flags} to {ftdiNode.Flags}");
                        m_deviceNode.Flags = ftdiNode.Flags;
                    }

                    if (m_deviceNode.ID != ftdiNode.ID)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            $"UpdateDevice: Update ID for {m_deviceNode.SerialNumber} from {m_deviceNode.ID} to {ftdiNode.ID}");
                        m_deviceNode.ID = ftdiNode.ID;
                    }

                    if (m_deviceNode.LocId != ftdiNode.LocId)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            $"UpdateDevice: Update LocId for {m_deviceNode.SerialNumber} from {m_deviceNode.LocId} to {ftdiNode.LocId}");
                        m_deviceNode.LocId = ftdiNode.LocId;
                    }

                    if (m_deviceNode.Type != ftdiNode.Type)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            $"UpdateDevice: Update Type for {m_deviceNode.SerialNumber} from {m_deviceNode.Type} to {ftdiNode.Type}");
                        m_deviceNode.Type = ftdiNode.Type;
                    }
                }
                else
                {
                    // A mismatched serial is reported at Error level and nothing is copied, so the
                    // node keeps describing the device it was created for.
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "UpdateDevice: Attempt to update a device {0} with a different serial number {1}",
                        m_deviceNode.SerialNumber, ftdiNode.SerialNumber);
                }
            }
        }

        /// <summary>
        /// Attempts to open a ftaPort device.
        /// </summary>
        /// <returns>return true if successful.</returns>
        public override bool OpenDevice()
        {
            lock (m_deviceLock)
            {
                // The driver writes the new handle straight into the node through the out
                // parameter, so IsOpen reports true as soon as this call succeeds, before the
                // driver version step below runs.
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.OpenBySerialNumber(m_deviceNode.SerialNumber,
                    out m_deviceNode.DeviceHandle);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"OpenDevice: Failed to open device {m_deviceNode.SerialNumber}: {ftStatus}");
                    return false;
                }

                string driverVersionString = null;
                // The driver version is read only on Windows variants. On other platforms
                // driverVersionString stays null, and the success trace omits the version.
                if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    ftStatus = GetDriverVersion(this, out driverVersionString);
                    if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            $"OpenDevice: Failed to get driver version for device {m_deviceNode.SerialNumber}: {ftStatus}");
                        // A failed version query undoes the open. CloseDevice re-enters the lock
                        // already held here and resets the handle, so the caller sees false
                        // together with IsOpen false.
                        CloseDevice();
                        return false;
                    }
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"OpenDevice: Device {m_deviceNode.SerialNumber} opened with handle {m_deviceNode.DeviceHandle} {(driverVersionString == null ? "" : "Driver version " + driverVersionString)}");
                return true;
            }
        }

        /// <summary>
        /// Attempts to close the ftaPort.
        /// </summary>
        /// <returns>return true if successful</returns>
        public override bool CloseDevice()
        {
            lock (m_deviceLock)
            {
                // Closing an already closed device returns false, the same value as a driver
                // failure. The two cases are told apart only by the trace message.
                if (m_deviceNode.DeviceHandle == IntPtr.Zero)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"CloseDevice: Device {m_deviceNode.SerialNumber} was already closed.");
                    return false;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"CloseDevice: Closing device {m_deviceNode.SerialNumber} with handle {m_deviceNode.DeviceHandle}");
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Close(m_deviceNode.DeviceHandle);
                // The handle is cleared before the status is checked. A failed driver Close
                // therefore still leaves the instance reporting closed, and the next OpenDevice
                // starts from a fresh open.
                m_deviceNode.DeviceHandle = IntPtr.Zero;

                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Ftdi Device Error Close: {ftStatus} for {m_deviceNode.SerialNumber}");
                    return false;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    "Ftdi device " + m_deviceNode.SerialNumber + " closed.");


                return true;
            }
        }

        /// <summary>
        /// Gets the FTDI BaudRate enum
        /// </summary>
        /// <returns>FtdiDriver.FT_BAUD_RATE.</returns>
        private FtdiDriver.FT_BAUD_RATE GetFtdiBaudRate(uint baudRate)
        {
            // Only the fourteen listed standard rates map directly. Any other value, such as
            // 250000 or 0, falls to the default branch, is traced, and is configured as 115200
            // instead of being rejected.
            switch (baudRate)
            {
                case 300:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_300;
                case 600:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_600;
                case 1200:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_1200;
                case 2400:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_2400;
                case 4800:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_4800;
                case 9600:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_9600;
                case 14400:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_14400;
                case 19200:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_19200;
                case 38400:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_38400;
                case 57600:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_57600;
                case 115200:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
                case 230400:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_230400;
                case 460800:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_460800;
                case 921600:
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_921600;
                default:
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"Unable to convert {baudRate} to FTDI baud rate. Defaulting to {FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200}.");
                    // Because of this fallback, GetFtdiBaudRate never fails, and SetBaudRate's
                    // result reflects only the driver call, not whether the requested rate was
                    // honoured.
                    return FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
            }
        }

        /// <summary>
        /// Sets the baud rate.
        /// </summary>
        /// <param name="baudRate">The baud rate.</param>
        /// <returns>true if successful</returns>
        public override bool SetBaudRate(uint baudRate)
        {
            lock (m_deviceLock)
            {
                // Every configuration call asserts an open handle first. How a failed assert
                // behaves depends on PriroraAssert, which is not part of this type.
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting baud rate.");
                // The conversion and the driver call both happen under the device lock, so the
                // handle cannot be closed between them by another caller of this instance.
                FtdiDriver.FT_BAUD_RATE ftBaudRate = GetFtdiBaudRate(baudRate);
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.SetBaudRate(m_deviceNode.DeviceHandle, ftBaudRate);

                // The result is true only for FT_OK. Unlike the other setters below, this one
                // writes no trace on failure.
                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Sends the byte stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="numBytes">The number bytes.</param>
        /// <param name="numBytesSent">The number bytes sent.</param>
        /// <returns>true if successful</returns>
        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            lock (m_deviceLock)
            {
                try
                {
                    // The assert and Write sit inside the try, so any exception either of them
                    // throws is converted into a false return with numBytesSent set to 0.
                    PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                        "Serial port stream is unable to write.");

                    FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Write(m_deviceNode.DeviceHandle, buffer, numBytes,
                        out numBytesSent);
                    // The trace message is chosen from the driver status and logged at Verbose
                    // level, giving either the failing status or the count the driver reports as
                    // written.
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                            ? $"Failed to write bytes {ftStatus}"
                            : $"Ftdi device {m_deviceNode.SerialNumber} had {numBytesSent} bytes written");

                    return true;
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"SendBytes to device {m_deviceNode.SerialNumber} failed with {e}");
                    // The out parameter must be assigned on every path, so the exception path
                    // reports that nothing was sent.
                    numBytesSent = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the ftaPort status.
        /// </summary>
        /// <param name="preamble">The preamble.</param>
        /// <returns>System.String.</returns>
        public override string GetDebugString(string preamble)
        {
            lock (m_deviceLock)
            {
                // A single GetStatus call yields the receive count, transmit count and event flags
                // together. There is no handle assert here, so on a closed device the method
                // returns the error-text string rather than throwing.
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(m_deviceNode.DeviceHandle, out uint numRxBytes,
                    out uint numTxBytes, out FtdiDriver.FT_EVENT_FLAGS eventStatus);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    // The preamble is prefixed as given, with no separator added, in both the
                    // error and the success strings.
                    return $"{preamble}FTDI driver unable to GetStatus. Error code {ftStatus}";
                }

                return
                    $"{preamble}Ftdi device {m_deviceNode.SerialNumber} has rx:{numRxBytes}, tx:{numTxBytes}, status {eventStatus}";
            }
        }


        /// <summary>
        /// Gets the number of received bytes.
        /// </summary>
        /// <param name="numRxBytes">The number of responder bytes.</param>
        /// <returns>Return true if successful.</returns>
        public override bool GetNumRxBytes(out uint numRxBytes)
        {
            lock (m_deviceLock)
            {
                // The same GetStatus call as GetDebugString is used, with the transmit count and
                // event flags discarded.
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(m_deviceNode.DeviceHandle, out numRxBytes,
                    out uint _, out FtdiDriver.FT_EVENT_FLAGS _);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    // The count is forced to 0 on failure. This matters to ReadByteArray, whose
                    // wait loop ends on a false return and then sees 0 available bytes.
                    numRxBytes = 0;
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Ftdi device {m_deviceNode.SerialNumber} unable to determine the number of rx bytes : {ftStatus}");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the number of bytes in the device Tx buffer.
        /// </summary>
        /// <param name="numTxBytes">The number of initiator bytes.</param>
        /// <returns>Return true if successful.</returns>
        public override bool GetNumTxBytes(out uint numTxBytes)
        {
            lock (m_deviceLock)
            {
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(m_deviceNode.DeviceHandle, out uint _,
                    out numTxBytes, out FtdiDriver.FT_EVENT_FLAGS _);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    // Forced to 0 for the same reason as in GetNumRxBytes, so a failed query never
                    // reports leftover driver output as a queue length.
                    numTxBytes = 0;
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Ftdi device {m_deviceNode.SerialNumber} unable to determine the number of tx bytes : {ftStatus}");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Clears the input/output queue.
        /// </summary>
        public override void ClearIOQueue()
        {
            lock (m_deviceLock)
            {
                // Both the receive and transmit queues are purged in one call. Unlike Purge, there
                // is no handle assert and no return value, so failures are visible only as a
                // Warning trace.
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Purge(m_deviceNode.DeviceHandle,
                    FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Ftdi device {m_deviceNode.SerialNumber} had error {ftStatus} when purging");
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    "Ftdi device " + m_deviceNode.SerialNumber + " was purged");
            }
        }

        /// <summary>
        /// Reads a response bytes.
        /// </summary>
        /// <param name="readBuffer">The read responder bytes.</param>
        /// <param name="numBytesToRead">The number responder bytes to read.</param>
        /// <param name="numBytesRead">The number responder bytes read.</param>
        /// <returns>Return true if successful.</returns>
        public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            // The method works in two phases: it polls the receive count until enough bytes are
            // queued, then performs a single driver Read of exactly the requested length.
            int attempt = 0;
            numBytesRead = 0;
            // The buffer is allocated before any waiting, so on every false return the caller
            // still receives a zero-filled array of the requested length rather than null.
            readBuffer = new byte[numBytesToRead];

            // Wait until the requested number of bytes has arrived, giving up after ten attempts
            uint numBytesAvailable = 0;
            // The condition is evaluated left to right, so once attempt reaches 10 the count is
            // not queried again. For example, a request for 8 bytes with only 3 ever queued makes
            // ten polls and ten 100 ms sleeps, about one second, and then fails. If 8 bytes are
            // queued by the fourth poll, only three sleeps happen. A failed GetNumRxBytes ends the
            // loop with the count set to 0.
            while (attempt < 10 && GetNumRxBytes(out numBytesAvailable) && numBytesAvailable < numBytesToRead)
            {
                Thread.Sleep(100);
                attempt++;
            }

            // A request for 0 bytes passes this check immediately, because 0 < 0 is false, and
            // goes on to a zero-length read that returns true.
            if (numBytesAvailable < numBytesToRead)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"Device {Identifier}: Failed waiting for data after {attempt} attempt(s)");
                return false;
            }

            byte[] intermediateBuffer = new byte[numBytesToRead];
            try
            {
                // The device lock is held only around the read. During the waiting phase it is
                // taken briefly for each poll inside GetNumRxBytes, so other callers of this
                // instance are not blocked for the whole wait.
                lock (m_deviceLock)
                {
                    // The driver status of this Read is not examined. The only checks afterwards
                    // are the byte-count comparison and the exception handler.
                    FtdiDriver.Read(m_deviceNode.DeviceHandle, intermediateBuffer, numBytesToRead, out numBytesRead);
                }

                // A short read is traced as a warning but does not make the method fail.
                if (numBytesRead != numBytesToRead)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Device {Identifier}: Didn't read required number of bytes. Read {numBytesRead}, requested {numBytesToRead}");
                }

                // The full requested length is copied, so any bytes beyond numBytesRead come from
                // the zero-initialised intermediate buffer.
                Array.Copy(intermediateBuffer, 0, readBuffer, 0, numBytesToRead);
                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Device {Identifier}: ReadByteArray to device failed with {e}");
                return false;
            }
        }

        /// <summary>
        /// Converts device LineControl to FTDI data characteristics.
        /// </summary>
        /// <param name="deviceLineControl">The default device data characteristics.</param>
        /// <returns>FtdiDriver.DeviceDataCharacteristics.</returns>
        private FtdiDriver.DeviceDataCharacteristics GetFtdiDeviceCharacteristics(LineControl deviceLineControl)
        {
            FtdiDriver.DeviceDataCharacteristics deviceData = new FtdiDriver.DeviceDataCharacteristics();
            // Each supported parity value maps to the matching driver constant. An unknown value
            // throws ArgumentOutOfRangeException, and the exception leaves SetDataCharacteristics
            // uncaught.
            switch (deviceLineControl.Parity)
            {
                case Parity.None:
                    deviceData.Parity = FtdiDriver.FT_PARITY.FT_PARITY_NONE;
                    break;
                case Parity.Odd:
                    deviceData.Parity = FtdiDriver.FT_PARITY.FT_PARITY_ODD;
                    break;
                case Parity.Even:
                    deviceData.Parity = FtdiDriver.FT_PARITY.FT_PARITY_EVEN;
                    break;
                case Parity.Mark:
                    deviceData.Parity = FtdiDriver.FT_PARITY.FT_PARITY_MARK;
                    break;
                case Parity.Space:
                    deviceData.Parity = FtdiDriver.FT_PARITY.FT_PARITY_SPACE;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(Parity));
            }

            switch (deviceLineControl.StopBits)
            {
                case StopBits.One:
                    deviceData.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_1;
                    break;
                case StopBits.OneHalf:
                    // StopBits.OneHalf is rejected with NotSupportedException rather than mapped
                    // to the nearest supported value. Only one and two stop bits are accepted.
                    throw new NotSupportedException("Ftdi Device doesn't support one half stop bits");
                case StopBits.Two:
                    deviceData.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(deviceLineControl));
            }

            // Only seven- and eight-bit words map to driver values. Five and six throw
            // NotSupportedException, and any other value throws ArgumentOutOfRangeException.
            switch (deviceLineControl.WordLength)
            {
                case WordLength.Five:
                    throw new NotSupportedException("Ftdi Device doesn't support word length of five");
                case WordLength.Six:
                    throw new NotSupportedException("Ftdi Device doesn't support word length of six");
                case WordLength.Seven:
                    deviceData.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_7;
                    break;
                case WordLength.Eight:
                    deviceData.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_8;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return deviceData;
        }

        /// <summary>
        /// Sets the data characteristics.
        /// </summary>
        /// <param name="defaultDeviceDataCharacteristics">The default device data characteristics.</param>
        /// <returns>true if successful</returns>
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics)
        {
            lock (m_deviceLock)
            {
                // The assert runs before the conversion. Any exception from
                // GetFtdiDeviceCharacteristics propagates to the caller, and the lock statement
                // releases the device lock on the way out.
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting flow control.");
                FtdiDriver.DeviceDataCharacteristics ftdiDataCharacteristics =
                    GetFtdiDeviceCharacteristics(defaultDeviceDataCharacteristics);
                // All three settings, parity, stop bits and word length, are applied together in
                // one driver call, so there is no partial application from this method.
                FtdiDriver.FT_STATUS ftStatus =
                    FtdiDriver.SetDataCharacteristics(m_deviceNode.DeviceHandle, ftdiDataCharacteristics);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set flow control with {ftStatus}.");
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Converts FlowControl type to FT_FLOW_CONTROL type
        /// </summary>
        /// <param name="deviceFlowControl"></param>
        /// <returns>FtdiDriver.DeviceFlowControl.</returns>
        private FtdiDriver.DeviceFlowControl GetFtdiFlowControl(FlowControl deviceFlowControl)
        {
            // This only converts the argument, but it takes the device lock anyway. When called
            // from SetFlowControl the lock is already held, and reentrancy makes that harmless.
            lock (m_deviceLock)
            {
                // The XOn and XOff characters are copied for every flow control type, not only for
                // XonXoff.
                FtdiDriver.DeviceFlowControl deviceFlowControlStruct = new FtdiDriver.DeviceFlowControl
                {
                    Xon = deviceFlowControl.XOn,
                    Xoff = deviceFlowControl.XOff
                };
                // Four flow control types are mapped. Any other value throws
                // ArgumentOutOfRangeException out of SetFlowControl.
                switch (deviceFlowControl.FlowControlType)
                {
                    case FlowControlType.None:
                        deviceFlowControlStruct.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_NONE;
                        break;
                    case FlowControlType.RtsCts:
                        deviceFlowControlStruct.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
                        break;
                    case FlowControlType.DtrDsr:
                        deviceFlowControlStruct.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_DTR_DSR;
                        break;
                    case FlowControlType.XonXoff:
                        deviceFlowControlStruct.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return deviceFlowControlStruct;
            }
        }

        /// <summary>
        /// Sets the flow control.
        /// </summary>
        /// <param name="defaultDeviceFlowControl">The default device flow control.</param>
        /// <returns>true if successful</returns>
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl)
        {
            lock (m_deviceLock)
            {
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting flow control.");
                // Conversion happens after the assert and under the lock, so an invalid flow
                // control type fails before any driver call is made.
                FtdiDriver.DeviceFlowControl ftdiDeviceFlowControl = GetFtdiFlowControl(defaultDeviceFlowControl);
                FtdiDriver.FT_STATUS ftStatus =
                    FtdiDriver.SetFlowControl(m_deviceNode.DeviceHandle, ftdiDeviceFlowControl);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set flow control with {ftStatus}.");
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Sets the timeouts.
        /// </summary>
        /// <param name="defaultReadTimeoutMs">The default read timeout ms.</param>
        /// <param name="defaultWriteTimeoutMs">The default write timeout ms.</param>
        /// <returns>true if successful</returns>
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs)
        {
            lock (m_deviceLock)
            {
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting timeouts.");
                // Both timeouts are passed to the driver unchanged, in milliseconds, with no range
                // checking in this method.
                FtdiDriver.FT_STATUS ftStatus =
                    FtdiDriver.SetTimeouts(m_deviceNode.DeviceHandle, defaultReadTimeoutMs, defaultWriteTimeoutMs);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set timeouts with {ftStatus}.");
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Sets the latency timer.
        /// </summary>
        /// <param name="defaultLatencyMs">The default latency ms.</param>
        /// <returns>true if successful</returns>
        public override bool SetLatencyTimer(byte defaultLatencyMs)
        {
            lock (m_deviceLock)
            {
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting latency timer.");
                // The latency value is a byte, so by its type it can only be 0 to 255 ms. It is
                // passed to the driver unchanged.
                FtdiDriver.FT_STATUS ftStatus =
                    FtdiDriver.SetLatencyTimer(m_deviceNode.DeviceHandle, defaultLatencyMs);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set latency timer. {ftStatus}.");
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Registers to receive and event when a character is received
        /// </summary>
        /// <param name="receivedDataEvent"></param>
        /// <returns></returns>
        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent)
        {
            lock (m_deviceLock)
            {
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting latency timer.");

                // Setting event notification results in FT_IO_ERROR when running on Mac. But when use
                // is disabled, Rx thread is polling using a timer that seems to work
                FtdiDriver.FT_STATUS ftStatus;
                // On macOS and Linux no event is registered and FT_OK is reported, so the caller
                // gets true even though receivedDataEvent will never be signalled by the driver.
                // Received data then has to be detected by polling.
                if (TalbeVik.ProcessUtil.SoftwarePlatform.IsMacOS() || TalbeVik.ProcessUtil.SoftwarePlatform.IsLinux())
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "RegisterReceivedEvent is currently unsupported in OSX.");
                    ftStatus = FtdiDriver.FT_STATUS.FT_OK;
                }
                else
                {
                    // On other platforms the driver is asked to signal the AutoResetEvent on
                    // received characters. The event resets after each waiter is released.
                    ftStatus = FtdiDriver.SetEventNotification(m_deviceNode.DeviceHandle,
                        FtdiDriver.FT_EVENT_FLAGS.FT_EVENT_RXCHAR, receivedDataEvent);
                    if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"Failed to set received event with {ftStatus}.");
                    }
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Purge both the Rx and Tx buffer
        /// </summary>
        /// <returns></returns>
        public override bool Purge()
        {
            lock (m_deviceLock)
            {
                PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero,
                    "Invalid Ftdi device handle when setting latency timer.");
                // Performs the same purge of both queues as ClearIOQueue, but asserts an open
                // handle first and reports success as a bool with an Error-level trace on failure.
                FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Purge(m_deviceNode.DeviceHandle,
                    FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);
                if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to purge device with {ftStatus}.");
                }

                return ftStatus == FtdiDriver.FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Opens device by serial number.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void OpenBySerialCmd(UserArgumentValues args)
        {
            // This command calls the driver directly instead of OpenDevice, so it skips
            // OpenDevice's driver version step and its traces. Results are written to the console
            // instead.
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // IsOpen takes the device lock while the list lock is held, the same
                        // list-then-device lock order used by GetInstanceForDeviceNodeAndUpdate.
                        if (!ftdiDeviceCommunication.IsOpen)
                        {
                            // As in OpenDevice, the handle is written straight into the node
                            // through the out parameter, so later instance calls use it.
                            FtdiDriver.FT_STATUS ftStatus = FtdiDriver.OpenBySerialNumber(
                                ftdiDeviceCommunication.m_deviceNode.SerialNumber,
                                out ftdiDeviceCommunication.m_deviceNode.DeviceHandle);
                            if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                            {
                                Console.WriteLine("Failed to open " + deviceSerialNumber + " FT_STATUS " + ftStatus);
                            }
                        }
                        else
                        {
                            Console.WriteLine("Device {0} is already open.", deviceSerialNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the modem status and line status.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void ModemStatusCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // The returned status word is printed and decoded without first checking
                        // the driver's result.
                        FtdiDriver.GetLineAndModemStatus(ftdiDeviceCommunication.m_deviceNode.DeviceHandle,
                            out uint modemStatus);
                        Console.WriteLine("status for {0} is 0x{1:X8}", ftdiDeviceCommunication.m_deviceNode.SerialNumber,
                            modemStatus);

                        // Each flag is a single-bit mask test. For example, a status of 0x00000030
                        // makes the first two tests true and every other test false, so only CTS
                        // and DSR print True.
                        bool isClearToSend = (modemStatus & 0x10) == 0x10;
                        bool isDSR = (modemStatus & 0x20) == 0x20;
                        bool isRingIndicatorSet = (modemStatus & 0x40) == 0x40;
                        bool isDSRSet = (modemStatus & 0x80) == 0x80;

                        // The line-status flags are taken from bits above the modem flags in the
                        // same status word and printed on a separate "Line Status" line.
                        bool isOE = (modemStatus & 0x200) == 0x200;
                        bool isPE = (modemStatus & 0x400) == 0x400;
                        bool isFE = (modemStatus & 0x800) == 0x800;
                        bool isBI = (modemStatus & 0x1000) == 0x1000;

                        Console.WriteLine("Modem status: ");
                        Console.WriteLine("CTS : " + isClearToSend + ", DSR : " + isDSR + ", RI : " + isRingIndicatorSet +
                                          ", DCD: " + isDSRSet);

                        Console.WriteLine("Line Status: ");
                        Console.WriteLine("OE : " + isOE + ", PE : " + isPE + ", FE : " + isFE + ", BI : " + isBI);
                    }
                }
            }
        }

        /// <summary>
        /// Cycles the port.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void CyclePortCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // The driver's status is printed whatever its value, so failures show up
                        // only in that printed value.
                        FtdiDriver.FT_STATUS ftStatus =
                            FtdiDriver.CyclePort(ftdiDeviceCommunication.m_deviceNode.DeviceHandle);
                        Console.WriteLine("Cycle port command returns {0}", ftStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the FTDI diver and device status.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void GetStatusCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // The three counts and the event flags come from one GetStatus call, the
                        // same call GetDebugString uses.
                        FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(
                            ftdiDeviceCommunication.m_deviceNode.DeviceHandle,
                            out uint rxBytes,
                            out uint txBytes,
                            out FtdiDriver.FT_EVENT_FLAGS eventStatus);
                        if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                        {
                            Console.WriteLine($"Unable to GetStatus. Error code {ftStatus}");
                        }

                        // This line prints even after the failure message above, showing whatever
                        // values the failed call left in the out parameters.
                        Console.WriteLine(string.Format(
                            "Status for device {0} bytes in rx:{1}, bytes in tx:{2}, event status {3}",
                            ftdiDeviceCommunication.m_deviceNode.SerialNumber,
                            rxBytes,
                            txBytes,
                            eventStatus));
                    }
                }
            }
        }

        /// <summary>
        /// Reset the device
        /// </summary>
        /// <param name="args"></param>
        private static void ResetDeviceCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // This acts on the stored handle directly, without taking the device lock,
                        // and reports only a non-OK status. Nothing is printed on success.
                        FtdiDriver.FT_STATUS ftStatus =
                            FtdiDriver.ResetDevice(ftdiDeviceCommunication.m_deviceNode.DeviceHandle);
                        if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                        {
                            Console.WriteLine($"Unable to reset device. Error code {ftStatus}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Close the device
        /// </summary>
        /// <param name="args"></param>
        private static void CloseDeviceCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("FTDISerial", out string deviceSerialNumber);
            lock (s_activeDevices)
            {
                foreach (FtdiDeviceCommunication ftdiDeviceCommunication in s_activeDevices)
                {
                    if (ftdiDeviceCommunication.m_deviceNode.SerialNumber.Equals(deviceSerialNumber,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // This calls the driver's Close on the stored handle directly rather than
                        // CloseDevice, and reports only a non-OK status.
                        FtdiDriver.FT_STATUS ftStatus =
                            FtdiDriver.Close(ftdiDeviceCommunication.m_deviceNode.DeviceHandle);
                        if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                        {
                            Console.WriteLine($"Unable to close device. Error code {ftStatus}");
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Gets the driver version
        /// </summary>
        private static void DriverVersionCmd()
        {
            lock (s_activeDevices)
            {
                // The driver version is read from the first open device in the list, so any one
                // open device is enough for this command.
                FtdiDeviceCommunication openDevice = s_activeDevices.Find((dev) => dev.IsOpen);
                if (openDevice == null)
                {
                    Console.WriteLine(
                        "There must be at least one open active device to determine the driver version...");
                    return;
                }

                // IsOpen is read again here. It reads the handle under the device lock, which
                // another thread can change independently of the list lock held here.
                if (!openDevice.IsOpen)
                {
                    Console.WriteLine(
                        "The found open device was no longer open when we came to get the driver version...");
                    return;
                }

                // GetDriverVersion checks IsOpen once more under the device lock and returns
                // FT_INVALID_HANDLE if the device was closed in the meantime.
                FtdiDriver.FT_STATUS ftStatus = GetDriverVersion(openDevice, out string driverVersionString);
                if (ftStatus == FtdiDriver.FT_STATUS.FT_OK)
                {
                    Console.WriteLine("Driver version " + driverVersionString);
                    return;
                }

                Console.WriteLine(string.Format("Failed to get driver version: {0}", ftStatus));
            }
        }

        /// <summary>
        ///     Get the driver version and convert the integer into a semver compatible string
        /// </summary>
        /// <param name="device">The device to get the driver version for</param>
        /// <param name="driverVersionString">semver(ish) string</param>
        /// <returns>FT_STATUS</returns>
        private static FtdiDriver.FT_STATUS GetDriverVersion(FtdiDeviceCommunication device, out string driverVersionString)
        {
            // Callers may already hold this device lock, as OpenDevice does. Reentrancy lets the
            // lock be taken again here without blocking.
            lock (device.m_deviceLock)
            {
                // The string is set to null before any check, so every non-OK return leaves it
                // null.
                driverVersionString = null;
                if (device.IsOpen)
                {
                    FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetDriverVersion(device.m_deviceNode.DeviceHandle,
                        out uint driverVersion);
                    if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
                    {
                        return ftStatus;
                    }

                    // Three bytes of the version word are formatted as lowercase hexadecimal,
                    // highest first. For example, 0x00021234 gives (0x00021234 >> 16) & 0xff =
                    // 0x02, (>> 8) & 0xff = 0x12 and & 0xff = 0x34, producing "2.12.34". Bits
                    // above the third byte are ignored.
                    driverVersionString = string.Format("{0:x}.{1:x}.{2:x}", ((driverVersion >> 16) & 0xff),
                        ((driverVersion >> 8) & 0xff), (driverVersion & 0xff));
                    return FtdiDriver.FT_STATUS.FT_OK;
                }

                // A closed device is reported with the driver's FT_INVALID_HANDLE status, without
                // calling the driver.
                return FtdiDriver.FT_STATUS.FT_INVALID_HANDLE;
            }
        }

        /// <summary>
        ///     Prints the prints all of the active devices
        /// </summary>
        private static void DevicesCmd()
        {
            lock (s_activeDevices)
            {
                // An empty list is reported explicitly, which happens before any device has been
                // enumerated.
                if (s_activeDevices.Count == 0)
                {
                    Console.WriteLine("There are no active devices.");
                    return;
                }

                foreach (FtdiDeviceCommunication device in s_activeDevices)
                {
                    // The node is inserted through its own string formatting, followed by the open
                    // state that IsOpen reports under the device lock.
                    Console.WriteLine(string.Format("  [{0}] is open {1} ", device.m_deviceNode, device.IsOpen));
                }
            }
        }
    }
}
