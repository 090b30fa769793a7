/*
 * Carries a layer id, a bay value and a list of RegularAndRegularity entries as one serializable
 * event value. Clone builds a new list with a new entry for each element, so a clone shares
 * neither its list nor its entries with the source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class TileLayerEventArgs : ValueEventArgs
    {
        private List<RegularAndRegularity> m_regulars;
        
        [DataMember]
        [ProtoMember(1)]
        public string LayerId { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public List<RegularAndRegularity> Regulars
        {
            get { return m_regulars; }
            set
            {
                m_regulars = value;
            }
        }

        [DataMember]
        [ProtoMember(3)]
        public int BayRegular { get; set; }

        /// <summary>
        /// Keeps the caller's list reference; the Regulars setter does no copying.
        /// </summary>
        public TileLayerEventArgs(string layerId, int bayRegular, List<RegularAndRegularity> regulars)
        {
            LayerId = layerId;
            BayRegular = bayRegular;
            Regulars = regulars;
        }

        public TileLayerEventArgs()
        {
            Regulars = new List<RegularAndRegularity>();
        }

        public override object Clone()
        {
            var copy = base.Clone() as TileLayerEventArgs;
            copy.Regulars = new List<RegularAndRegularity>(Regulars.Count);
            // Needs Regulars to be non-null, which the parameterless constructor ensures; each new
            // entry is built from Regularity and then Regular, in that argument order.
            Regulars.ForEach(x => copy.Regulars.Add(new RegularAndRegularity(x.Regularity, x.Regular)));
            return copy;
        }

    }
}
