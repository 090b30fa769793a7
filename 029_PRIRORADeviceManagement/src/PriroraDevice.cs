using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Registers a number of inputs or outputs of one kind with a device. A tile hands these to its
    /// boards, so each board adds its own controls at the offsets where the earlier boards' end.
    /// </summary>
    public delegate void AddSwitchesFunc(int numSwitches);
    public delegate void AddEncodersFunc(int numEncoders);
    public delegate void AddFadersFunc(int numFaders);
    public delegate void AddRgbledsFunc(int numRgbLeds);
    public delegate void AddQuanoViasFunc(int numDisplays, int width, int height);

    /// <summary>
    /// The base of every tile: the inputs and outputs it is built from, the assigner controls made
    /// on them, and the serial connection over which it talks the tile protocol. Inputs arriving
    /// from the tile are dispatched by the receiver thread; outputs queue their messages by key and
    /// the sender thread sends them in order, a newer message replacing an unsent one of the same
    /// key.
    /// </summary>
    public abstract partial class PriroraDevice : IDisposable
    {
        /// <summary>
        /// The byte the control states request carries. Explicit asks for the state of every
        /// control now; SendIfChanged asks the tile to report its controls as they change from
        /// here on. Switches and AllSwitches are the names another version of the tiles gives the
        /// same two requests.
        /// </summary>
        public enum RequestControlStates : byte
        {
            Explicit = 0,
            SendIfChanged = 1,
            Switches = Explicit,
            AllSwitches = SendIfChanged,
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PriroraDevice), SourceLevels.Warning);

        /// <summary>
        /// Guards the input and output lists and the handling of input events, so a board adding
        /// inputs never races the receiver thread dispatching to them.
        /// </summary>
        protected readonly object m_controlLockObj = new object();

        protected readonly List<TileInput> m_pushSwitches = new List<TileInput>();
        protected readonly List<TileInput> m_encoderTouches = new List<TileInput>();
        protected readonly List<TileInput> m_encoderDeltas = new List<TileInput>();
        protected readonly List<TileInput> m_absoluteEncoders = new List<TileInput>();
        protected readonly List<TileInput> m_absoluteEncoderTouches = new List<TileInput>();
        protected readonly List<TileInput> m_faderTouches = new List<TileInput>();
        protected readonly List<TileInput> m_faderBackstops = new List<TileInput>();
        protected readonly List<FaderController> m_faderControllers = new List<FaderController>();
        protected readonly List<FaderMotorEnable> m_faderMotorEnables = new List<FaderMotorEnable>();
        protected readonly List<FaderPositionOutput> m_faderPositionOutputs = new List<FaderPositionOutput>();
        protected readonly List<MonoLed> m_monoLeds = new List<MonoLed>();
        protected readonly List<RgbLed> m_rgbLeds = new List<RgbLed>();
        protected readonly List<AnalogueMeter> m_analogueMeters = new List<AnalogueMeter>();

        private readonly List<AssignableControl> m_controls = new List<AssignableControl>();
        private readonly List<PressModesAssignerControlCreator> m_pressModesCreators = new List<PressModesAssignerControlCreator>();
        private readonly List<ISupportsFineAdjust> m_fineAdjustables = new List<ISupportsFineAdjust>();

        private TileFaderCalibrator m_faderCalibrator;
        private bool m_disposed;

        protected PriroraDevice(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1.0,
            double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0)
        {
            TileId = tileId;
            DeviceManager = tileManager;
            RedScalingFactor = defaultRedScalingFactor;
            GreenScalingFactor = defaultGreenScalingFactor;
            BlueScalingFactor = defaultBlueScalingFactor;
        }

        /// <summary>
        /// Each tile of a type gets the type's base id plus the number of its kind made before it.
        /// </summary>
        public int TileId { get; }

        public PriroraDeviceManager DeviceManager { get; }

        /// <summary>
        /// Applied to the red, green and blue of every RGB LED colour sent to this tile.
        /// </summary>
        public double RedScalingFactor { get; }
        public double GreenScalingFactor { get; }
        public double BlueScalingFactor { get; }

        /// <summary>
        /// While locked, input messages the tile type blocks are dropped and the LEDs show their
        /// lock state.
        /// </summary>
        public bool IsLocked { get; private set; }

        public bool IsTestModeEnabled { get; private set; }

        public bool InConfigurationMode { get; private set; }

        public bool InFaderCalibrationMode => m_faderCalibrator?.InFaderCalibrationMode ?? false;

        #region Inputs and outputs

        public void AddSwitches(int numSwitches)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numSwitches; i++)
                {
                    m_pushSwitches.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Each encoder is a touch input and a delta input at the same index.
        /// </summary>
        public void AddEncoders(int numEncoders)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numEncoders; i++)
                {
                    m_encoderTouches.Add(new TileInput());
                    m_encoderDeltas.Add(new TileInput());
                }
            }
        }

        public void AddAbsoluteEncoders(int numEncoders)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numEncoders; i++)
                {
                    m_absoluteEncoders.Add(new TileInput());
                    m_absoluteEncoderTouches.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Each fader is a touch input, a motor enable and a position output, joined by a
        /// controller, with a backstop input where the console has backstop PFL. Faders are
        /// numbered on from those already added.
        /// </summary>
        public void AddFaders(int numFaders)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numFaders; i++)
                {
                    int faderIndex = m_faderControllers.Count;
                    var motorEnable = new FaderMotorEnable(this, faderIndex);
                    var positionOutput = new FaderPositionOutput(this, faderIndex);
                    m_faderTouches.Add(new TileInput());
                    if (Options.Options.HasBackstopPfl)
                    {
                        m_faderBackstops.Add(new TileInput());
                    }
                    m_faderMotorEnables.Add(motorEnable);
                    m_faderPositionOutputs.Add(positionOutput);
                    m_faderControllers.Add(new FaderController(faderIndex, motorEnable, positionOutput));
                }
            }
        }

        public void AddMonoLeds(int numLeds)
        {
            lock (m_controlLockObj)
            {
                int alreadyCreated = m_monoLeds.Count;
                for (int i = 0; i < numLeds; i++)
                {
                    m_monoLeds.Add(new MonoLed(this, alreadyCreated + i));
                }
            }
        }

        public void AddAnalogueMeters(int numMeters)
        {
            lock (m_controlLockObj)
            {
                int alreadyCreated = m_analogueMeters.Count;
                for (int i = 0; i < numMeters; i++)
                {
                    m_analogueMeters.Add(new AnalogueMeter(this, alreadyCreated + i));
                }
            }
        }

        /// <summary>
        /// Controls are held for the life of the device: they are listed in its tile information,
        /// shown by ShowControls and told when the tile disconnects.
        /// </summary>
        public void AddControl(AssignableControl control)
        {
            PriroraAssert.Assert(control != null, "AddControl was given a null control");
            lock (m_controlLockObj)
            {
                m_controls.Add(control);
            }
        }

        public void AddPressModesAssignerControlCreator(PressModesAssignerControlCreator creator)
        {
            lock (m_controlLockObj)
            {
                m_pressModesCreators.Add(creator);
            }
        }

        /// <summary>
        /// Controls stored here are put into fine mode together by the tile's fine adjust trigger.
        /// </summary>
        public void StoreForTileFineAdjust(ISupportsFineAdjust fineAdjustable)
        {
            lock (m_controlLockObj)
            {
                m_fineAdjustables.Add(fineAdjustable);
            }
        }

        /// <summary>
        /// Makes the control that switches fine adjust: while the function assigned to it shows a
        /// lit LED every control stored for fine adjust is in fine mode.
        /// </summary>
        protected void MakeTileFineAdjustTriggerControl(string name, AssignerRegularity regularity, int regular)
        {
            var trigger = new EventAssignerControl(name, regularity, regular, 0);
            trigger.DisplayChanged += (sender, e) =>
            {
                var led = e as LedValueEventArgs;
                bool fineMode = led != null && led.LedStatus != LedStatus.Off && led.LedStatus != LedStatus.NotSet;
                var fineAdjustables = new List<ISupportsFineAdjust>();
                lock (m_controlLockObj)
                {
                    fineAdjustables.AddRange(m_fineAdjustables);
                }
                foreach (var fineAdjustable in fineAdjustables)
                {
                    fineAdjustable.SetFineMode(fineMode);
                }
            };
            AddControl(trigger);
        }

        #endregion

        #region Outputs state

        /// <summary>
        /// Sends the state of every output again, as after a reconnect, whether it changed or not.
        /// </summary>
        public virtual void Resend()
        {
            lock (m_controlLockObj)
            {
                foreach (var led in m_monoLeds)
                    led.Resend();

                foreach (var led in m_rgbLeds)
                    led.Resend();

                foreach (var faderPosition in m_faderPositionOutputs)
                    faderPosition.Resend();

                foreach (var faderMotor in m_faderMotorEnables)
                    faderMotor.Resend();

                foreach (var meter in m_analogueMeters)
                    meter.Resend();
            }
        }

        public abstract void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage);

        /// <summary>
        /// In test mode the LEDs and meters are driven by the test functions, not the assigner.
        /// </summary>
        public virtual void EnableTestMode(bool enable)
        {
            IsTestModeEnabled = enable;
            lock (m_controlLockObj)
            {
                foreach (TileLed led in m_monoLeds.Cast<TileLed>().Concat(m_rgbLeds))
                    led.SetTestMode(enable);

                foreach (var meter in m_analogueMeters)
                    meter.SetTestMode(enable);
            }
        }

        public void EnableTileLock(bool enable)
        {
            IsLocked = enable;
            lock (m_controlLockObj)
            {
                foreach (TileLed led in m_monoLeds.Cast<TileLed>().Concat(m_rgbLeds))
                    led.SetLockMode(enable);
            }
        }

        /// <summary>
        /// Configuration mode is the RGB LED colour calibration state set from the terminal; a tile
        /// type that shows it overrides this.
        /// </summary>
        public virtual void SetConfigurationMode(bool enable)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} configuration mode {(enable ? "on" : "off")}");
            InConfigurationMode = enable;
        }

        #endregion

        #region Fader calibration

        /// <summary>
        /// Calibrates every fader of the tile on a background thread. With longInitialPause the
        /// faders get longer to settle first; the tile also runs its touch calibration when its
        /// init flags say that has not been done.
        /// </summary>
        public void CalibrateFaders(bool longInitialPause)
        {
            GetFaderCalibrator().CalibrateFaders(longInitialPause);
        }

        /// <summary>
        /// Applies stored physical ranges to the faders. Fails, changing nothing, unless every fader
        /// has a stored range.
        /// </summary>
        public bool ApplyExistingFaderCalibration(List<FaderCalibrationConfiguration> faderCalibration)
        {
            lock (m_controlLockObj)
            {
                var byIndex = new Dictionary<int, FaderCalibrationConfiguration>();
                foreach (var config in faderCalibration)
                {
                    byIndex[config.Index] = config;
                }

                if (m_faderControllers.Any(fader => !byIndex.ContainsKey(fader.FaderIndex)))
                {
                    return false;
                }

                foreach (var fader in m_faderControllers)
                {
                    var config = byIndex[fader.FaderIndex];
                    fader.SetFaderMinMax(config.MinPhysicalPositionToUse, config.MaxPhysicalPositionToUse);
                }
            }
            return true;
        }

        private TileFaderCalibrator GetFaderCalibrator()
        {
            lock (m_controlLockObj)
            {
                if (m_faderCalibrator == null)
                {
                    m_faderCalibrator = new TileFaderCalibrator(this, m_faderControllers, !IsInitFlagsFaderTouchCalibrationComplete(),
                        (serial, faders) => DeviceManager?.StoreFaderCalibrationForTile(serial, faders));
                }
                return m_faderCalibrator;
            }
        }

        #endregion

        #region Tile information

        public TileValueEventArgs GetValueEventArgs()
        {
            TileValueEventArgs tileValueEventArgs = CreateTileValueEventArgs();
            FillTileValueEventArgs(tileValueEventArgs);
            return tileValueEventArgs;
        }

        protected virtual TileValueEventArgs CreateTileValueEventArgs()
        {
            return new TileValueEventArgs();
        }

        /// <summary>
        /// A disconnected tile is listed under the serial it last had.
        /// </summary>
        protected virtual void FillTileValueEventArgs(TileValueEventArgs tileValueEventArgs)
        {
            tileValueEventArgs.TileId = TileId;
            tileValueEventArgs.IsConnected = IsConnected;
            tileValueEventArgs.IsDoingFirmwareUpdate = IsDoingFirmwareUpdate;
            tileValueEventArgs.TileSerial = Serial ?? PreviousSerial;
            lock (m_controlLockObj)
            {
                tileValueEventArgs.ControlList = m_controls.Select(control => control.Id).ToList();
            }
        }

        public void ShowControls()
        {
            Console.WriteLine($"Tile 0x{TileId:x4} controls:");
            List<AssignableControl> controls;
            lock (m_controlLockObj)
            {
                controls = new List<AssignableControl>(m_controls);
            }
            foreach (var control in controls)
            {
                control.Show("  ");
            }
        }

        public virtual void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Tile 0x{TileId:x4} ({GetType().Name}), {GetConnectionStateDiagString()}, serial {Serial ?? "none"}, previous serial {PreviousSerial ?? "none"}");
            Console.WriteLine($"{preamble}  H/W version {CachedHardwareVersion}, firmware current {CurrentSwVersion}, required {RequiredSwVersion}");
            Console.WriteLine($"{preamble}  Locked {IsLocked}, test mode {IsTestModeEnabled}, fader calibration {InFaderCalibrationMode}, init flags {m_tileInitFlags}");
            lock (m_controlLockObj)
            {
                Console.WriteLine($"{preamble}  {m_pushSwitches.Count} switches, {m_encoderDeltas.Count} encoders, {m_absoluteEncoders.Count} absolute encoders, " +
                                  $"{m_faderControllers.Count} faders, {m_monoLeds.Count} mono LEDs, {m_rgbLeds.Count} RGB LEDs, {m_analogueMeters.Count} meters, {m_controls.Count} controls");
            }
            Connection?.Show(preamble + "  ");
        }

        #endregion

        #region Disposal

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;

            if (canDisposeManagedResources)
            {
                StopCommunicationThreads();
                m_faderCalibrator?.Dispose();
                foreach (var creator in m_pressModesCreators)
                {
                    creator.Dispose();
                }
                m_sendWaitHandle.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
