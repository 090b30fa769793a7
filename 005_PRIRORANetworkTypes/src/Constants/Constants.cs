/*
 * Gathers fixed numbers as public const fields in static classes: a speed of sound, gain limits in
 * dB, the TCP and UDP ports of the program's services, pan and angle ranges, and the tile id
 * meaning no tile. Because these are const, C# copies each value into every assembly that reads
 * it. A changed value only takes effect there after those assemblies are rebuilt.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class EnvironmentalConstants
    {
        /// <summary>
        /// No unit is given here. A distance divided by this value gives a time in the matching
        /// unit, e.g. 3.4321 / 343.21 = 0.01.
        /// </summary>
        public const double SpeedOfSound = 343.21;
    }

    public static class GainConstants
    {
        /// <summary>
        /// Lies far below MinOnDB, and the constants keep the order -10000 &lt; -85 &lt; -50 &lt;
        /// 12. Converted with 10^(dB/20) it gives 10^-500, which underflows to 0.0 in a double, so
        /// as a linear gain it is exact silence.
        /// </summary>
        public const double FaderClosedDB = -10000.0;
        public const double MinOnDB = -85.0;
        public const double MinFaderOpenDB = -50.0;
        public const double MaxConsoleFaderDB = 12.0;
    }

    public static class NetworkPortNumbers
    {
        public const int DspConnectionTcpPort = 50000;
        public const int EmberPlusTcpPort = 9096;
        public const int ProductionAutomationTcpPort = 10001;
        public const int LogitonixGuiPort = 11511;
        /// <summary>
        /// The meter ports run without a gap from 15850 to 15867, 18 numbers, with the DAW receive
        /// port at 15863 among the forward ports. A port added here needs a number outside that
        /// block, and likewise outside 16004 to 16010 below.
        /// </summary>
        public const int MeterRxPrimaryNetworkUdpPort = 15850;
        public const int MeterRxSecondaryNetworkUdpPort = 15851;
        public const int MeterDataForwardFrontPanelUdpPort = 15852;
        public const int MeterDataForwardOverviewUdpPort = 15853;
        public const int MeterDataForwardMetersDisplayUdpPort = 15854;
        public const int MeterDataForwardControlSurfaceUdpPort = 15855;
        public const int MeterDataForwardSmallScreenUdpPort = 15856;
        public const int MeterDataForwardMeterBridgeScreen1UdpPort = 15857;
        public const int MeterDataForwardTabletBridgeUdpPort = 15858;
        public const int MeterDataForwardMeterBridgeScreen2UdpPort = 15859;
        public const int MeterDataForwardMeterBridgeScreen3UdpPort = 15860;
        public const int MeterDataForwardMeterBridgeScreen4UdpPort = 15861;
        public const int MeterDataForwardMeterBridgeScreen5UdpPort = 15862;
        public const int MeterRxDawUdpPort = 15863;
        public const int MeterDataForwardTinyScreenUdpPort = 15864;
        public const int MeterDataForwardChannelView1UdpPort = 15865;
        public const int MeterDataForwardChannelView2UdpPort = 15866;
        public const int MeterDataForwardMeterDataManagerUdpPort = 15867;
        public const int OscSendPort = 16004;
        public const int TslUmdBroadcastPort = 16005;
        public const int TslUmdMockServerSendPort = 16006;
        public const int UdpControlRoomExternalDiscoveryBroadcastPort = 16007;
        public const int UdpControlRoomInternalDiscoveryBroadcastPort = 16008;
        public const int UdpControlRoomInternalPluginDiscoveryPort = 16009;
        public const int UdpControlRoomGUIMeterDataPort = 16010;
        /// <summary>
        /// Taken as a base with UdpMidiNumPorts = 20, the span is 21928 through 21947.
        /// </summary>
        public const int UdpMidiPortBase = 21928;
        public const int UdpMidiNumPorts = 20;
        public const int DefaultFixedAudioServerIInformationPort = 11973;
    }

    public static class PanConstants
    {
        /// <summary>
        /// Left/right runs from -1 to 1 around Centre 0, while front/rear and bottom/top run from 0
        /// to 1. So 0 is centre on one axis but Front or Bottom on the others, and MidFrontRear is
        /// 0.5, not 0.
        /// </summary>
        public const double Left = -1.0;
        public const double Centre = 0.0;
        public const double Right = 1.0;
        public const double Front = 0.0;
        public const double Rear = 1.0;
        public const double MidFrontRear = 0.5;
        public const double Bottom = 0.0;
        public const double Top = 1.0;
        public const double MaxWidth = 100.0;
        public const double MaxDepth = 100.0;
        public const double MaxHeight = 100.0;
        public const double MaxDivergence = 100.0;
        public const double MinThetaAngle = -180.0;
        public const double MaxThetaAngle = 180.0;
        public const double CentreThetaAngle = 0.0;
        public const double MinThetaSpread = 0.0;
        public const double MaxThetaSpread = 360.0;
        public const double MinThetaWidth = -300.0;
        public const double MaxThetaWidth = 300.0;
    }

    public static class TileConstants
    {
        public const int NoTileId = 0;
    }
}
