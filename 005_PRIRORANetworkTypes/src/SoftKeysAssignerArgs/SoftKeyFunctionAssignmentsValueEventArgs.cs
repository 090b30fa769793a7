/*
 * Carries soft key function assignments as a serializable value event: a map from soft key group
 * to a map from button index to network function id. The copying constructor rebuilds both map
 * levels. GetNonNullFunctionIdDictionary replaces null inner maps in place before callers iterate
 * them.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Globalization;


namespace PRIRORA.NetworkTypes.SoftKeysAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class SoftKeyFunctionAssignmentsValueEventArgs : ValueEventArgs
    {

        [DataMember]
        [ProtoMember(1)]
        public Dictionary<SoftKeyGroupId, Dictionary<Int32, NetworkFunctionId>> FunctionIdDictionary { get; set; }

        public SoftKeyFunctionAssignmentsValueEventArgs(Dictionary<SoftKeyGroupId, Dictionary<Int32, NetworkFunctionId>> funcIdDictionary)
            : base()
        {
            FunctionIdDictionary = new Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>>();

            // funcIdDictionary and each of its inner maps must be non-null, because iterating a
            // null one throws NullReferenceException.
            foreach (KeyValuePair<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> kvp in funcIdDictionary)
            {

                Dictionary<Int32, NetworkFunctionId> buttonStates = new Dictionary<Int32, NetworkFunctionId>();

                foreach (KeyValuePair<Int32, NetworkFunctionId> kvpj in kvp.Value)
                {
                    // Each id is rebuilt from its FunctionId conversion and its Location, with
                    // null passed for the four arguments in between.
                    buttonStates[kvpj.Key] = new NetworkFunctionId(
                        (FunctionId)kvpj.Value, null, null, null, null, kvpj.Value.Location);
                }

                FunctionIdDictionary.Add(kvp.Key, buttonStates);
            }
            
        }

        public SoftKeyFunctionAssignmentsValueEventArgs() :
            base()
        {
            FunctionIdDictionary = new Dictionary<SoftKeyGroupId, Dictionary<Int32, NetworkFunctionId>>();
        }

        public Dictionary<SoftKeyGroupId, Dictionary<Int32, NetworkFunctionId>> GetNonNullFunctionIdDictionary()
        {
            Dictionary<Int32, NetworkFunctionId> emptyDictionary = new Dictionary<Int32, NetworkFunctionId>();

            // The keys are copied with ToList first, so the indexer writes below cannot disturb an
            // enumeration over Keys.
            foreach (SoftKeyGroupId key in FunctionIdDictionary.Keys.ToList())
            {
                if (FunctionIdDictionary[key] == null)
                {
                    // Every null entry receives the same empty map instance, so a later write into
                    // one such group's map shows up in all of them.
                    FunctionIdDictionary[key] = emptyDictionary;
                }
            }
            // Returns the same, now mutated, dictionary rather than a copy.
            return FunctionIdDictionary;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var group in FunctionIdDictionary)
			{
			 	// Writes one line per assignment as group:index => function, each ending in a
			 	// newline character; a null inner map throws here.
			 	foreach (var input in FunctionIdDictionary[group.Key])
			 	{
                    sb.AppendFormat(CultureInfo.InvariantCulture,
                        String.Format("{0}:{1} => {2}\n", group.Key, input.Key, input.Value));
			 	}
			}

            return sb.ToString();
        }
    }

}
