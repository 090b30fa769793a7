using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.ScribbleLocations
{
    /// <summary>
    /// Five keys that open insert slots 1 to 5 of the selected track in the plugin editor of a
    /// port; each is lit while its slot is the one being edited.
    /// </summary>
    public class PluginSlotAccessFunctions
    {
        private const int NumPluginSlots = 5;

        public PluginSlotAccessFunctions(int port, PluginEditorFunctions pluginEditorFunctions, LedColourType baseColour)
        {
            for (int slot = 1; slot <= NumPluginSlots; slot++)
            {
                int slotToOpen = slot;
                var function = new EventSwitchAssignerFunction($"PluginEditorSlot{slot}", AssignerRegularity.PerDawControlMidiPort, port, 0,
                    new[] { $"Slot {slot}", $"Plugin Slot {slot}" },
                    args =>
                    {
                        if (args.SwitchValue == SwitchEventType.Press)
                        {
                            pluginEditorFunctions.SlotAccess.RequestSetNewSlot(slotToOpen);
                        }
                    },
                    baseColour: baseColour);

                pluginEditorFunctions.ScribbleProcessor.CurrentActiveInsertSlotChanged += (sender, e) =>
                    function.SendToDisplays(pluginEditorFunctions.ScribbleProcessor.CurrentActiveInsertSlot == slotToOpen ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }
    }
}
