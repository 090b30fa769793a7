using System.Collections.Generic;

namespace PRIRORA.DisplayUtils.DataProjection
{
    /// <summary>
    /// One group of data points; DataMatrix lays the items of each group out along a row.
    /// </summary>
    public interface IGroupedData : IEnumerable<object>
    {
    }
}
