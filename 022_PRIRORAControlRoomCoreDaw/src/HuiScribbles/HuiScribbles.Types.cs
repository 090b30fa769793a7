/*
 * Declares the shared types for scribble-strip labelling: numbered function types, an interface
 * that delivers label text to a receiver keyed by an int, the destinations a label can go to, and
 * select-assign modes with long and short display text. These types hold no logic; behaviour lives
 * with their implementers and users.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Each member has an explicit value, so the numbers stay fixed even if members are reordered.
    /// </summary>
    public enum HuiFunctionType
    {
        SendA = 0,
        SendB = 1,
        SendC = 2,
        SendD = 3,
        SendE = 4,
        Monitor = 5,
        AutoMode = 6,
        Groups = 7,
        Alt = 8,
        SendMute = 9,
        ChanAuto = 10,
    }

    public interface IHandlesScribbbleLabels
    {
        IReadOnlyList<int> LabelRegulars { get; }

        void HandleScribbleLabel(int regular, string text);
    }

    /// <summary>
    /// ExternalInputNamePrimary has the same value as NameValue, so the two compare equal and
    /// cannot both be case labels in one switch.
    /// </summary>
    public enum LabelDestination
    {
        TrackName,
        NameValue,
        TempNameValue,
        AutoModeName,
        /// <summary>
        /// Another version's name for the destination flip labels go to.
        /// </summary>
        ExternalInputNamePrimary = NameValue,
    }

    /// <summary>
    /// Values are implicit from 0 in declaration order, so inserting a member shifts every later
    /// value; each short description is at most five characters.
    /// </summary>
    public enum SelectAssignMode
    {
        [Description("Blank"), ShortDescription("BLNK")]
        Blank,

        [Description("Pan"), ShortDescription("PAN")]
        Pan,

        [Description("Pan R"), ShortDescription("PANR")]
        PanR,

        [Description("Send A"), ShortDescription("SND A")]
        SendA,

        [Description("Send B"), ShortDescription("SND B")]
        SendB,

        [Description("Send C"), ShortDescription("SND C")]
        SendC,

        [Description("Send D"), ShortDescription("SND D")]
        SendD,

        [Description("Send E"), ShortDescription("SND E")]
        SendE,

        [Description("Flip"), ShortDescription("FLIP")]
        Flip,

        [Description("Default"), ShortDescription("DFLT")]
        Default,

        [Description("Assign"), ShortDescription("ASGN")]
        Assign,

        [Description("Input"), ShortDescription("IN")]
        Input,

        [Description("Output"), ShortDescription("OUT")]
        Output,
    }
}
