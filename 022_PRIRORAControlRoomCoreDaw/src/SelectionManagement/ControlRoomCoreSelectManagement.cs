namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    using System;

    /// <summary>
    /// Flags: RecordAndAuto is Record | Auto (2 | 4 = 6), so Normal, Record and Auto must stay
    /// distinct powers of two.
    /// </summary>
    [Flags]
    public enum SelectKeyId
    {
        None = 0,
        Normal = 1,
        Record = 2,
        Auto = 4,
        RecordAndAuto = 6
    }

    public enum SelectionMode
    {
        Normal,
        Record,
        Auto,
        Clear,  // Selects None
        All,
        Zero,
        AllZero // Does a Zero and an All together.
    }
}
