/*
 * Declares a way to scroll a preset display list by an integer amount.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public interface IPresetDisplayScroller
    {
        void ScrollDisplayList(int scrollAmount); 
    }
}
