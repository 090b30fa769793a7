using System;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// This is a small class that allows us to broadcast the prirora12 meter values to the GUI via udp
    /// </summary>
    class Prirora12GuiMeterForwarding : UsbAudioDeviceGuiMeterForwarding
    {
        /// <summary>
        /// Lazy gives a single instance that is created on first use and is thread safe by default.
        /// </summary>
        public static Prirora12GuiMeterForwarding Instance => s_lazy.Value;

        //This should only be called by deviceInit - this could have been inited already from metering init - dont panic
        public void InitForwarding()
        {
            //Init the forwarding udp meter timer by calling base method
            InitGuiMeterForwarding(GuiMeterGroup.GMG_Prirora12UsbAudioDevice, new []{0});
        }
        /// <summary>
        /// The instance is created on the first read of Instance, not when the type loads.
        /// </summary>
        static readonly Lazy<Prirora12GuiMeterForwarding> s_lazy = new Lazy<Prirora12GuiMeterForwarding>(() => new Prirora12GuiMeterForwarding());
            
    }
}
