/*
 * Holds rows of string cells padded to a common width, together with an order-sensitive hash built
 * as the rows are added. The public constructor takes the widest row as NumColumns, pads shorter
 * rows with empty strings, and wraps each row in an ArrayContainer that hashes its cells. It then
 * sums those row hashes, each weighted by its 1-based row number. The hashes are serialized with
 * the rows, so a deserialized instance reports the sender's HashId without recomputing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class CsvDataArray
    {
        [DataMember, ProtoMember(1)] private int m_hashId;
        [DataMember, ProtoMember(2)] private readonly List<ArrayContainer> m_rows = new List<ArrayContainer>();
        [DataMember, ProtoMember(3)] public int NumColumns { get; private set; }

        public CsvDataArray(List<string[]> rowData)
        {
            // rowData must hold at least one row, because Max over an empty sequence throws
            // InvalidOperationException; NumColumns must be set before AddRowData runs, since
            // padding reads it.
            NumColumns = rowData.Select(d => d.Length).Max();
            var rowNumber = 1;
            foreach (var data in rowData)
            {
                // Rows with hashes h1 and h2 give m_hashId = 1*h1 + 2*h2, so swapping the rows
                // changes the result.
                m_hashId += rowNumber++ * AddRowData(data);
            }
        }

        private CsvDataArray()
        {
            m_rows = new List<ArrayContainer>();
        }

        public int HashId
        {
            get { return m_hashId; }
        }

        public string[][] Data
        {
            get { return m_rows.Select(r => r.TheArray).ToArray(); }
        }

        [DataContract]
        [ProtoContract]
        private class ArrayContainer
        {
            public ArrayContainer(string[] array)
            {
                TheArray = array;
                var hash = 0;
                if (TheArray != null)
                {
                    var count = 1;
                    for (int i = 0; i < TheArray.Length; i++)
                    {
                        // Each cell is weighted by its 1-based column, so [a, b] hashes to
                        // hash(a)*1 + hash(b)*2; a null cell throws here.
                        hash += TheArray[i].GetHashCode() * (count++);
                    }
                }
                HashId = hash;
            }

            public ArrayContainer()
                : this(new string[] { })
            {
            }

            [DataMember, ProtoMember(1)]
            public string[] TheArray { get; private set; }

            [DataMember, ProtoMember(2)]
            public int HashId { get; set; }

            public override int GetHashCode()
            {
                return HashId;
            }
        }

        public int NumRows
        {
            get { return m_rows.Count; }
        }

        private int AddRowData(string[] rowData)
        {
            var length = rowData.Length;
            if (length < NumColumns)
            {
                // Array.Resize allocates a new array, so padding a row leaves the caller's array
                // unchanged, whereas a full-width row is stored by reference.
                Array.Resize(ref rowData, NumColumns);
                for (int i = length; i < NumColumns; ++i)
                {
                    rowData[i] = "";
                }
            }

            var container = new ArrayContainer(rowData);
            m_rows.Add(container);

            return container.HashId;
        }

        public override int GetHashCode()
        {
            return HashId;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var arrayContainer in m_rows)
            {
                foreach (var str in arrayContainer.TheArray)
                {
                    // The row [a, b] prints as -a--b- followed by a line break.
                    builder.Append("-" + str + "-");
                }
                builder.AppendLine();
            }
            return builder.ToString();
        }
    }
}
