using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Printing of the results of the listing commands.
    /// </summary>
    public static class ResultOutput
    {
        /// <summary>
        /// Narrows a set of results; a null filter passes everything.
        /// </summary>
        public delegate IEnumerable<T> Filter<T>(IEnumerable<T> items);

        /// <summary>
        /// Fetches the results that pass the filter.
        /// </summary>
        public delegate IEnumerable<T> GetResults<T>(Filter<T> filter);

        private const int BlockSize = 20;

        /// <summary>
        /// Prints each result, flushing the output after every block so a long listing reaches a
        /// telnet client as it goes, then the number printed.
        /// </summary>
        public static void PrintInBlocks<T>(IEnumerable<T> results, Action<T> print)
        {
            int count = 0;
            foreach (T result in results)
            {
                print(result);
                if (++count % BlockSize == 0)
                    Console.Out.Flush();
            }
            Console.WriteLine("{0} found.", count);
            Console.Out.Flush();
        }
    }
}
