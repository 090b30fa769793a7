/*
 * Adds a "DAWcontrol" command level to the terminal interpreter with two commands. SetPort checks
 * that the port is within the Port regularity range and then sets its DawType through the
 * configuration singleton. ShowFuncs prints the configured type of every port in that range.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	public class DawPortConfigurationTermCmds
	{
		public DawPortConfigurationTermCmds(DawPortConfigurationFunctions functions)
		{
			m_configurationFunctions = functions;
			AddCommands();
		}

		private void AddCommands()
		{
			CmdLevel daw = Interp.Instance.FindOrAddLevel("DAWcontrol");
			daw.AddCmd(
				new Cmd(
					"SetPort",
					"Set DAW port protocol",
					SetPortCmd,
					new MandatoryArgument(
						"portNumber",
						"1-based MIDI port number"),
					new MandatoryArgument(
						"DawType",
						"Daw Type")));
			daw.AddCmd(
				new Cmd(
					"ShowFuncs",
					"Show the status of all the port functions",
					ShowFuncsCmd));
		}

		private void SetPortCmd(UserArgumentValues args)
		{
			// The parse result is ignored; if parsing fails, the port keeps whatever value the
			// call wrote out, and that value is then checked against the range.
			args.GetInt32ValueForArgument("portNumber", out int port);

			if ( port < AssignerRegularityHelper.Min(AssignerRegularity.Port) || port > AssignerRegularityHelper.Max(AssignerRegularity.Port) )
			{
				Console.WriteLine($"Invalid MIDI port number {port}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.Port)}..{AssignerRegularityHelper.Max(AssignerRegularity.Port)}.");
				return;
			}
			
			// A type name that does not parse leaves the configuration unchanged, and no message
			// is printed.
			if ( args.GetEnumValueForArgument("DawType", out DawType dawType) )
			{
				m_configurationFunctions.ConfigurePort(
					port,
					dawType);
			}
		}
		
		private void ShowFuncsCmd()
		{
			// Ports with no configuration function are shown as NotUsed.
			foreach (int port in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Port))
			{
				Console.WriteLine($"Port {port} is configured to {m_configurationFunctions.GetPortConfigValueForPort(port)}");
			}
		}

		private readonly DawPortConfigurationFunctions m_configurationFunctions;
	}
}
