/*
 * Stateless one-dimensional mappings from an input range onto an output range, used for each
 * segment by the piecewise and position laws.
 */
using System;

namespace PRIRORA.TalbeVik.Laws
{
    public static class ValueInterpolation
    {
        public static double LinearScale(double inputValue, double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
        {
            // Example: 5 in 0 to 10 onto 100 to 200 gives 150.
            double gradient = (inputValue - minInputValue) / (maxInputValue - minInputValue);
            double newVal = minOutputValue + gradient * (maxOutputValue - minOutputValue);
            return newVal;
        }

        public static double LinToLogScale(double inputValue,
            double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
        {
            double proportion = (inputValue - minInputValue) / (maxInputValue - minInputValue);
            // Geometric interpolation: 5 in 0 to 10 onto 1 to 100 gives 1 × 100^0.5 = 10, so the
            // output ends need the same sign and must be nonzero.
            double newVal = minOutputValue * Math.Pow(maxOutputValue / minOutputValue, proportion);
            return newVal;
        }

        public static double LogToLinScale(double inputValue,
            double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
        {
            // Inverse of LinToLogScale: log base 100 of 10 is 0.5, so 10 in 1 to 100 maps to 5 in
            // 0 to 10.
            double gradient = Math.Log(inputValue / minInputValue, maxInputValue / minInputValue);
            double newVal = minOutputValue + gradient * (maxOutputValue - minOutputValue);
            return newVal;
        }

        public static double ExponentScale(double inputValue,
            double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue, double exponent)
        {
            double proportion = (inputValue - minInputValue) / (maxInputValue - minInputValue);
            // Example with exponent 2: 5 in 0 to 10 onto 0 to 100 gives 0.25 × 100 = 25.
            double newVal = minOutputValue + Math.Pow(proportion, exponent) * (maxOutputValue - minOutputValue);
            return newVal;
        }

        public static double SymmetricExponentScale(double inputValue,
            double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue, double exponent)
        {
            double inMid = 0.5 * (minInputValue + maxInputValue);
            double outMid = 0.5 * (minOutputValue + maxOutputValue);
            // Applies ExponentScale to the distance from the input midpoint and mirrors it: 2 in 0
            // to 10 onto 0 to 100 with exponent 2 gives 50 − 0.6² × 50 = 32.
            double result = ExponentScale(Math.Abs(inputValue - inMid), 0.0, maxInputValue - inMid, 0.0, maxOutputValue - outMid, exponent);
            return inputValue > inMid ? outMid + result : outMid - result;
        }
    }
}
