/*
 * Compares FileInfo objects by full path, so hash-based collections can dedupe files.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.UtilsLib
{
    public class FileInfoFullNameEqualityComparer : IEqualityComparer<FileInfo>
    {
        #region IEqualityComparer Members
        public bool Equals( FileInfo x, FileInfo y )
        {
            // Ordinal, so C:\a.txt and c:\A.txt differ.
            return x.FullName.Equals( y.FullName, StringComparison.Ordinal );
        }

        public int GetHashCode( FileInfo obj )
        {
            return obj.FullName.GetHashCode();
        }

        #endregion
    }
}
