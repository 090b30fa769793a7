using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Where an Assigner is to be used, has to agree with protobuf on the wire and with database values.
    /// These must not be renumbered so that Data is persistent
    /// </summary>
    public enum AssignerFunctionLocation
    {
        /// <summary>
        /// Not Set
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Required for Setup and Start Processing
        /// </summary>
        Here = 1,

        /// <summary>
        /// Audio Server
        /// </summary>
        AudioServer = 2,

        /// <summary>
        /// Preview Server
        /// </summary>
        PreviewServer = 3,

        /// <summary>
        /// Current Server
        /// </summary>
        CurrentServer = 4,

        /// <summary>
        /// Front Panel
        /// </summary>
        FrontPanel = 5,

        /// <summary>
        /// Surface
        /// </summary>
        ControlSurface = 6,

        /// <summary>
        /// Overview Screen
        /// </summary>
        OverviewScreen = 7,

        /// <summary>
        /// Small Screen
        /// </summary>
        SmallScreen = 8,

        /// <summary>
        /// Meter Bridge
        /// </summary>
        MeterBridge = 9,

        /// <summary>
        /// Tablet Bridge
        /// </summary>
        TabletBridge = 10,

        /// <summary>
        /// Used to matrix direct to the Ducati and must not be Reassigned
        /// </summary>
        DscopeManager = 11,

        /// <summary>
        /// Channel View 1
        /// Required by Channel View Applications
        /// </summary>
        ChannelView1 = 12,

        /// <summary>
        /// Channel View 2
        /// Required by Channel View Applications
        /// </summary>
        ChannelView2 = 13,

        /// <summary>
        /// Numbers are fixed and must match protobuf and database values; never renumber.
        /// </summary>
        SetupMenu = 14,

        EffectsMenu = 15,

        AutomationMenu = 16,

        /// <summary>
        /// Adding a value means taking the next unused number.
        /// </summary>
        UseFunctionAtControlLocation = 17,
        // Used by 025, 035
        LocalServer = Here,
        Global = 18,
        Remote = 19,
        Path = 20,
        // Used by 019
        TileController = 21,
        TileManager = 22,
        // Used by 037: a function held by the client.
        Client = 23,
        // Used by 031: ControlRoomCore is one process, so its own functions and those of its
        // console control system are all here.
        ControlRoomCore = Here,
        ConsoleControlSystem = Here,
        // The core and the NRS of the other product families.
        Core = 24,
        Nrs = 25,
        // Used by 022: functions held by this process's own assigner.
        SingleLocalAssigner = Here,
        RotaryButton = Here,
        Surface = Here,
    }

    /// <summary>
    /// Where a Function is to be Controlled from, Has to agree with protobuf on the wire and with database values.
    /// These must not be renumbered so that Data is persistent
    /// </summary>
    public enum AssignerControlLocation
    {
        /// <summary>
        /// Not Set
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Numbers differ from AssignerFunctionLocation for the same names, so values must not be
        /// cast between the two enums.
        /// </summary>
        Here = 1,

        AudioServer = 2,

        /// <summary>
        /// Front Panel
        /// </summary>
        FrontPanel = 3,

        /// <summary>
        /// Overview Screen
        /// </summary>
        OverviewScreen = 4,

        /// <summary>
        /// Surface
        /// </summary>
        ControlSurface = 5,

        /// <summary>
        /// Channel View 1
        /// Required by Channel View Applications
        /// </summary>
        ChannelView1 = 6,

        /// <summary>
        /// Channel View 2
        /// Required by Channel View Applications
        /// </summary>
        ChannelView2 = 7,

        /// <summary>
        /// Here SetupMenu is followed by AutomationMenu, then EffectsMenu, which is not the order
        /// used in AssignerFunctionLocation.
        /// </summary>
        SetupMenu = 8,

        AutomationMenu = 9,

        EffectsMenu = 10,
        // Used by 025, 035
        Middle = 11,
    }
}
