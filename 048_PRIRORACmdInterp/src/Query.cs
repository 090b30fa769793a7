using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A listing to run: the source of the results and the filters the user's arguments added.
    /// The filters combine, each narrowing what the one before let through.
    /// </summary>
    public class Query<T> : IDisposable
    {
        private readonly ResultOutput.GetResults<T> m_getResults;
        private readonly List<ResultOutput.Filter<T>> m_filters = new List<ResultOutput.Filter<T>>();

        public Query(ResultOutput.GetResults<T> getResults)
        {
            m_getResults = getResults;
        }

        public int NumFilters => m_filters.Count;

        public void AddFilter(ResultOutput.Filter<T> filter)
        {
            m_filters.Add(filter);
        }

        public IEnumerable<T> Run()
        {
            var filters = m_filters.ToList();
            ResultOutput.Filter<T> combined = null;
            if (filters.Count > 0)
                combined = items => filters.Aggregate(items, (current, filter) => filter(current));
            return m_getResults(combined) ?? Enumerable.Empty<T>();
        }

        public void Dispose()
        {
            m_filters.Clear();
        }
    }
}
