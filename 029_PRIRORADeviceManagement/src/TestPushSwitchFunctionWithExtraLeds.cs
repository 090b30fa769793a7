/*
 * Test-mode push switch that owns extra LEDs, each driven by its own TestPushSwitchFunction named
 * with a ".LED" suffix. It forwards test-mode, Init and soak-colour changes to each of them. Each
 * push advances a step counter that walks through the extra LEDs, then the base LED, then one idle
 * step, before wrapping.
 */
using System.Collections.Generic;

using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
	public class TestPushSwitchFunctionWithExtraLeds : TestPushSwitchFunction
	{
		private readonly List<TestPushSwitchFunction> m_extraLedFunctions = new List<TestPushSwitchFunction>();
		private readonly int m_numSteps;
		private int m_step;

		public TestPushSwitchFunctionWithExtraLeds(string name, AssignerRegularity regularity, int regular, int index, int numExtraLeds)
			: base(name, regularity, regular, index)
		{
			if (numExtraLeds < 1)
			{
				// Returning here leaves m_numSteps at 0 with no extras, so pushes alternate
				// between base LED on and off.
				return;
			}
			// We cycle through the base LED plus all the extras, and then turn all the LEDs off
			m_numSteps = numExtraLeds;
			for (int i = 1; i <= numExtraLeds; i++)
			{
				m_extraLedFunctions.Add(new TestPushSwitchFunction(name + ".LED" + i, regularity, regular, index));
			}
		}

		public override TileTestModeType TestMode
		{
			get => base.TestMode;
			set
			{
				base.TestMode = value;
				foreach (TestPushSwitchFunction curTileTestFunction in m_extraLedFunctions)
				{
					curTileTestFunction.TestMode = value;
				}
			}
		}

		internal override void Init()
		{
			m_step = 0;
			base.Init();
			foreach (TestPushSwitchFunction curTileTestFunction in m_extraLedFunctions)
			{
				curTileTestFunction.Init();
			}
		}

		protected internal override void Input(ValueEventArgs e)
		{
			// Only switch events are handled, and only Push advances the step.
			var args = e as SwitchValueEventArgs;
			if (args is null)
			{
				return;
			}
			if (args.SwitchValue == SwitchEventType.Push)
			{
				switch (TestMode)
				{
					case TileTestModeType.CheckMappedSwitchesToLeds:
					{
						// With two extras, steps 0 and 1 light LED1 and LED2, step 2 lights the
						// base, and step 3 turns everything off.
						if (m_step < m_numSteps) // Extra LEDs
						{
							SendArgs(false);
							for (int i = 0; i < m_extraLedFunctions.Count; i++)
							{
								m_extraLedFunctions[i].SendArgs(m_step == i);
							}
						}
						else // Last LED
						{
							SendArgs(m_step == m_numSteps);
							foreach (TestPushSwitchFunction curTileTestFunction in m_extraLedFunctions)
							{
								curTileTestFunction.SendArgs(false);
							}
						}

						break;
					}
					case TileTestModeType.CheckAllSwitches:
					{
						// Each push turns off one LED, extras first and then the base; the final
						// step sends nothing.
						if (m_step < m_numSteps) // Extra LEDs
						{
							m_extraLedFunctions[m_step].SendArgs(false);
						}
						else if (m_step == m_numSteps) // Last LED
						{
							SendArgs(false);
						}

						break;
					}
				}
				m_step++;
				// The cycle has m_numSteps + 2 pushes before the step wraps back to 0.
				if (m_step > m_numSteps + 1)
				{
					m_step = 0;
				}
			}
		}

		public override void UpdateSoakColour(LedColourType colour)
		{
			base.UpdateSoakColour(colour);
			foreach (TestPushSwitchFunction curTileTestFunction in m_extraLedFunctions)
			{
				curTileTestFunction.UpdateSoakColour(colour);
			}
		}
	}
}
