/*
 * Converts between decibel gain and a DAW's integer fader position by piecewise-linear
 * interpolation over two parallel tables picked by DAW type. The constructor fills a decibel list
 * and a position list whose entries match by index. DbToDawFaderPos maps through Map from the
 * decibel table to the position table and rounds, while DawFaderPosToDb maps the other way. Inputs
 * beyond either end of a table are clamped to its end values, and the tables must be ascending for
 * the segment search to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
	public class DawFaderGainLaw
	{
		private readonly IReadOnlyList<double> m_dawFaderPositionValues;
		private readonly IReadOnlyList<double> m_decibelValues;

		public DawFaderGainLaw(DawType dawType)
		{
			if (dawType.IsHuiProtocolBased())
			{
				HuiFaderGainMap.GetPriroraToHuiDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
			}
			else if (dawType.IsMcuProtocolBased())
			{
				switch (dawType)
				{
					case DawType.LogicPro:
						McuFaderGainMap.GetPriroraToLogicProDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					case DawType.Cubase:
						McuFaderGainMap.GetPriroraToCubaseDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					case DawType.StudioOne:
						McuFaderGainMap.GetPriroraToStudioOneDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					case DawType.AbletonLive:
						McuFaderGainMap.GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					case DawType.Luna:
						McuFaderGainMap.GetPriroraToLunaDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					case DawType.Pyramix:
						McuFaderGainMap.GetPriroraToPyramixDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
					default:
						McuFaderGainMap.GetPriroraToGenericMcuDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
						break;
				}
			}
			else
			{
				// Fills both tables before the assert, so the object stays usable if the assert
				// does not stop execution.
				HuiFaderGainMap.GetPriroraToHuiDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
				PriroraAssert.Fail("No known fader law for DawType " + dawType);
			}
		}

		/// <summary>
		/// With plusTwelveDb (the Cubase/Nuendo switch that sets 0dB to -12dB on Bus and Group
		/// faders) every decibel point of the type's own table is lowered by 12 dB, so the fader
		/// position that meant 0 dB means -12 dB.
		/// </summary>
		public DawFaderGainLaw(DawType dawType, bool plusTwelveDb) : this(dawType)
		{
			// Only the decibel table is replaced; the position table is untouched, so the curve
			// just shifts down.
			if (plusTwelveDb)
				m_decibelValues = m_decibelValues.Select(db => db - 12.0).ToList().AsReadOnly();
		}

		public double DawFaderPosToDb(int dawPos)
		{
			double restrictedVal;
			return Map(dawPos, m_dawFaderPositionValues, m_decibelValues, out restrictedVal);
		}

		public int DbToDawFaderPos(double dbs)
		{
			double restrictedVal;
			return DbToDawFaderPos(dbs, out restrictedVal);
		}

		/// <summary>
		/// Convert.ToInt32 rounds to nearest with ties to even, so 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public int DbToDawFaderPos(double dbs, out double dbsRestrictedToRange)
		{
			// we want the "rounded to closest" behaviour of Convert
			return Convert.ToInt32(Map(dbs, m_decibelValues, m_dawFaderPositionValues, out dbsRestrictedToRange));
		}

		private static double LinearInterpolation(
			double valueIn,
			double sourceRangeMin,
			double sourceRangeMax,
			double destRangeMin,
			double destRangeMax)
		{
			// Example: 5 in 0..10 mapped to 100..200 gives (100*5)/10+100 = 150.
			return
				(((destRangeMax - destRangeMin)*(valueIn - sourceRangeMin))
				 / (sourceRangeMax - sourceRangeMin))
				+ destRangeMin;
		}

		private static double Map(double val, IReadOnlyList<double> sourceValues, IReadOnlyList<double> destValues, out double restrictedVal)
		{
			double retDestVal;
			// With source {-60,-10,0} and dest {0,500,800}, the value -5 gets index 2 and
			// interpolates to 650; -70 gets index 0 and clamps to 0 with restrictedVal -60.
			int index = PositionInSequence(sourceValues, val);
			if (index == 0)
			{
				retDestVal = destValues[0];
				restrictedVal = sourceValues[0];
			}
			else if (index == destValues.Count)
			{
				retDestVal = destValues[destValues.Count - 1];
				restrictedVal = sourceValues[sourceValues.Count - 1];
			}
			else
			{
				double x1 = sourceValues[index - 1];
				double x2 = sourceValues[index];
				double y1 = destValues[index - 1];
				double y2 = destValues[index];
				retDestVal = LinearInterpolation(val, x1, x2, y1, y2);
				restrictedVal = val;
			}

			return retDestVal;
		}

		/// <summary>
		/// Returns the insert point for the value in the sequence of scale points such that it would remain sorted.
		/// </summary>
		private static int PositionInSequence(IReadOnlyList<double> scalePoints, double point)
		{
			for (int n = 0; n < scalePoints.Count; ++n)
			{
				double scalePoint = scalePoints[n];
				// The strict comparison sends a value equal to a point into the following segment,
				// and an exact match on the last point takes the clamp branch, which yields the
				// same end value.
				if (point < scalePoint)
				{
					return n;
				}
			}

			return scalePoints.Count;
		}
	}
}
