using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Our possible automation modes. Required to compare between binary and enums.
    /// </summary>
    public enum AutomationMode
    {
        /// <summary>
        /// An undefined value
        /// XML file might have errors in it, and return an Invalid mode value
        /// </summary>
        [Description("Invalid")]
        Invalid = 0,

        /// <summary>
        /// When a variance is detected, load the new showfile
        /// </summary>
        [Description("Mix End")]
        MixEnd = 1,

        /// <summary>
        /// This snaps the controls to the current values.
        /// </summary>
        [Description("Snap")]
        Snap = 2,

        /// <summary>
        /// This sets the surface back to its original position.
        /// </summary>
        [Description("Rollback")]
        Rollback = 3,

        /// <summary>
        /// Writes the current surface controls to the new showfile to maintain the console state.
        /// </summary>
        [Description("Mix Fill")]
        MixFill = 4,

        /// <summary>
        /// Selected Auto Sections to write during a section recall request
        /// </summary>
        [Description("Section Fill")]
        SectionFill = 5,

        /// <summary>
        /// This loads the safe file and does not send any variances to the console.
        /// </summary>
        [Description("Safe")]
        Safe = 6,
    }
}
