using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Implement this if you have a set of custom control/function mapping.
    /// </summary>
    public interface ILaw
    {
        /// <summary>
        /// Converts the control position to a corresponding function value.
        /// </summary>
        /// <param name="controlPosition">The control position. Input range is 0-1 (inclusive).</param>
        /// <returns>The function value.</returns>
        double ControlToFunction(double controlPosition);

        /// <summary>
        /// Converts the function value to a corresponding control position.
        /// </summary>
        /// <param name="functionValue">The function value.</param>
        /// <returns>The control position. Output range is T 0-1 (inclusive).</returns>
        double FunctionToControl(double functionValue);

        bool UseMe(PrepareEventArgs prepareEventArgs);
    }
}
