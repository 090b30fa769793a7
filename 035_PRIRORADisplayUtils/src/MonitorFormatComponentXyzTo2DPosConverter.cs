namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Maps a position in the x range -1..1 and the y and z ranges 0..1 into a unit 2D square,
    /// shrinking the square toward its centre as z grows.
    /// </summary>
    public class MonitorFormatComponentXyzTo2DPosConverter
    {
        private const double XMin = -1.0;
        private const double XMax = 1.0;
        private const double XRange = XMax - XMin;

        private const double YMin = 0.0;
        private const double YMax = 1.0;
        private const double YRange = YMax - YMin;

        private const double ZMin = 0.0;
        private const double ZMax = 1.0;
        private const double ZRange = ZMax - ZMin;

        public static readonly double[] Default2DPosition = { 0.5, 0.5 };

        public MonitorFormatComponentXyzTo2DPosConverter(
            double zCollapseXFactor,
            double zCollapseYFactor,
            double? zCollapseXOffset = null, double? zCollapseYOffset = null)
        {
            m_zCollapseXFactor = zCollapseXFactor;
            m_zCollapseYFactor = zCollapseYFactor;
            // The default offset centres the shrunk square. For example, a factor of 0.6 gives (1
            // - 0.6) * 0.5 = 0.2, so x spans 0.2 to 0.8 at full z.
            m_zCollapseXOffset = zCollapseXOffset ?? (1.0 - zCollapseXFactor) * 0.5;
            m_zCollapseYOffset = zCollapseYOffset ?? (1.0 - zCollapseYFactor) * 0.5;
        }

        public double[] Get2DPosition(double x, double y, double z)
        {
            double x2dPos = (x - XMin) / XRange;
            double y2dPos = (y - YMin) / YRange;
            double zProximity = (z - ZMin) / ZRange;

            // Only exactly zero skips the scaling. Small nonzero z values move the range from 1
            // toward the factor and scale the offset by zProximity, so at z 0.5 with factor 0.6 and
            // offset 0.2 the x span is 0.1 to 0.9.
            if (zProximity.Equals(0.0))
            {
                // z position is at the front edge, so can skip collapsing.
                return new[] { x2dPos, y2dPos };
            }

            // Compute offset and displacement due to Z translation.
            double displacementXRange = 1.0 - zProximity * (1.0 - m_zCollapseXFactor);
            double displacementXOffset = zProximity * m_zCollapseXOffset;
            double displacementYRange = 1.0 - zProximity * (1.0 - m_zCollapseYFactor);
            double displacementYOffset = zProximity * m_zCollapseYOffset;

            // Produce 2D position.
            var xPos = displacementXOffset + (x2dPos * displacementXRange);
            var yPos = displacementYOffset + (y2dPos * displacementYRange);

            return new[] { xPos, yPos };
        }

        private readonly double m_zCollapseXFactor, m_zCollapseYFactor;
        private readonly double m_zCollapseXOffset, m_zCollapseYOffset;
    }
}
