/*
 * Holds a jagged grid of values with column (X) and row (Y) labels, and picks values out by label.
 * Rows are copied to arrays when the matrix is built. The grouped constructor flattens each row's
 * groups into one row and also keeps the groups. Lookups use the position of a label in its list,
 * so label order must match the data's row and column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.DataProjection
{
    public class DataMatrix
    {
        private readonly IEnumerable<IGroupedData>[] m_groupedData;
        private readonly object[][] m_data;
        private readonly List<AxisEntry> m_xAxisEntries;
        private readonly List<AxisEntry> m_yAxisEntries;

        public DataMatrix(IEnumerable<IEnumerable<object>> dataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries)
        {
            this.m_data = dataPoints.Select(inner => inner.ToArray()).ToArray();
            this.m_xAxisEntries = xAxisEntries.ToList();
            this.m_yAxisEntries = yAxisEntries.ToList();

            // Only the row count is compared with the Y labels; row lengths and the X label count
            // are not checked.
            if (this.m_data.Length != this.m_yAxisEntries.Count)
            {
                throw new ArgumentException("Y axis entry count is not compatible with data provided", nameof(yAxisEntries));
            }
        }

        /// <summary>
        /// Each outer item becomes one row, with its groups joined end to end; e.g. groups [a,b]
        /// and [c] give the row a,b,c.
        /// </summary>
        public DataMatrix(IEnumerable<IEnumerable<IGroupedData>> groupedDataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries) : this(groupedDataPoints.Select(group => group.SelectMany(gr => gr)),
            xAxisEntries, yAxisEntries)
        {
            this.m_groupedData = groupedDataPoints.ToArray();
        }

        public IEnumerable<IEnumerable<object>> Data => this.m_data;

        public IEnumerable<IEnumerable<IGroupedData>> GroupedData => this.m_groupedData;

        public IEnumerable<AxisEntry> XAxisEntries => this.m_xAxisEntries;

        public IEnumerable<AxisEntry> YAxisEntries => this.m_yAxisEntries;

        /// <summary>
        /// Joins whole rows in the caller's label order and skips labels that are not found.
        /// IndexOf uses Equals, which AxisEntry does not override, so the same label instances must
        /// be passed.
        /// </summary>
        public IEnumerable<object> SelectDataInRows(IEnumerable<AxisEntry> yAxisEntries)
        {
            return yAxisEntries
                .Select(axisEntry => this.m_yAxisEntries.IndexOf(axisEntry))
                .Where(rowIndex => rowIndex != -1)
                .Select(rowIndex => this.m_data[rowIndex])
                .SelectMany(row => row);
        }

        /// <summary>
        /// Yields each known column read down every row; e.g. columns 0 then 2 of a 2-row matrix
        /// give r0c0, r1c0, r0c2, r1c2.
        /// </summary>
        public IEnumerable<object> SelectDataInColumns(IEnumerable<AxisEntry> xAxisEntries)
        {
            return xAxisEntries
                .Select(axisEntry => this.m_xAxisEntries.IndexOf(axisEntry))
                .Where(columnIndex => columnIndex != -1)
                .Select(columnIndex => this.m_data.Select(row => row[columnIndex]))
                .SelectMany(elements => elements);
        }
    }
}
