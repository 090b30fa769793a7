/*
 * Builds a terminal command that takes mandatory source and destination slot arguments. It checks
 * each one as a valid channel strip slot regular and calls the supplied action with both values
 * only when both pass.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public sealed class DragAndDropChannelStripCommand
    {
        public Cmd Cmd { get; }

        public DragAndDropChannelStripCommand(string commandNamePostfix, Action<int, int> dragAndDropAction)
        {
            m_dragAndDropAction = dragAndDropAction;
            // The command name is "DragAndDrop" with the caller's postfix appended, so different
            // postfixes produce different command names.
            Cmd = new Cmd(Name + commandNamePostfix, Help, CommandCallback,
                new MandatoryArgument("sourceSlot", "The source slot of the drag and drop operation"),
                new MandatoryArgument("destSlot", "The destination slot of the drag and drop operation"));
        }

        private void CommandCallback(UserArgumentValues args)
        {
            bool bValidSource = false;
            bool bValidDest = false;

            // The flag stays false both when the argument cannot be read as an int and when it is
            // outside the channel strip slot range.
            if (args.GetInt32ValueForArgument("sourceSlot", out int sourceSlotRegular))
            {
                if (AssignerRegularityHelper.IsRegularValid(AssignerRegularity.PerPluginMixerChannelStripSlot, sourceSlotRegular))
                {
                    bValidSource = true;
                }
            }

            if (args.GetInt32ValueForArgument("destSlot", out int destSlotRegular))
            {
                if (AssignerRegularityHelper.IsRegularValid(AssignerRegularity.PerPluginMixerChannelStripSlot, destSlotRegular))
                {
                    bValidDest = true;
                }
            }

            // If either slot fails the check, the action is never called, and only a console
            // message reports the problem.
            if (bValidSource && bValidDest)
            {
                Console.WriteLine($"Calling DragAndDropSlot view model with source {sourceSlotRegular} and dest {destSlotRegular}");
                m_dragAndDropAction(sourceSlotRegular, destSlotRegular);
            }
            else
            {
                Console.WriteLine("Source and/or destination slot invalid.");
            }
        }

        private const string Name = "DragAndDrop";
        private const string Help = "Perform a drag and drop channel operation.";

        private readonly Action<int, int> m_dragAndDropAction;
    }
}
