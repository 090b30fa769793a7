/*
 * Pairs a DawControlMessage with an integer index as an immutable value whose equality and hash
 * use both parts, so it can serve as a dictionary or set key.
 */
using System;

namespace PRIRORA.DawControl
{
	public class ControlMessageAndIndex : IEquatable<ControlMessageAndIndex>
	{
		public ControlMessageAndIndex(DawControlMessage message, int index)
		{
			MessageType = message;
			Index = index;
		}

		public DawControlMessage MessageType { get; }
	    public int Index { get; }

        public bool Equals(ControlMessageAndIndex other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return MessageType == other.MessageType && Index == other.Index;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type match is required, so an instance of a derived class never equals a base
			// instance even with equal fields.
			if (obj.GetType() != GetType()) return false;
			return Equals((ControlMessageAndIndex)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplying by 397 keeps pairs such as (1,0) and (0,1) apart; unchecked lets the
				// product wrap.
				return ((int)MessageType * 397) ^ Index;
			}
		}
	}
}
