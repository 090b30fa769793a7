namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Class to allow easy access to the coefficient number and index without having to worry about any 1-offs between the DSP and the Controller
	/// </summary>
	public class ParameterIdentity
	{
		public ushort Number { get; }

		public ushort Index { get; }


		public ParameterIdentity(ushort number, ushort index)
		{
			Number = number;
			Index = index;
		}

		#region Object

		//override object.Equals
		public override bool Equals(object obj)
		{
			// A non-ParameterIdentity object becomes null through "as", and so compares unequal.
			return Equals(obj as ParameterIdentity);
		}

		//---------------------------------------------------------------------
		// .. Equality
		//---------------------------------------------------------------------
		/// <summary>
		/// Determines whether this parameter identity equals another one
		/// </summary>
		/// <param name="pi">the parameter identity</param>
		/// <returns>true if both objects are of the same type and have the same number and index</returns>
		public bool Equals(ParameterIdentity pi)
		{
			// Casting to object avoids the overloaded == operator, which would call back into
			// Equals.
			if ((object)pi == null)
			{
				return false;
			}

			// handle the ref equal case now
			if ((object)this == (object)pi)
			{
				return true;
			}

			// reference type identity tests failed and they are the same type
			if (GetType() != pi.GetType())
			{
				return false;
			}

			return Number == pi.Number && Index == pi.Index;
		}

		//override object.GetHashCode
		public override int GetHashCode()
		{
			// XOR is cheap but collides for swapped pairs: number 1 with index 2 and number 2 with
			// index 1 both hash to 3.
			return Number ^ Index;
		}

		//---------------------------------------------------------------------
		// = Operator
		//---------------------------------------------------------------------
		/// <summary>
		/// Override the == operator 
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>
		///   <c>true</c> if [is left equal to right] [the specified left]; otherwise, <c>false</c>.
		/// </returns>
		public static bool operator ==(ParameterIdentity left, ParameterIdentity right)
		{
			// Two nulls are equal; a null left and a non-null right are unequal, and a non-null
			// left passes to Equals, which handles a null right.
			if ((object)left == null)
			{
				if ((object)right == null) return true;

				return false;
			}

			return left.Equals(right);
		}

		//---------------------------------------------------------------------
		// .. Inequality
		//---------------------------------------------------------------------
		/// <summary>
		/// Override != operator
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>
		///   <c>false</c> if [is left equal to right] [the specified left]; otherwise, <c>true</c>: 'Effectively if left != right'.
		/// </returns>
		public static bool operator !=(ParameterIdentity left, ParameterIdentity right)
		{
			return !(left == right);
		}

		//.............................................................................
		/// <summary>
		/// Describes this instance
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "[Number:" + Number + ", Index:" + Index + "]";
		}

		#endregion
	}
}
