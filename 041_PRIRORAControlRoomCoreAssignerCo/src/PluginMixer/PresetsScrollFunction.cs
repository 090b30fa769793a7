/*
 * Turns scroll-encoder input into scroll steps for the preset display list. Input passes each
 * nonzero delta from a ScrollValueEventArgs to the scroller given at construction.
 * CollatePrepareData makes sure the prepare data is of the scroll type before the base class
 * collates it.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public class PresetsScrollFunction : DisableableAssignerFunction
    {
        private readonly IPresetDisplayScroller m_displayScroller;


        public PresetsScrollFunction(FunctionId functionId, IPresetDisplayScroller scroller)
                : base(functionId, DisplayAs.ScrollerDeltaEncoder)
        {
            m_displayScroller = scroller;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var deltaEvent = e as ScrollValueEventArgs;
            if (deltaEvent != null && deltaEvent.ScrollValue != 0)
            {
                m_displayScroller.ScrollDisplayList(deltaEvent.ScrollValue);
            }
        }

        protected override void CollatePrepareData()
        {
            // Replaces prepare data of any other type and keeps an existing
            // ScrollPrepareEventArgs.
            if (!(PrepareData is ScrollPrepareEventArgs))
            {
                PrepareData = new ScrollPrepareEventArgs();
            }

            base.CollatePrepareData();
        }
    }
}
