/*
 * Evaluates x + (S - 1)(x - T + W/2)^2 / (2W) from three fixed parameters; at x = T - W/2 the
 * added term is zero, so x comes back unchanged.
 */
using System;

namespace PRIRORA.UtilsLib.Maths
{
    public class QuadCompKneeGenerator
    {
        public QuadCompKneeGenerator(double S, double T, double W)
        {
            this.m_S = S;
            this.m_T = T;
            this.m_W = W;
        }

        public double GetQuadCompKneeValue(double x)
        {
            return x + (this.m_S - 1) * Math.Pow(x - this.m_T + (this.m_W / 2), 2) / (2 * this.m_W);
        }

        private readonly double m_S;
        private readonly double m_T;
        private readonly double m_W;
    }
}
