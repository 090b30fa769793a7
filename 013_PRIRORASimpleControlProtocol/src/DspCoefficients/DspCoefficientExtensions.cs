/*
 * Extension methods that set every coefficient in a read-only list to one value, with one overload
 * per coefficient kind. Each loops in list order calling the coefficient's own SendCoefficient, so
 * every coefficient records the value and sends its own message. An empty list sends nothing.
 */
using System.Collections.Generic;


namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public static class DspCoefficientExtensions
    {
        #region Methods

        public static void SendCoefficient(this IReadOnlyList<BoolDspCoefficient> dspCoefficients, bool value)
        {
            foreach (var coefficient in dspCoefficients)
            {
                coefficient.SendCoefficient(value);
            }
        }

        /// <summary>
        /// The double is passed unchanged; each LinearGainDspCoefficient converts it to the
        /// unsigned message format itself.
        /// </summary>
        public static void SendCoefficient(this IReadOnlyList<LinearGainDspCoefficient> dspCoefficients, double value)
        {
            foreach (var coefficient in dspCoefficients)
            {
                coefficient.SendCoefficient(value);
            }
        }

        public static void SendCoefficient(this IReadOnlyList<SelectionDspCoefficient> dspCoefficients,
            ushort value)
        {
            foreach (var coefficient in dspCoefficients)
            {
                coefficient.SendCoefficient(value);
            }
        }

        #endregion
    }
}
