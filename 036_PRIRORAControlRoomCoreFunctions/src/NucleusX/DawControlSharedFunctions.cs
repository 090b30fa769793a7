using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	public static class DawControlSharedFunctions
	{
		public static void BuildFunctions()
		{
			// MIDI endpoint ids are only built on the DAW platform.
			if ( ProcessUtil.SoftwarePlatform != SoftwarePlatform.Daw )
			{
				// This function makes no sense in console.
				return;
			}
			
			// Add midi endpoint unique ID functions.
			foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MidiEndpoint))
			{
				// Each MIDI endpoint regular gets a source id and a destination id, both at index
				// 0.
				new MidiEndpointUniqueIdFunction("MidiEndpointId.Source", AssignerRegularity.MidiEndpoint, regular, 0);
				new MidiEndpointUniqueIdFunction("MidiEndpointId.Destination", AssignerRegularity.MidiEndpoint, regular, 0);
			}
		}
	}
}
