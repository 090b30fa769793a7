using System;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// List based interface for graph points with a single plot line, aggregating
	/// multiple <see cref="EQFunction"/> objects into array of plot values.
	/// </summary>
	public interface IMultiEQGraphCalc
	{
		/// <summary>
		/// The number of <see cref="EQFunction"/> objects aggregated into this object.
		/// Should be a multiple of common frequencies used for each aggregated function's
		/// computed points.
		/// </summary>
		int NumFunctions { get; }
		/// <summary>
		/// Length of each plot array returned for a function.
		/// </summary>
		int NumPoints { get; }
		/// <summary>
		/// Optionally discards out of circuit functions and returns array of plot
		/// values.
		/// </summary>
		/// <param name="onlyInCircuit">If only in circuit values are required.</param>
		/// <param name="plotType">The parameter for which plot array is required.</param>
		Double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType); 
		/// <summary>
		/// Gets the plot values of a single function.
		/// </summary>
		/// <param name="functionNum">Function number</param>
		/// <param name="inCircuit"><code>bool</code> for if the function is in circuit.</param>
		/// <param name="plotType">The parameter for which plot array is required.</param>
		/// <returns>An array of plot values for the given function.</returns>
		Double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType);
		/// <summary>
		/// Fires an event when a function changes.
		/// </summary>
		event EventHandler<GraphUpdateEventArgs> GraphChanged;
		/// <summary>
		/// Returns the plot value at a single frequency rather than at the computed points.
		/// </summary>
		double GetPoint(double frequency);
	}
}
