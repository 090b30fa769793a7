/*
 * Sends a list of layer names plus the index of the chosen one as a serializable event value.
 * Clone gives the copy its own list, so later edits to the names on either side don't show up in
 * the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class LayerCueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<string> LayerNames { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int SelectedLayer { get; set; }

        /// <summary>
        /// Stores the caller's list itself, not a copy.
        /// </summary>
        public LayerCueEventArgs(List<string> layerNames, int selectedLayer)
        {
            LayerNames  = layerNames;
            SelectedLayer = selectedLayer;
        }

        /// <summary>
        /// SelectedLayer stays 0 here.
        /// </summary>
        public LayerCueEventArgs()
        {
            LayerNames = new List<string>();
        }

        public override object Clone()
        {
            var lcresult = base.Clone() as LayerCueEventArgs;
            // The capacity is preset from the source count; strings are immutable, so copying the
            // references is enough.
            lcresult.LayerNames = new List<string>(LayerNames.Count);
            LayerNames.ForEach(item => lcresult.LayerNames.Add(item));

            return lcresult;
        }

        public override string ToString()
        {
            return base.ToString() + " " + SelectedLayer + " " +
                   LayerNames.AsString(false, true, " ");
        }
    }
}
