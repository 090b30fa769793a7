/*
 * Exposes a ShowBusCompSlot console command bound to one bus comp slot function group. Invoking it
 * prints the slot's regular number, its first control group id, its own id and its swap point
 * names, then one line per contained function group id. Any user arguments are ignored.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    using System;
    using System.Linq;
    using PRIRORA.AssignerGroups;
    using PRIRORA.CmdInterp;

    public sealed class ShowBusCompSlotGroupCommand
    {
        private const string Name = "ShowBusCompSlot";
        private const string Help = "Show details of the bus comp slot group.";
        private readonly FunctionGroup m_busCompSlotFunctionGroup;

        public delegate void Callback();

        public ShowBusCompSlotGroupCommand(FunctionGroup busCompSlotFunctionGroup)
        {
            m_busCompSlotFunctionGroup = busCompSlotFunctionGroup;
            Cmd = new Cmd(Name, Help, CommandCallback);
        }

        public Cmd Cmd { get; }

        private void CommandCallback(UserArgumentValues args)
        {
            // Only the first control group is reported; with none, an error text stands in for its
            // id.
            var assignerBusCompSlotFunctionGroup = m_busCompSlotFunctionGroup.GetControlGroups().FirstOrDefault();
            string id = assignerBusCompSlotFunctionGroup == null ? "Error: No ControlGroup Assigned!" : assignerBusCompSlotFunctionGroup.Id.ToShortString();

            var slotNumber = m_busCompSlotFunctionGroup.Id.Regular;
            Console.WriteLine($"Slot Number {slotNumber} [{id}] => [{m_busCompSlotFunctionGroup.Id.ToShortString()}] (Swap points: \"{string.Join(", ", m_busCompSlotFunctionGroup.GetSwapPoints().Keys)}\")");
            Console.WriteLine("Plugin FunctionGroups:");
            foreach (var function in m_busCompSlotFunctionGroup.GetContainedFunctionGroupIds())
            {
                // A null id prints as empty brackets, since the null-conditional yields null and
                // concatenation treats null as empty.
                Console.WriteLine("\t[" + function?.ToShortString() + "]");
            }
        }
    }
}
