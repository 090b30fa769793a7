using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SimpleControlProtocol.Utils
{
	/// <summary>
	/// Utility functions to get the Digital Signal Processor (DSP) indices for a given regularity and number.
	/// Mainly for use in subsystems which use AssignerRegularities and Regulars to define displayed control numbers.
	/// </summary>
	public static class DspIndexMapUtils
	{
		/// <summary>
		/// Maps a regular to a run of consecutive DSP indices. Example: offset 10, scaling 2.0, min
		/// 1, regular 4, no wrap gives 10 + round(3 * 2.0) = 16; with 3 indices per regular that is
		/// 16, 17, 18.
		/// </summary>
		public static void GetDefaultDspIndices(AssignerRegularity regularity,
			int regular,
			int instanceNumber,
			out IReadOnlyList<ushort> indices,
			Dictionary<AssignerRegularity, int> regularityFirstIndex,
			Dictionary<AssignerRegularity, double> regularToIndexScaling,
			Dictionary<AssignerRegularity, int> numIndicesPerRegular,
			Dictionary<AssignerRegularity, int> wrapRegularInterval = null)
		{
			var regularityIndexOffset = regularityFirstIndex.TryGetValueOrDefault(regularity, 0);
			var regToIndexScaling = regularToIndexScaling.TryGetValueOrDefault(regularity, 1.0);
			var minRegular = regularity.Min();
			// A missing wrap map or a missing entry both give 0, which turns wrapping off.
			var wrapInterval = wrapRegularInterval?.TryGetValueOrDefault(regularity, 0) ?? 0;
			var wrappedRegular = regular - minRegular;
			if (wrapInterval > 0)
			{
				// With interval 4, regulars min+1 and min+5 land on the same indices, so repeated
				// banks of controls share a block.
				wrappedRegular %= wrapInterval;
			}
			// Convert.ToUInt16 throws OverflowException when the sum is negative or above 65535,
			// for example a regular below the minimum with no wrap.
			var firstIndex = Convert.ToUInt16(regularityIndexOffset + Math.Round(wrappedRegular * regToIndexScaling));
			var numIndices = numIndicesPerRegular.TryGetValueOrDefault(regularity, 1);
			if (instanceNumber != 0)
			{
				// we only support this for subsystems which use one index per regular.
				PriroraAssert.Assert(numIndices <= 1);
				// An instance number shifts the single index along; the ushort addition wraps
				// silently past 65535.
				firstIndex += (ushort)instanceNumber;
			}

			// With zero or negative indices per regular, the array is empty or creating it throws.
			var returnIndices = new ushort[numIndices];
			ushort currentIndex = firstIndex;
			for (var i = 0; i < numIndices; i++)
			{
				returnIndices[i] = currentIndex;
				++currentIndex;
			}

			indices = returnIndices;
		}
	}
}
