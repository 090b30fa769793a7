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

        // Names the later parts (001 to 041) use. Functions of this program are Here (ControlRoomCore
        // is one process, so its console control system is here too; 041 names its own functions
        // Global and Remote, and 025 LocalAssigner expects Here); the numbered names are new
        // locations that callers keep apart (019, 031 and 035 name the tile manager, tile
        // controller, core and NRS of the other product families).

        /// <summary> Path labels (035 PathLabelsMonitor). </summary>
        Path = 20,
        /// <summary> Tile controller of the other product families (019 TileAssignment). </summary>
        TileController = 21,
        /// <summary> Tile manager of the other product families (019 TileInfo). </summary>
        TileManager = 22,
        /// <summary> A function held by the client (037 TempestMeterSettingsControls). </summary>
        Client = 23,
        /// <summary> The core of the other product families (031). </summary>
        Core = 24,
        /// <summary> The NRS of the other product families (031). </summary>
        Nrs = 25,

        SingleLocalAssigner = Here,
        LocalServer = Here,
        LocalOnly = Here,
        Application = Here,
        ControlRoomCore = Here,
        ConsoleControlSystem = Here,
        ControlRoom = Here,
        AssignerFunction = Here,
        DestInternal = Here,
        AfterFunctionDisplay = Here,
        LayerOptionSelect = Here,
        Global = Here,
        Remote = Here,
        ScriptSystem = Here,
        CompactGroupDiscrete = Here,
        WavesPro = Here,
        Surface = Here,
        RotaryButton = Here,
        Local = Here,
        DSP = AudioServer,
        Network = AudioServer,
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

        // Names the later parts (001, 023, 025, 041) use. Middle, 025 NetworkControlId's default, is new.

        Middle = 11,
        AssignedGlobal = Here,
        Local = Here,
        Undefined = Unknown,
    }
}
