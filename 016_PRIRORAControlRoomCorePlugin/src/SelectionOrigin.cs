/*
 * Where a selection came from: strip controls, DAW plugin or assigner.
 */
namespace PRIRORA.ControlRoomCore.Plugin
{
    public enum SelectionOrigin
    {
        StripControls,
        DawPlugin,
        Assigner,
    }
}
