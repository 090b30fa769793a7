using System.Collections.Generic;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Class handling the initialising of metering for a Usb Audio Device.
    /// </summary>
    public static class UsbAudioDeviceMetersInit
    {
        /// <summary>
        /// Must run before any other init here, because the overload manager and the peak hold
        /// manager both read the values cache and assert that it exists.
        /// </summary>
        public static void InitialiseMeterDataManager()
        {
            //Create the metering value cache, which stores the meter values in array that is exposed by the Gui
            UsbAudioDeviceMeterValuesCache.Init();

            //Init the forwarding for the gui
            Prirora12GuiMeterForwarding.Instance.InitForwarding();
        }


        /// <summary>
        /// Initialises the meter entry collection function and clear functions.
        /// Also caches the meter entries for each device type
        /// </summary>
        /// <param name="deviceType"> Type of Usb Audio Device </param>
        /// <param name="pathRegularitiesWithMeters"> Collection of regularities that have meters </param>
        public static void InitMeterPeakAndOverloadClearFunctions(
            UsbAudioDeviceType deviceType,
            IReadOnlyCollection<AssignerRegularity> pathRegularitiesWithMeters)
        {
            // Throws KeyNotFoundException unless InitPrirora12DynamicMeterSettings (or another
            // registration) has already added this device type, so the dynamic settings must be
            // initialised first.
            HashSet<MeterEntry> deviceEntries = s_deviceMeterEntries[deviceType].AllEntries.ToHashSet();

            // The function id includes the device type, so each device type gets its own clear-all
            // command.
            var clearOverloadsFunction = new ClearLatchedOverloadsFunction(
                new FunctionId($"{deviceType}.ClearAllOverloads", AssignerRegularity.PerConsole, 0, 0));

            // Created for its registration side effect only; the instance is not kept here.
            new AllPeakHoldsClearAssignerFunction(
                new FunctionId($"{deviceType}.ClearAllPeaks", AssignerRegularity.PerConsole, 0, 0),
                deviceEntries,
                UsbAudioDeviceMeterPeakHoldManager.Instance);

            // The manager and the clear function reference each other, so the function has to
            // exist before the manager is created.
            LatchedMeterOverloadsManager latchedMeterOverloadsCache =
                UsbAudioDeviceMeterOverloadManager.InitLatchedOverloadsManager(clearOverloadsFunction, deviceEntries);

            // Creates one clear-overloads and one clear-peaks function for each regular of each
            // regularity, so an empty collection registers only the device-wide clear functions.
            foreach (AssignerRegularity clearRegularity in pathRegularitiesWithMeters)
            {
                foreach (int regular in clearRegularity.AllRegulars())
                {
                    new LatchedOverloadClearAssignerFunction(
                        new FunctionId("ClearOverloads", clearRegularity, regular, 0),
                        "FormattedMeter",
                        latchedMeterOverloadsCache);


                    //Create function to clear the peak holds for the channel
                    new ChannelPeakHoldsClearFunction(
                        new FunctionId("ClearPeaks", clearRegularity, regular, 0),
                        "FormattedMeter",
                        UsbAudioDeviceMeterPeakHoldManager.Instance);
                }
            }
        }

        /// <summary>
        /// The program's PRIRORA 12 meter settings step: the static settings functions, then the
        /// device's meter entries and the controls that track those functions.
        /// </summary>
        public static void InitPrirora12MeterSettings()
        {
            InitPrirora12StaticMeterSettings();
            InitPrirora12DynamicMeterSettings();
        }

        /// <summary>
        /// Inits the static peak hold settings for prirora12
        /// Note - these are not yoked so dont need to require a restart
        /// </summary>
        public static void InitPrirora12StaticMeterSettings()
        {
            //Set the default peak hold, overload hold and ballistics for the device

            //Create peak hold duration
            new MeterSettingRealGenericFunction("Prirora12MeterPeakHoldDuration", 0, AssignerRegularity.PerConsole, 0,
                new[] { "PkH", "Peak Hold Duration" }, 3d, 0d,
                1e12, double.NaN, 10d);

            //Create overload hold duration function
            new MeterSettingRealGenericFunction("Prirora12MeterOverloadHoldDuration", 0, AssignerRegularity.PerConsole, 0,
                new[] { "OvH", "Overload Hold Duration" }, 1e12, 1e12,
                1e12, double.NaN, double.NaN);
        }


        /// <summary>
        /// Registers the device meter entries, so it must run before
        /// InitMeterPeakAndOverloadClearFunctions for the same device type.
        /// </summary>
        public static void InitPrirora12DynamicMeterSettings()
        {
            var entriesCache = new DeviceMeterEntriesCache(MeterDomain.UsbAudioDevice);
            // 29 matches the slot count in the metering profile created by
            // UsbAudioDeviceMeterValuesCache.
            entriesCache.AddSlotEntriesForMeterType(MeterType.MinimumLevelNormalised, 29);

            RegisterDeviceMeterEntries(UsbAudioDeviceType.Prirora12, entriesCache);

            // These ids must match the names given in InitPrirora12StaticMeterSettings, or the
            // controls will track a function that does not exist.
            var peakHoldCtrl =
                new FunctionViewerControl(
                    (FunctionId)new NetworkFunctionId("Prirora12MeterPeakHoldDuration", AssignerRegularity.PerConsole, 0, 0,AssignerFunctionLocation.AudioServer), null);
            
            var overloadCtrl =
                new FunctionViewerControl(
                    (FunctionId)new NetworkFunctionId("Prirora12MeterOverloadHoldDuration", AssignerRegularity.PerConsole, 0, 0,AssignerFunctionLocation.AudioServer), null);

            //Register these controls with the meter settings to track changes and forward these commands to the cgw
            Singleton<MeterSettings>.Instance.RegisterPeakHoldAndOverloadDurationControls(peakHoldCtrl, overloadCtrl, MeterDomain.UsbAudioDevice, 0);
        }

        /// <summary>
        /// Registering a device type twice asserts, and the first cache is kept.
        /// </summary>
        static void RegisterDeviceMeterEntries(UsbAudioDeviceType devicetype, DeviceMeterEntriesCache entriesCache)
        {
            if (!s_deviceMeterEntries.ContainsKey(devicetype))
            {
                s_deviceMeterEntries.Add(devicetype, entriesCache);
                return;
            }

            PriroraAssert.Assert(false, "Duplicate device registration!");
        }

        private static readonly Dictionary<UsbAudioDeviceType, DeviceMeterEntriesCache>
            s_deviceMeterEntries = new Dictionary<UsbAudioDeviceType, DeviceMeterEntriesCache>();
    }
}
