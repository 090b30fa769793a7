/*
 * Interpolates a cubic between two points with given end slopes, either at a single x or as an
 * array of evenly spaced samples.
 */
namespace PRIRORA.UtilsLib.Maths
{
    public class SplineGenerator
    {
        public SplineGenerator(double x1, double x2, double y1, double y2, double gradient1, double gradient2)
        {
            this.m_x1 = x1;
            this.m_x2 = x2;
            this.m_y1 = y1;
            this.m_y2 = y2;
            this.m_k1 = gradient1;
            this.m_k2 = gradient2;
            // a and b are slope corrections: with them the derivative at t = 0 works out to k1
            // times (x2 - x1), so dy/dx there equals gradient1, and likewise gradient2 at t = 1.
            this.m_a = this.m_k1 * (x2 - x1) - (y2 - y1);
            this.m_b = -this.m_k2 * (x2 - x1) + (y2 - y1);
        }

        public double GetSplineValue(double x)
        {
            //Normalise
            var t = (x - this.m_x1) / (this.m_x2 - this.m_x1);
            //Interpolate
            return (1 - t) * this.m_y1 + t * this.m_y2 + t * (1 - t) * (this.m_a * (1 - t) + this.m_b * t);
        }

        public double[] GetSplineArray(int numPoints)
        {
            var result = new double[numPoints];
            // For 5 points between x 0 and 1 the step is 0.25, so the samples fall at 0, 0.25,
            // 0.5, 0.75 and 1, ending on x2.
            var step = (this.m_x2 - this.m_x1) / (numPoints - 1);
            for (var i = 0; i < numPoints; i++)
            {
                var x = this.m_x1 + i * step;
                result[i] = GetSplineValue(x);
            }
            return result;
        }

        private readonly double m_x1;
        private readonly double m_x2;
        private readonly double m_y1;
        private readonly double m_y2;
        private readonly double m_k1;
        private readonly double m_k2;
        private readonly double m_a;
        private readonly double m_b;

    }
}
