/*
 * An integer function holding a MIDI endpoint's unique ID. It starts at 0, accepts the full int
 * range, is shown on a knob as a string with the legend "EUID", and is kept in console storage
 * without grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	public class MidiEndpointUniqueIdFunction : IntRealGenericFunction
	{
		public MidiEndpointUniqueIdFunction(string name, AssignerRegularity regularity, int regular, int index) :
			base(
				new RealValueEventArgs(0),
				int.MinValue,
				int.MaxValue,
				double.NaN,
				double.NaN)
		{
			SetFunctions(
				new KnobGenericAssignerFunction(
					new FunctionId(
						name,
						regularity,
						regular,
						index),
					DisplayAs.IsString,
					new[] { "EUID" }, 
					this),
				new ConsoleStorageGenericStorage(
					this),
				new NoGenericGrouping(this));
		}

		/// <summary>
		/// Nothing is sent to hardware; the value is only stored and read back.
		/// </summary>
		protected override void UpdateHardware()
		{
		}
	}
}
