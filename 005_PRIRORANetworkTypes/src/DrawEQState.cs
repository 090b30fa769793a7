/*
 * Mutable state of a drawn EQ curve: a map from band number to node info, each holding a gain and
 * a pending flag, kept sorted by band. Callers add and remove nodes by band, clear the pending
 * flags, and read band numbers or gains, optionally skipping pending nodes. Equality and hashing
 * are based on content. Clone builds a deep copy whose nodes can change independently of the
 * original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DrawEQState : ICloneable
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly SortedDictionary<int, DrawEQNodeInfo> Nodes;
        
        public DrawEQState(SortedDictionary<int, DrawEQNodeInfo> nodes)
        {
            Nodes = nodes;
        }
        
        public DrawEQState() : this(new SortedDictionary<int, DrawEQNodeInfo>()) { }

        public bool ContainsNode(int band)
        {
            return Nodes.ContainsKey(band);
        }

        public void AddNode(int band, DrawEQNodeInfo nodeInfo)
        {
            // Add throws if the band already has a node.
            Nodes.Add(band, nodeInfo);
        }

        public void RemoveNode(int band)
        {
            // Removing a band that has no node does nothing.
            Nodes.Remove(band);
        }

        public void ClearPendingNodes()
        {
            foreach (DrawEQNodeInfo nodeInfo in Nodes.Values)
            {
                // Changes the node objects in place, so anything sharing these nodes sees the
                // change.
                nodeInfo.Pending = false;
            }
        }

        public List<int> GetNodeBandNums(bool includePendingNodes = true)
        {
            // Returns bands in ascending order. For example, band 2 (pending) and band 5 give [2,
            // 5], or [5] with includePendingNodes false.
            return Nodes.Keys.Where((band) => includePendingNodes || !Nodes[band].Pending).ToList();
        }

        public List<double> GetNodeGains(bool includePendingNodes = true)
        {
            // Yields gains in the same order as GetNodeBandNums, so index i of both lists refers
            // to the same node.
            return Nodes.Values.Where((nodeInfo) => includePendingNodes || !nodeInfo.Pending).Select((nodeInfo) => nodeInfo.Gain).ToList();
        }

        public bool Equals(DrawEQState other)
        {
            if (other == null)
            {
                return false;
            }
            else if (other == this)
            {
                return true;
            }
            else if (other.GetType() != GetType())
            {
                return false;
            }

            if (other.Nodes.Count != Nodes.Count)
            {
                return false;
            } 

            // nodeKey and nodeInfo elements will be stored in the same order
            // therefore comparing the elements is sufficient
            for (int nodeIndex = 0; nodeIndex < Nodes.Count; nodeIndex++)
            {
                // ElementAt walks the sorted sequence from the start on each call.
                KeyValuePair<int, DrawEQNodeInfo> nodeKeyInfoPair = other.Nodes.ElementAt(nodeIndex);
                KeyValuePair<int, DrawEQNodeInfo> childNodeKeyInfoPair = Nodes.ElementAt(nodeIndex);

                if (nodeKeyInfoPair.Key != childNodeKeyInfoPair.Key || !nodeKeyInfoPair.Value.Equals(childNodeKeyInfoPair.Value))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DrawEQState);
        }

        public override int GetHashCode()
        {
            if (Nodes == null)
            {
                return 0;
            }
            else
            {
                // Content-based hash over keys and node values, consistent with Equals.
                int hash = 17;
                foreach (KeyValuePair<int, DrawEQNodeInfo> entry in Nodes)
                {
                    // The hash reads the current gains and pending flags, so a state used as a
                    // dictionary key must not be changed while it is stored there.
                    hash = unchecked(hash * 31 + entry.Key);
                    hash = unchecked(hash * 31 + (entry.Value == null ? 0 : entry.Value.GetHashCode()));
                }
                return hash;
            }
        }

        public object Clone()
        {
            DrawEQState state = new DrawEQState();

            foreach (KeyValuePair<int, DrawEQNodeInfo> entry in Nodes)
            {
                // Each node is copied, so changing a clone's gain or pending flag leaves the
                // original untouched.
                state.AddNode(entry.Key, new DrawEQNodeInfo(entry.Value.Gain, entry.Value.Pending));
            }

            return state;
        }
    }

    /// <summary>
    /// One EQ node holding a settable gain and pending flag. The parameterless constructor gives
    /// gain 0 and pending true.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DrawEQNodeInfo
    {
        [DataMember]
        [ProtoMember(1)]
        public double Gain { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public bool Pending { get; set; }

        public DrawEQNodeInfo(double gain, bool pending)
        {
            Gain = gain;
            Pending = pending;
        }
        
        public DrawEQNodeInfo() : this(0, true) { }

        public bool Equals(DrawEQNodeInfo other)
        {
            if (other == null)
            {
                return false;
            }
            else if (other == this)
            {
                return true;
            }
            else if (other.GetType() != GetType())
            {
                return false;
            }
            else 
            {
                // double.Equals treats NaN as equal to NaN, unlike ==.
                return Gain.Equals(other.Gain) && Pending.Equals(other.Pending);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DrawEQNodeInfo);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is (gain hash * 397) ^ pending hash.
            return Gain.GetHashCode() * 397 ^ Pending.GetHashCode();
        }
    }
}
