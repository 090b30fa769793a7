namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists bus compressor release times, numbered 0 to 4 with Auto last.
    /// </summary>
    public enum BusCompRelease
    {
        PointOneSec,
        PointThreeSec,
        PointSixSec,
        OnePointTwoSec,
        Auto
    }
}
