namespace PRIRORA.ControlRoomCore.DspComms
{
    using System;

    using PRIRORA.AssignerLib;
    using PRIRORA.ControlRoomCore.Tiles.DspComms.Connection;
    using PRIRORA.NetworkTypes;
    using PRIRORA.SimpleControlProtocol;
    using PRIRORA.SimpleControlProtocol.Connection;
    using PRIRORA.SimpleControlProtocol.DspManagement;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Class to initialise DSP communication in PRIRORA12 mode.
    /// </summary>
    public static class Prirora12DspInit
    {
        /// <summary>
        /// Guards against a second Initialise, which would create a second connection and register
        /// the managers twice.
        /// </summary>
        private static bool s_initialised;

        private static LogitonixTileDspConnection s_dspConnection;

        private static ReadonlyBoolAssignerFunction s_prirora12DspConnectedAndReadyFunction;

        /// <summary>
        /// Carries out all the necessary initialisation for DSP communications for this mode.
        /// </summary>
        public static void Initialise()
        {
            PriroraAssert.Assert(!s_initialised, $"The PRIRORA DSP init should be called only once.");

            // Created before the connection and event hookup so the handler never runs against a
            // null function.
            s_prirora12DspConnectedAndReadyFunction = new ReadonlyBoolAssignerFunction("IsPrirora12DspConnectedAndReady", AssignerRegularity.Prirora12Dsp);

            // Shared DSP comms setup must run before the connection and managers below are
            // created.
            DspCommsInitialiser.Initialise();

            s_dspConnection = new LogitonixTileDspConnection(
                tileType: TileType.Logitonix,
                tileIndex: 1,
                sendMessageCode: 107,
                receiveMessageCode: 108,
                minSupportedDspMajorVersion: 1,
                maxSupportedDspMajorVersion: 1);

            // Both managers share the one connection and are registered as unit 1, the unit the
            // index map always returns.
            Singleton<DspManagerStore>.Instance.RegisterCoefficientManager(typeof(Prirora12DspCoefficientNumber), 1, new Prirora12DspCoefficientManager(s_dspConnection));
            Singleton<DspManagerStore>.Instance.RegisterParameterManager(typeof(Prirora12DspParameterNumber), 1, new Prirora12DspParameterManager(s_dspConnection));

            // Subscribed after registration so a ready notification only arrives once the managers
            // exist.
            s_dspConnection.OnConnectedAndReadyStateChanged += OnDspConnectedAndReadyStateChanged;

            s_initialised = true;
        }

        /// <summary>
        /// Pushes the current connected-and-ready state to displays on every change, reading the
        /// live value rather than tracking transitions.
        /// </summary>
        private static void OnDspConnectedAndReadyStateChanged(object sender, EventArgs e)
        {
            s_prirora12DspConnectedAndReadyFunction.SendToDisplays(BoolValueEventArgs.GetBoolValueEventArgs(s_dspConnection.DspIsConnectedAndReady));
        }

        /// <summary>
        /// Registers a meter data handler.
        /// </summary>
        /// <param name="tableNumber">The table number that the data is assigned to.</param>
        /// <param name="handler">The handler that will be called when data is received.</param>
        public static void RegisterMeterDataHandler(int tableNumber, Action<byte[]> handler)
        {
            s_dspConnection.MeterDataHandler.RegisterMeterDataHandler(tableNumber, handler);
        }
    }
}
