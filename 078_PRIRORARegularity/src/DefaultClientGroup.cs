using PRIRORA.NetworkTypes;

namespace PRIRORA.Regularity.Daw.DefaultClientGroup
{
    /// <summary>
    /// The regularity of the HUI channel mode's name/value scribbles: one to a DAW channel.
    /// </summary>
    public static class HuiChannelMode
    {
        public static AssignerRegularity Regularity => AssignerRegularity.PerDawChan;
    }

    /// <summary>
    /// The regularities of values redirected between DAW labels.
    /// </summary>
    public static class LabelRedirect
    {
        public static class VPotLeds
        {
            public static AssignerRegularity Regularity => AssignerRegularity.PerDawChan;
        }
    }
}

namespace PRIRORA.Regularity
{
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// The name/value scribbles' temporary text functions: one to a DAW channel.
    /// </summary>
    public static class NameValueShowingTempDisplayText
    {
        public static AssignerRegularity Regularity => AssignerRegularity.PerDawChan;
    }

    public static class NameValueHoldTempDisplayText
    {
        public static AssignerRegularity Regularity => AssignerRegularity.PerDawChan;
    }

    public static class NameValueHoldExtend
    {
        public static AssignerRegularity Regularity => AssignerRegularity.PerDawChan;
    }
}
