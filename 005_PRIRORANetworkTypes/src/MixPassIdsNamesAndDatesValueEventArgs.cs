/*
 * Defines payloads that identify mix passes by uid together with a name, a string or a creation
 * date, either singly, in a dictionary keyed by uid, or as a list. Each type fixes its data in a
 * constructor and exposes it through getters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// ProtoInclude tag 100 lets a MixPassIdNameAndDateValueEventArgs travel as this type and be
	/// rebuilt as the derived type; tag 100 must not be reused by a member here.
	/// </summary>
	[DataContract, ProtoContract, ProtoInclude(100, typeof(MixPassIdNameAndDateValueEventArgs))]
	public class MixPassIdAndNameValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Nullable here, so a name can be sent without a uid; the string variants below use a
		/// plain int.
		/// </summary>
		[DataMember, ProtoMember(1)]
		readonly int? m_mixPassUid;

		[DataMember, ProtoMember(2)]
		readonly string m_mixPassName;

		public int? MixPassUid => m_mixPassUid;

		public string MixPassName => m_mixPassName;

		public MixPassIdAndNameValueEventArgs()
		{
		}

		public MixPassIdAndNameValueEventArgs(int? mixPassUid, string mixPassName)
		{
			m_mixPassUid = mixPassUid;
			m_mixPassName = mixPassName;
		}
	}

	//-------------------------------------------------------------------------------

	[DataContract, ProtoContract]
	public class MixPassIdAndStringValueEventArgs : ValueEventArgs
	{
		[DataMember, ProtoMember(1)]
		readonly int m_mixPassUid;

		[DataMember, ProtoMember(2)]
		readonly string m_mixPassString;

		public int MixPassUid => m_mixPassUid;

		public string MixPassString => m_mixPassString;

		public MixPassIdAndStringValueEventArgs()
		{
		}

		public MixPassIdAndStringValueEventArgs(int mixPassUid,string mixPassString)
		{
			m_mixPassUid = mixPassUid;
			m_mixPassString = mixPassString;
		}
	}

	//-------------------------------------------------------------------------------
	[DataContract, ProtoContract]
	public class MixPassIdNameAndDateValueEventArgs : MixPassIdAndNameValueEventArgs
	{
		/// <summary>
		/// Numbered 1 in the derived type's own contract, so it does not clash with the base
		/// class's member 1.
		/// </summary>
		[DataMember, ProtoMember(1)]
		readonly DateTime m_mixPassCreationDateTime;

		public DateTime MixPassCreationDateTime => m_mixPassCreationDateTime;

		public MixPassIdNameAndDateValueEventArgs()
		{
		}

		public MixPassIdNameAndDateValueEventArgs(int? mixPassUid, string mixPassName, DateTime mixPassCreationDateTime) : base(mixPassUid,mixPassName)
		{
			m_mixPassCreationDateTime = mixPassCreationDateTime;
		}
	}

	[DataContract, ProtoContract]
	public class MixPassIdsAndStringsValueEventArgs : ValueEventArgs
    {
	    [DataMember, ProtoMember(1)]
		readonly Dictionary<int, string> m_mixPassUidsAndStrings;
		/// <summary>
		/// Returns the stored dictionary itself; because keys are uids, each mix pass appears at
		/// most once.
		/// </summary>
		public Dictionary<int, string> MixPassUidsAndStrings => m_mixPassUidsAndStrings;

		public MixPassIdsAndStringsValueEventArgs()
		{
			m_mixPassUidsAndStrings = new Dictionary<int, string>();
		}

		public MixPassIdsAndStringsValueEventArgs(Dictionary<int, string> mixPassUidsAndStrings)
	    {
	        // Asserts a non-null dictionary, since the getter hands it straight to callers.
	        PriroraAssert.Assert(mixPassUidsAndStrings != null);
	        m_mixPassUidsAndStrings = mixPassUidsAndStrings;
	    }
    }

    //-------------------------------------------------------------------------------

	[DataContract, ProtoContract]
	public class MixPassListValueEventArgs : ValueEventArgs
	{
		[DataMember, ProtoMember(1)]
		readonly List<MixPassIdNameAndDateValueEventArgs> m_mixPassIdsNamesAndDates;
		/// <summary>
		/// Read-only view of the stored list, but the list is the one passed in, so its owner can
		/// still change it.
		/// </summary>
		public IReadOnlyList<MixPassIdNameAndDateValueEventArgs> MixPassIdsNamesAndDates => m_mixPassIdsNamesAndDates;

		public MixPassListValueEventArgs()
		{
			m_mixPassIdsNamesAndDates = new List<MixPassIdNameAndDateValueEventArgs>();			
		}

		public MixPassListValueEventArgs(List<MixPassIdNameAndDateValueEventArgs> mixPassListArgs)
		{
			m_mixPassIdsNamesAndDates = mixPassListArgs;
		}
	}
}
