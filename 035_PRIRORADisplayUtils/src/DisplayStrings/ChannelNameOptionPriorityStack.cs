/*
 * Picks the display name for a channel by trying each switched-on ChannelNameOption in
 * ChannelNameOptionHelper.PriorityOrder order and keeping the first non-empty name from the event
 * args. A static callback, registered once through RegisterOptionsSwitchedOnDelegate, decides
 * which options are on. Each lookup builds a fresh stack from those options and pops them highest
 * priority first.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class ChannelNameOptionPriorityStack
    {
        /// <summary>
        /// Shared by every lookup, so it has to be registered before
        /// GetChannelNameOptionDerivedString runs, since GetOptionsSwitchedOn invokes it for each
        /// option without a check.
        /// </summary>
        private static GetOptionSwitchedOnDelegate s_getOptionsSwitchedOnDelegate;

        public delegate bool GetOptionSwitchedOnDelegate(ChannelNameOption option);

        public static void RegisterOptionsSwitchedOnDelegate(GetOptionSwitchedOnDelegate getOptionSwitchedOnDelegate)
        {
            s_getOptionsSwitchedOnDelegate = getOptionSwitchedOnDelegate;
        }

        private readonly Stack<ChannelNameOption> m_stack = new Stack<ChannelNameOption>();

        private ChannelNameOptionPriorityStack(ICollection<ChannelNameOption> channelNameOptions)
        {
            PriroraAssert.Assert(channelNameOptions != null);

            // Default should have been very first added so this should be guaranteed.
            PriroraAssert.Assert(channelNameOptions.Contains(ChannelNameOption.PathNumber));

            // Add options in reverse priority order so that first to be popped is highest priority.
            for (int i = ChannelNameOptionHelper.PriorityOrder.Length - 1; i >= 0; --i)
            {
                if (channelNameOptions.Contains(ChannelNameOptionHelper.PriorityOrder[i]))
                {
                    m_stack.Push(ChannelNameOptionHelper.PriorityOrder[i]);
                }
            }
        }

        /// <summary>
        /// Null signals an exhausted stack and ends the caller's loop.
        /// </summary>
        private ChannelNameOption? PopOption()
        {
            ChannelNameOption? option = null;
            if (m_stack.Count > 0)
            {
                option = m_stack.Pop();
            }
            return option;
        }

        public static string GetChannelNameOptionDerivedString(ChannelNameOptionDisplayValueEventArgs channelNameArgs)
        {
            string instanceDisplayString = string.Empty;
            ICollection<ChannelNameOption> channelNameOptions = GetOptionsSwitchedOn();
            if (channelNameOptions != null)
            {
                ChannelNameOptionPriorityStack stack = new ChannelNameOptionPriorityStack(channelNameOptions);
                // Stops at the first option whose name is neither null nor empty. If every option
                // yields nothing, the last GetName result is returned, and the empty string is
                // returned when no option is on.
                while (true)
                {
                    ChannelNameOption? option = stack.PopOption();
                    if (option == null)
                        break;
                    instanceDisplayString = channelNameArgs.GetName(option.Value);
                    if (!string.IsNullOrEmpty(instanceDisplayString))
                        break;
                }
            }
            return instanceDisplayString;
        }

        /// <summary>
        /// The first option should always be the default if there are any other options; otherwise no options.
        /// </summary>
        /// <returns>The options that are active, or null if there are none.</returns>
        private static ICollection<ChannelNameOption> GetOptionsSwitchedOn()
        {
            HashSet<ChannelNameOption> channelNameOptions = new HashSet<ChannelNameOption>();

            foreach (ChannelNameOption channelNameOption in ChannelNameOptionHelper.PriorityOrder)
            {
                if (s_getOptionsSwitchedOnDelegate.Invoke(channelNameOption))
                    channelNameOptions.Add(channelNameOption);
            }

            // Returning null rather than an empty set lets the caller skip building a stack.
            if (channelNameOptions.Count > 0)
            {
                return channelNameOptions;
            }
            return null;
        }
    }
}
