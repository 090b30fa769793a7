/*
 * Base for test-mode assigner functions. Setting TestMode stores the new mode and then calls the
 * subclass's Init, so each mode change resets the test state. The static on/off LED arguments and
 * trace sources are shared by all subclasses. UpdateSoakColour sends an On status in the given
 * colour to the displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

using System.Diagnostics;

namespace PRIRORA.DeviceManagement
{
    public abstract class TileTestFunction : AssignerFunction
	{
        protected static readonly ValueEventArgs LedArgsOn = LedValueEventArgs.Create(LedStatus.On, LedColourType.White);
		protected static readonly ValueEventArgs LedArgsOff = LedValueEventArgs.Off;
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileTestFunction", SourceLevels.Warning);
		protected static readonly SeverityTraceSource s_testModeTrace = new SeverityTraceSource("TileTestFunction.TestMode", SourceLevels.Warning);

		protected TileTestFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
			ValueEventArgs initialValue = null)
			: base(name: name, regularity: regularity, regular: regular, index: index, displayAs: displayAs, initialValue: initialValue)
		{
		}

		private TileTestModeType m_testMode;

		public virtual TileTestModeType TestMode
		{
			get => m_testMode;
			set
			{
				m_testMode = value;
				// Init runs after the field is stored, so it already sees the new mode.
				Init();
			}
		}

		internal abstract void Init();

		public virtual void UpdateSoakColour(LedColourType colour)
		{
			SendToDisplays(LedValueEventArgs.Create(LedStatus.On, colour));
		}
    }
}
