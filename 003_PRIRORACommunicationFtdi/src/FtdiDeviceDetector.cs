/*
 * Reports FTDI devices to the communication layer through IDetectsDevices. DetectDevices asks
 * FtdiDriver for the device node list and turns each node into a PriroraDeviceCommunication
 * through FtdiDeviceCommunication. The library version comes from the driver as a packed integer
 * and is formatted as three hex fields, and this one routine serves both the interface method and
 * a terminal command. The static constructor registers that command under an FTDI level of the
 * shared Interp singleton.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;


namespace PRIRORA.Communication.Ftdi
{
    //
    // Ftdi device detector.
    //
    public class FtdiDeviceDetector : IDetectsDevices
    {
        /// <summary>
        /// Shared by all instances; failed driver calls are reported here as trace events rather
        /// than thrown as exceptions.
        /// </summary>
        private static readonly SeverityTraceSource  s_trace = new SeverityTraceSource("FtdiDeviceDetector");


        //
        // Static constructor.
        //
        static FtdiDeviceDetector()
        {
            // A static constructor runs once per process, so the LibraryVersion command is added a
            // single time however many detectors are created.
            AddTerminalCommands();
        }


        //
        // Detector type.
        //
        public string DetectionType
        {
            get { return "Ftdi"; }
        }


        //
        // Is library present?
        //
        public bool LibraryIsPresent()
        {
            return FtdiDriver.LibraryIsPresent();
        }


        //
        // Get library version.
        //
        static private bool GetLibraryVersion(out string libraryVersion)
        {
            // Set first so the out value is defined even when the driver call fails and false is
            // returned.
            libraryVersion = "unknown";

            //
            // Get the library version.
            //
            FtdiDriver.FT_STATUS status;
            UInt32 libraryVersionRaw;

            status = FtdiDriver.GetLibraryVersion(out libraryVersionRaw);

            if(status != FtdiDriver.FT_STATUS.FT_OK)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, String.Format("Ftdi failed to get Library version: {0}", status));
                return false;
            }

            // Formats the three low bytes, highest first, each in hex; for example 0x00030216
            // gives "3.2.16". Bits above bit 23 are dropped.
            libraryVersion = string.Format("{0:x}.{1:x}.{2:x}", ((libraryVersionRaw >> 16) & 0xff), ((libraryVersionRaw >> 8) & 0xff), (libraryVersionRaw & 0xff));
            return true;
        }


        //
        // Get library version.
        //
        bool IDetectsDevices.GetLibraryVersion(out string libraryVersion)
        {
            return GetLibraryVersion(out libraryVersion);
        }


        //
        // Ftdi device detection. 
        //
        public bool DetectDevices(out List<PriroraDeviceCommunication> devices)
        {

            //
            // Get the device list.
            //
            FtdiDriver.FT_STATUS status;
            List<FtdiDriver.FT_DEVICE_LIST_INFO_NODE> devInfo;

            status = FtdiDriver.GetDeviceList(out devInfo);
            if (status != FtdiDriver.FT_STATUS.FT_OK)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, String.Format("Ftdi detection error: {0}", status));
                // On failure the caller gets null, while an empty driver list yields an empty list
                // and true.
                devices = null;
                return false;
            }

            //
            // Create a device communication for each device node.
            //
            devices = new List<PriroraDeviceCommunication>();

            s_trace.TraceEvent(TraceEventType.Information, 0, String.Format("Found {0} devices", devInfo.Count));
            foreach (var node in devInfo)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, String.Format("{0}", node));
                // Devices are added in the order the driver listed their nodes.
                devices.Add(FtdiDeviceCommunication.GetInstanceForDeviceNodeAndUpdate(node));
            }

            return true;
        }


        //
        // Terminal Cmd Line Interface Commands.
        //
        private static void AddTerminalCommands()
        {
            Interp interp = Singleton<Interp>.Instance;

            CmdLevel level = interp.FindOrAddLevel("FTDI", "FTDI Library Diagnostics");

            level.AddCmd(new Cmd("LibraryVersion", "Show the library version", VersionCmd));
        }


        //
        // Get library version.
        //
        private static void VersionCmd()
        {
            string version;
            if (GetLibraryVersion(out version))
            {
                // Only the console shows the outcome here; the failure status itself goes to the
                // trace source.
                Console.WriteLine("Library version: " + version);
            }
            else
            {
                Console.WriteLine("Failed to get library version.");
            }
        }
    }
}
