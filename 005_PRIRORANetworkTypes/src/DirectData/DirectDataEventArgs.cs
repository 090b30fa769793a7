/*
 * Base event-args type whose Clone makes a shallow MemberwiseClone copy, so reference fields stay
 * shared with the original.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.DirectData
{
    [DataContract]
    public class DirectDataEventArgs : EventArgs, ICloneable
    {
        #region ICloneable Members

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
