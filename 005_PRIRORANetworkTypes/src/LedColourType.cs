namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Colour of a front panel LED or display element. The values travel in assigner messages, so
    /// existing numbers must never change.
    /// </summary>
    /// <remarks>
    /// 0 to 13 are the tile palette, in the order of the colour tables that index by value
    /// (RgbLedColours, LedColourTypeHelper.ToRgb565); NumDefined is their count. None (0) means
    /// "no colour of its own", so Off, NotSet and the other "no colour" names share it and
    /// LedColour.GetDisplayColour falls back to the base colour for all of them. Every other name
    /// (another version's palette, or a role or mode) is another name of one of the 14.
    /// </remarks>
    public enum LedColourType
    {
        None = 0,
        White = 1,
        Red = 2,
        Green = 3,
        Blue = 4,
        Cyan = 5,
        Magenta = 6,
        Yellow = 7,
        Orange = 8,
        Purple = 9,
        Lime = 10,
        Pink = 11,
        SkyBlue = 12,
        Black = 13,
        NumDefined = 14,

        // Other names of the palette values above.
        Off = None,
        NotSet = None,
        Default = None,
        Unused = None,
        Unlit = None,
        LedOff = None,
        LedColourTypeOff = None,
        Colour0 = None,
        // The switch's base colour decides (029 LedAssignerOutputHandler shows it as the base colour,
        // and red where the base colour is SwitchControlled too).
        SwitchControlled = None,
        LedRed = Red,
        Grn = Green,
        YELLOW = Yellow,
        BrightGreen = Lime,
        DarkGreen = Black,

        // Surface palette names: the palette colour each names or is nearest to.
        LimeBright = Lime,
        YellowGreen = Lime,
        Plum = Magenta,
        YellowBright = Yellow,
        Turquoise = Cyan,
        Amber = Orange,
        LightBlue = SkyBlue,
        BrightRed = Red,
        BrightBlue = Blue,
        BrightPurple = Purple,
        VeryLightRed = Pink,
        VeryLightOrange = Orange,
        VeryLightCyan = Cyan,
        YellowHigh = Yellow,
        GreenHigh = Green,
        StaticWhite = White,
        WhiteBlinking = White,
        m_dimWhite = White,
        Dark = Black,
        RedGreen = Yellow,
        RedButton = Red,
        RedSendsOnly = Red,
        GreenBackgroundText = Green,
        MonarchBlueBackgroundText = Blue,
        // Nothing shown (the unlit part of a bar, the off phase of a blink).
        Blank = Black,
        Hidden = Black,

        // Roles: the colour 018 ControlRoomColours gives the role (035 ColourConstants calls 018's
        // DAW transport colour PathLed, its mute and record colours JackLed, phantom power JackLed).
        PathLed = Yellow,           // DawTransportColour
        JackLed = Red,              // DawMuteColour, DawRecColour
        Mic = JackLed,              // phantom power
        Solo = Yellow,              // DawSoloColour
        Cut = White,                // DawCutColour
        VsySel = Red,               // the DAW Mute: DawMuteColour
        DestRouting = Red,          // a bus routing mute: MuteColour
        DawCommandAutomation = Green, // AutoOff: AutomationOffColour
        SoftKey = None,             // DefaultSoftKeyColour

        // Roles and modes the first commit gives no colour: White, so that a lit LED shows.
        Dim = White,
        InverseColour = White,
        ForegroundMonoBiLedLed = White,
        SimpleOnOff = White,
        MomentaryPressProgressOnButton = White,
        TwoColourTwoAssignmentsOffWhileHeld = White,
        SingleColour = White,
        FixedColour = White,
        State = White,
        Normal = White,
        NoIndicator = White,
        Mono = White,
        Scroll = White,
        TopBottom = White,
    }
}
