/*
 * Holds an int together with an extra int and converts to and from int; converting from an int
 * sets Extra to zero.
 */
namespace ksqU
{
	internal struct IntPair
	{
		public int Value;
		public int Extra;

		public IntPair(int value)
		{
			Value = value;
			Extra = 0;
		}

		public IntPair(int value, int extra)
		{
			Value = value;
			Extra = extra;
		}

		public static implicit operator int(IntPair pair)
		{
			return pair.Value;
		}

		public static implicit operator IntPair(int value)
		{
			return new IntPair(value);
		}

		public override int GetHashCode()
		{
			return this.Value + this.Extra * 344454037 ^ this.Value;
		}

		public override bool Equals(object obj)
		{
			// Unboxes obj directly, so obj must be an IntPair, and equality needs both fields to
			// match.
			IntPair other = (IntPair)obj;
			return this.Value == other.Value && this.Extra == other.Extra;
		}
	}
}
