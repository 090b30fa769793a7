/*
 * Wraps a command-interpreter Cmd named SelectBusComp, which raises the handler given to the
 * constructor with PerNativeBusCompPlugin regularity and a chosen regular. The regular comes from
 * the optional "regular" argument when it parses as an integer valid for that regularity.
 * Otherwise a console message is written and the regularity's minimum is used.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    public sealed class SelectBusCompCommand
    {
        private const string Name = "SelectBusComp";

        private readonly EventHandler<ValueEventArgs> m_busCompSelectedEventHandler;
        private readonly string m_help =
                $"Select a Bus Comp plugin FunctionGroup regular to swap into the Full Bus Comp slot (min: {AssignerRegularity.PerNativeBusCompPlugin.Min()}).";

        public SelectBusCompCommand(EventHandler<ValueEventArgs> busCompSelectedEventHandler)
        {
            m_busCompSelectedEventHandler = busCompSelectedEventHandler;

            Cmd = new Cmd(
                    Name,
                    m_help,
                    CommandCallback,
                    new OptionalArgument("regular", "The regular of the bus comp plugin to select")
                    );
        }

        public Cmd Cmd { get; }

        /// <summary>
        /// Every path ends in the event, so a missing, non-integer or out-of-range argument still
        /// selects the minimum regular rather than cancelling. For example, an out-of-range value
        /// prints the invalid-regular message and then raises with Min().
        /// </summary>
        private void CommandCallback(UserArgumentValues args)
        {
            var min = AssignerRegularity.PerNativeBusCompPlugin.Min();
            var regular = min;
            if (args.ArgumentIsPresent("regular"))
            {
                if (args.GetInt32ValueForArgument("regular", out var argRegular))
                {
                    if (AssignerRegularity.PerNativeBusCompPlugin.IsRegularValid(argRegular))
                    {
                        regular = argRegular;
                    }
                    else
                    {
                        Console.WriteLine($"Invalid regular, defaulting to PerNativeBusCompPlugin.Min() [{min}].");
                    }
                }
                else
                {
                    Console.WriteLine(
                            $"Invalid argument type for regular, defaulting to PerNativeBusCompPlugin.Min() [{min}]."
                            );
                }
            }
            else
            {
                Console.WriteLine("Regular not specified, defaulting to PerNativeBusCompPlugin.Min().");
            }

            var args2 = new RegularityRegularValueEventArgs(AssignerRegularity.PerNativeBusCompPlugin, regular);
            // With no handler given, the command only prints and raises nothing.
            m_busCompSelectedEventHandler?.Invoke(this, args2);
        }
    }
}
