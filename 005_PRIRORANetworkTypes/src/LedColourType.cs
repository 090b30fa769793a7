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
    /// LedColour.GetDisplayColour falls back to the base colour for all of them. The surface
    /// palette names and the mode names from PathLed on have their own numbers.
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

        // Surface palette.
        PathLed = 15,
        JackLed = 16,
        LimeBright = 17,
        YellowGreen = 18,
        Plum = 19,
        YellowBright = 20,
        Turquoise = 21,
        Amber = 22,
        LightBlue = 23,
        BrightRed = 24,
        BrightBlue = 25,
        BrightPurple = 26,
        VeryLightRed = 27,
        VeryLightOrange = 28,
        VeryLightCyan = 29,
        YellowHigh = 30,
        GreenHigh = 31,
        StaticWhite = 32,
        WhiteBlinking = 33,
        m_dimWhite = 34,
        Dark = 35,
        Dim = 36,
        RedGreen = 37,
        RedButton = 38,
        RedSendsOnly = 39,
        GreenBackgroundText = 40,
        MonarchBlueBackgroundText = 41,
        InverseColour = 42,
        ForegroundMonoBiLedLed = 43,

        // How a function drives its LED colour.
        SimpleOnOff = 44,
        MomentaryPressProgressOnButton = 45,
        TwoColourTwoAssignmentsOffWhileHeld = 46,
        SingleColour = 48,
        FixedColour = 49,
        State = 50,
        Normal = 51,
        NoIndicator = 52,
        Mono = 53,
        Blank = 54,
        Hidden = 55,
        Scroll = 56,
        TopBottom = 57,

        // Colours named after what they show.
        Solo = 58,
        SoftKey = 59,
        Mic = 60,
        Cut = 61,
        DestRouting = 62,
        DawCommandAutomation = 63,
        VsySel = 64,
    }
}
