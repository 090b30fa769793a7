using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A limitation of protobuf is that you cannot use null values in a collection event if the entry is set to null beforehand, so the list in the base class needs fixing.
    /// A solution on how to use extension properties can be seen here and here
    /// https://stackoverflow.com/questions/57124266/using-protobuf-to-serialise-a-dictionary-with-a-nullable-value
    /// https://stackoverflow.com/questions/8249632/how-to-define-an-extension-property-in-c
    /// This specific class is not worth doing this for right now. But if the need arises, this is a way to do it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RegularityIntListValueEventArgs : IntListValueEventArgs
    {
        /// <summary>
        /// This is field 1 of this subtype. ProtoInclude 100 on the base nests it, so it does not
        /// clash with the list's field 1.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private AssignerRegularity m_representedRegularityValue;

        public AssignerRegularity RepresentedRegularityValue
        {
            get
            {
                return m_representedRegularityValue;
            }
            set
            {
                // Setting a new regularity does not re-filter the stored ints.
                m_representedRegularityValue = value;
            }
        }

        /// <summary>
        /// Will filter such that intsList only holds the ones greater or equal to AssignerRegularityHelper.Min(representedRegularityValue) and less than or equal to AssignerRegularityHelper.Max(representedRegularityValue)
        /// </summary>
        public RegularityIntListValueEventArgs(AssignerRegularity representedRegularityValue, IEnumerable<int> intListValue) : base(intListValue.Where(i => i >= AssignerRegularityHelper.Min(representedRegularityValue) && i<= AssignerRegularityHelper.Max(representedRegularityValue)).ToList())
        {
            // The base call has already filtered the ints to the inclusive Min..Max range, keeping
            // order and duplicates. With Min 1 and Max 5, [0,3,7,5,3] becomes [3,5,3].
            m_representedRegularityValue = representedRegularityValue;
        }

        /// <summary>
        /// Skips the filter. Deserialized lists are kept as received.
        /// </summary>
        public RegularityIntListValueEventArgs()
        {
            // Needed for Protobuf serialization
        }

        public override string ToString()
        {
            return base.ToString() + " " + m_representedRegularityValue;
        }

        public override string ToDisplayString()
        {
            // The output is the regularity, a colon, then the spaced ints, e.g. "<regularity>: 3 5
            // ".
            return m_representedRegularityValue.ToString() + ": " + base.ToDisplayString();
        }
    }
}
