namespace PRIRORA.ControlRoomCore.DspComms
{
    public enum Prirora12BusOutputMode : ushort
    {
        STEREO = 0,
        BALANCED_MONO,
        UNBALANCED_MONO
    }

    public enum Prirora12ClockSource : ushort
    {
        INTERNAL = 0,
        ADAT
    }

    public static class Prirora12Constants
    {
        /// <summary>
        /// The unit number, meter table number and meter count describe a fixed layout that the
        /// meter code relies on.
        /// </summary>
        public const int Prirora12UnitNumber = 1;
        /// <summary>
        /// Minimum and maximum are both 1, so only DSP firmware with major version 1 is accepted.
        /// </summary>
        public const int Prirora12MinSupportedDspMajorVersion = 1;
        public const int Prirora12MaxSupportedDspMajorVersion = 1;
        public const int Prirora12NumberOfMetersInTable = 29;
        public const int Prirora12MeterTableNumber = 1;
    }

    /// <summary>
    /// Members are numbered implicitly from UNKNOWN = 0, so adding one anywhere but the end shifts
    /// every later coefficient number.
    /// </summary>
    public enum Prirora12DspCoefficients : ushort
    {
        UNKNOWN = 0,

        MIXER_CROSSPOINT_TABLE,

        OUTPUT_BUS_MONO,
        OUTPUT_BUS_DIM_LEVEL,
        OUTPUT_BUSSES_CUT,
        OUTPUT_BUS_ALT_SPK_ENABLE,
        OUTPUT_BUS_ALT_TRIM_LEVEL,
        OUTPUT_BUSES_FOLLOW_1_2,
        TALKBACK_LEVEL,
        OUTPUT_BUS_LEVEL,
        BUS_OUTPUT_MODE,

        LOOPBACK_SOURCE,

        USER_BUTTON_FUNCTION,

        // Values - 0 or 1, cast to boolean
        STEREO_LINK_CHANNELS,
        /// <summary>
        /// Like STEREO_LINK_CHANNELS above, these two hold 0 or 1 and are read as booleans.
        /// </summary>
        DISABLE_MIXER,
        TILE_TEST_MODE,

        HEADPHONES_GAIN_MODE,

        // For debugging purposes only
        POWER_RAIL_CONTROL,
        PHANTOM_POWER_TRIP,

        // Brownout test control mode:
        // 0 = Brownout Detection Enabled.
        // 1 = Brownout Detection Disabled.
        // 2 = Brownout Forced.
        // 3 = Brownout Forced and Detection Disabled.
        BROWNOUT_TEST,

        // Used by 032: the coefficients of Prirora12DspCoefficientNumber's index table that name
        // none of the above (another version's set); nothing drives them yet.
        SYSTEM_SELECT = 20,
        MONITOR_SELECT = 21,
        PLAYBACK_LEVEL_TRIM = 22,
        FOLDDOWN = 23,
        OUTPUT_LEVEL_TRIM_KEY_FUNCTIONS = 24,
        CLOCK_SOURCE = 25,
        CUT_KEY_FUNCTION = 26,
        BLIND_BOX_MODES = 27,
        MAIN_MIX_TYPE = 28,
        DUAL_MIX_ASSIGN = 29,
        TALK_PRIRORA_12_FUNCTIONS = 30,
        MULTI_KEY_FUNCTIONS = 31,
        KEY_FUNCTIONS_MASK = 32,
        HEPHONE_LEVEL = 33
    }

    /// <summary>
    /// Implicit numbering from 0; each member's value is the parameter number sent on the wire and
    /// the key in the parameter tables.
    /// </summary>
    public enum Prirora12DspParameters : ushort
    {
        UNKNOWN = 0,

        INPUT_PHANTOM_POWER,
        INPUT_HPF,
        INPUT_LINE_INPUT,

        OUTPUT_BUS_PHASE_L,
        OUTPUT_BUS_MONO,
        OUTPUT_BUS_DIM,
        OUTPUT_BUS_CUT,
        OUTPUT_BUS_ALT,
        OUTPUT_BUS_TALKBACK_ENABLE,

        /// <summary>
        /// Sent as a linear gain parameter and read back as one, so it must not be encoded as
        /// an integer.
        /// </summary>
        OUTPUT_LEVEL, // This is a double and should be sent as such to the DSP - the module does the conversion afterwards.

        INPUT_INSTRUMENT_INPUT,

        SAMPLE_RATE,

        CLOCK_SELECTION,

        CLOCK_VALID
    }

    public enum Prirora12HeadphoneGainMode : ushort
    {
        STANDARD = 0,
        HIGH_SENSITIVITY,
        HIGH_IMPEDANCE
    }

    /// <summary>
    /// OFF is 0; the rest pair playback or output bus channels two at a time, and their order fixes
    /// the number sent.
    /// </summary>
    public enum Prirora12LoopbackSource : ushort
    {
        OFF = 0,
        PLAYBACK_1_2,
        PLAYBACK_3_4,
        PLAYBACK_5_6,
        PLAYBACK_7_8,
        OUTPUT_BUS_1_2,
        OUTPUT_BUS_3_4,
        OUTPUT_BUS_5_6,
        OUTPUT_BUS_7_8
    }

    public enum Prirora12UserButtonFunctionSelection : ushort
    {
        DIM = 0,
        CUT,
        MONO,
        PHASE_L,
        ALT,
        TALK,
        PRIRORA12
    }
}
