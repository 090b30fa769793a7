/*
 * Holds DSP load statistics for protobuf transport: LoadData keeps error and sample counters,
 * per-thread timings as ThreadData and per-compute entries as ComputeData, and each ComputeData
 * lists its FuncData. LoadDataValueEventArgs wraps one LoadData and a request kind as an event
 * payload that also supports DataContract. Clone is deep through the whole tree: each level
 * creates new lists filled with cloned children. ThreadData and FuncData compare by value.
 * ComputeData and LoadData compare their list properties through object.Equals, which for List<T>
 * means reference identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{

    /// <summary>
    /// Four float timings; Equals uses float.Equals, so NaN matches NaN, and the exact type check
    /// means a subclass never equals a base instance.
    /// </summary>
    [ProtoContract]
    public class ThreadData : ICloneable
    {
        [ProtoMember(1)]
        public float ComputesAverageTime { get; set; }

        [ProtoMember(2)]
        public float ComputesMaxTime { get; set; }

        [ProtoMember(3)]
        public float AllAverageTime { get; set; }

        [ProtoMember(4)]
        public float AllMaxTime { get; set; } 

        //for protobuf
        public ThreadData()
        {
            
        }

        /// <summary>
        /// Reached only from Equals(object), after null and exact type have already been checked,
        /// so other is never null here.
        /// </summary>
        protected bool Equals(ThreadData other)
        {
            return ComputesAverageTime.Equals(other.ComputesAverageTime) && ComputesMaxTime.Equals(other.ComputesMaxTime) && AllAverageTime.Equals(other.AllAverageTime) && AllMaxTime.Equals(other.AllMaxTime);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ThreadData) obj);
        }

        public object Clone()
        {
            return new ThreadData()
            {
                ComputesAverageTime = ComputesAverageTime, ComputesMaxTime= ComputesMaxTime, AllAverageTime = AllAverageTime, AllMaxTime = AllMaxTime
            };

        }

        public override int GetHashCode()
        {
            unchecked
            {
                // 397 multiply-and-XOR over the four timing hashes in declaration order; unchecked
                // allows the products to wrap.
                return ((((ComputesAverageTime.GetHashCode() * 397) ^ ComputesMaxTime.GetHashCode()) * 397) ^ AllAverageTime.GetHashCode()) * 397 ^ AllMaxTime.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Per-function load entry with six integer identifiers or sizes and three float measurements;
    /// Clone copies all nine values.
    /// </summary>
    [ProtoContract]
    public class FuncData : ICloneable
    {
        [ProtoMember(1)]
        public uint Func { get; set; }

        [ProtoMember(2)]
        public int FuncType { get; set; }

        [ProtoMember(3)]
        public uint Num { get; set; }

        [ProtoMember(4)]
        public uint Size { get; set; }

        [ProtoMember(5)]
        public uint Thread { get; set; }

        [ProtoMember(6)]
        public uint Item { get; set; }

        [ProtoMember(7)]
        public float AverageTime { get; set; }

        [ProtoMember(8)]
        public float MaxTime { get; set; }

        [ProtoMember(9)]
        public float Load { get; set; }

        //for protobuf
        public FuncData() { }

        protected bool Equals(FuncData other)
        {
            // Integers compare with ==; the floats use Equals, so NaN values match each other.
            return Func == other.Func && FuncType == other.FuncType && Num == other.Num && Size == other.Size && Thread == other.Thread && Item == other.Item && AverageTime.Equals(other.AverageTime) && MaxTime.Equals(other.MaxTime) && Load.Equals(other.Load);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((FuncData)obj);
        }

        public object Clone()
        {
            return new FuncData()
            {
                Func = Func, FuncType = FuncType, Num = Num, Size = Size, Thread = Thread, Item = Item, AverageTime = AverageTime, MaxTime = MaxTime, Load = Load
            };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Casting a uint to int wraps large values, e.g. 4294967295 becomes -1. Each field
                // then passes through the same 397 multiply-and-XOR step.
                int hashCode = (int)Func;
                hashCode = (hashCode * 397) ^ FuncType;
                hashCode = (hashCode * 397) ^ (int)Num;
                hashCode = (hashCode * 397) ^ (int)Size;
                hashCode = (hashCode * 397) ^ (int)Thread;
                hashCode = (hashCode * 397) ^ (int)Item;
                hashCode = (hashCode * 397) ^ AverageTime.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxTime.GetHashCode();
                hashCode = (hashCode * 397) ^ Load.GetHashCode();
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Named compute entry owning a list of FuncData; the parameterless constructor leaves Funcs
    /// null.
    /// </summary>
    [ProtoContract]
    public class ComputeData : ICloneable
    {
        [ProtoMember(1)]
        public uint Compute { get; set; }

        [ProtoMember(2)] 
        public string ComputeName { get; set; }

        [ProtoMember(3)]
        public uint ComputeType { get; set; }

        [ProtoMember(4)]
        public List<FuncData> Funcs { get; set; }

        //for protobuf
        public ComputeData()
        {
            
        }

        protected bool Equals(ComputeData other)
        {
            // Static object.Equals returns true for two nulls or the same list instance;
            // separately built lists with equal contents compare unequal.
            return Equals(Funcs, other.Funcs) && Compute == other.Compute && string.Equals(ComputeName, other.ComputeName) && ComputeType == other.ComputeType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ComputeData)obj);
        }

        /// <summary>
        /// ComputeName is shared, which is harmless because strings are immutable. Funcs must be
        /// non-null and hold no null items, or Funcs.Count or item.Clone throws.
        /// </summary>
        public object Clone()
        {
            var thisClone = new ComputeData()
            {
                Compute = Compute, ComputeName = ComputeName, ComputeType = ComputeType
            };

            var cloneFuncs = new List<FuncData>(Funcs.Count);
            Funcs.ForEach(item => cloneFuncs.Add((FuncData)item.Clone()));
            thisClone.Funcs = cloneFuncs;

            return thisClone;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A non-null Funcs contributes the list's reference-based hash, which matches the
                // reference-based list comparison in Equals.
                int hashCode = (Funcs != null ? Funcs.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)Compute;
                hashCode = (hashCode * 397) ^ (ComputeName != null ? ComputeName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)ComputeType;
                return hashCode;
            }
        }
    }


    /// <summary>
    /// Top-level load snapshot; its constructor starts both lists empty, but the public setters
    /// allow null.
    /// </summary>
    [ProtoContract]
    public class LoadData : ICloneable
    {
        public override int GetHashCode()
        {
            unchecked
            {
                // DmaErrors and TotalDmaErrors are multiplied and XORed in uint arithmetic and
                // only then cast to int. DmaErrors 1, TotalDmaErrors 2: 1*397=397, 397^2=399,
                // 399*397=158403.
                int hashCode = (int)(((DmaErrors * 397) ^ TotalDmaErrors) * 397);
                // Multiplication binds tighter than XOR: this computes ((hash ^ SampleCount hash)
                // * 397) ^ RebalanceCount.
                hashCode = (hashCode ^ SampleCount.GetHashCode()) * 397 ^ (int)RebalanceCount;
                hashCode = (hashCode * 397) ^ (Threads != null ? Threads.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Computes != null ? Computes.GetHashCode() : 0);
                return hashCode;
            }
        }

        [ProtoMember(1)]
        public UInt32 DmaErrors { get; set; }

        [ProtoMember(2)]
        public UInt32 TotalDmaErrors { get; set; }

        [ProtoMember(3)]
        public UInt64 SampleCount { get; set; }

        [ProtoMember(4)]
        public UInt32 RebalanceCount { get; set; }

        [ProtoMember(5)]
        public List<ThreadData> Threads { get; set; }

        [ProtoMember(6)]
        public List<ComputeData> Computes { get; set; }

        /// <summary>
        /// Starting with empty lists lets Clone and GetComputeData run on a freshly built instance
        /// without null checks.
        /// </summary>
        public LoadData()
        {
            Threads = new List<ThreadData>();
            Computes = new List<ComputeData>();
        }

        /// <summary>
        /// Static string.Equals is ordinal and case-sensitive, and a null name matches an entry
        /// whose ComputeName is null. The first match wins; null is returned when nothing matches.
        /// </summary>
        public ComputeData GetComputeData(string name)
        {
            return Computes.FirstOrDefault(c => string.Equals(c.ComputeName, name));
        }

        protected bool Equals(LoadData other)
        {
            // Threads and Computes go through static object.Equals, so they match only when both
            // are null or both are the same list instances.
            return DmaErrors == other.DmaErrors && TotalDmaErrors == other.TotalDmaErrors && SampleCount == other.SampleCount && RebalanceCount == other.RebalanceCount && Equals(Threads, other.Threads) && Equals(Computes, other.Computes);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LoadData)obj);
        }

        /// <summary>
        /// The four counters are copied by value. Each ThreadData and ComputeData is cloned into
        /// new lists that replace the empty ones from the constructor. This throws if either list
        /// is null or if any ComputeData has a null Funcs.
        /// </summary>
        public object Clone()
        {
            var thisClone = new LoadData
            {
                DmaErrors = DmaErrors,
                TotalDmaErrors = TotalDmaErrors,
                SampleCount = SampleCount,
                RebalanceCount = RebalanceCount
            };

            var cloneThreads = new List<ThreadData>(Threads.Count);
            var cloneComputes = new List<ComputeData>(Computes.Count);

            Threads.ForEach(item => cloneThreads.Add((ThreadData) item.Clone()));
            Computes.ForEach(item => cloneComputes.Add((ComputeData) item.Clone()));

            thisClone.Threads = cloneThreads;
            thisClone.Computes = cloneComputes;

            return thisClone;
        }
    }

    /// <summary>
    /// Event payload whose private setters fix the snapshot and request after construction or
    /// deserialization.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class LoadDataValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public LoadData LoadData { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public LoadDataRequest LoadDataRequest { get; private set; }

        /// <summary>
        /// loadData is stored by reference, and null is allowed; the request defaults to None.
        /// </summary>
        public LoadDataValueEventArgs(LoadData loadData, LoadDataRequest request = LoadDataRequest.None)
        {
            LoadData = loadData;
            LoadDataRequest = request;
        }

        // For client-side serializers
        public LoadDataValueEventArgs()
        {
        }

        public bool Equals(LoadDataValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other.GetType() != this.GetType())
            {
                return false;
            }

            // Two null snapshots are equal; otherwise LoadData.Equals decides, with its
            // reference-based list comparison.
            return Equals(LoadData, other.LoadData) && LoadDataRequest == other.LoadDataRequest;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LoadDataValueEventArgs);
        }

        public override object Clone()
        {
            // A null snapshot stays null; otherwise the copy gets a deep clone of the LoadData.
            return new LoadDataValueEventArgs(LoadData == null ? null : (LoadData.Clone() as LoadData), LoadDataRequest);
        }

        public override int GetHashCode()
        {
            // A null snapshot hashes as 0 before the multiply by 397 and the XOR with the request
            // value.
            return ((LoadData != null ? LoadData.GetHashCode() : 0) * 397) ^ (int)LoadDataRequest;
        }
    }
}
