/*
 * Registers a "DAW" command level with two commands that read and change the ports of the given
 * DawControlManager. Ports prints one line per DAW control port, showing its DAW type, a master
 * marker and whether a protocol runs. PortType checks its arguments in order and hands them to
 * SetPortDawType.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner
{
    /// <summary>
    /// Terminal commands at the DAW level: list the DAW control ports and set a port's DAW type.
    /// </summary>
    public class DawControlManagerTermCommands
    {
        private readonly DawControlManager m_dawControlManager;

        public DawControlManagerTermCommands(DawControlManager dawControlManager)
        {
            m_dawControlManager = dawControlManager;

            CmdLevel level = Interp.Instance.FindOrAddLevel("DAW", "DAW control diagnostics");
            level.AddCmd(new Cmd("Ports", "Show the DAW type of each DAW control port", ShowPortsCmd));
            level.AddCmd(new Cmd("PortType", "<port> <dawType> [handshaking] Run a DAW type's protocol on a port", PortTypeCmd,
                new MandatoryArgument("port", "DAW control port number"),
                new MandatoryArgument("dawType", "DAW type (Generic for none)"),
                new OptionalArgument("handshaking", "true to handshake with the DAW (the default)")));
        }

        private void ShowPortsCmd()
        {
            foreach (int portNum in AssignerRegularity.PerDawControlMidiPort.AllRegulars())
            {
                // {0,2} pads the port number to two characters, so port 3 prints as "Port  3: "
                // followed by its type.
                Console.WriteLine("Port {0,2}: {1}{2}{3}", portNum, m_dawControlManager.GetPortDawType(portNum),
                    m_dawControlManager.GetIsMasterPort(portNum) ? " (master)" : string.Empty,
                    m_dawControlManager.GetDawControlInterface(portNum) == null ? " - no protocol" : string.Empty);
            }
        }

        private void PortTypeCmd(UserArgumentValues args)
        {
            // Checking here rejects a number with no port before SetPortDawType is called, which
            // would otherwise only trace an error.
            if (!args.GetInt32ValueForArgument("port", out int portNum) || !m_dawControlManager.IsValidPortNumber(portNum))
            {
                Console.WriteLine("Bad port number.");
                return;
            }
            if (!args.GetEnumValueForArgument("dawType", out DawType dawType))
            {
                Console.WriteLine("Bad DAW type.");
                return;
            }
            // Handshaking stays true when the argument is absent; a value that is present but not
            // a bool ends the command with nothing changed.
            bool useHandshaking = true;
            if (args.ArgumentIsPresent("handshaking") && !args.GetBoolValueForArgument("handshaking", out useHandshaking))
            {
                Console.WriteLine("Bad handshaking value.");
                return;
            }

            // This disposes and rebuilds the port's protocol even when the type is unchanged;
            // Generic leaves the port carrying plain MIDI.
            m_dawControlManager.SetPortDawType(portNum, dawType, useHandshaking);
        }
    }
}
