/*
 * Wraps any value as an identifier whose equality, hash code, text and ordering all come from that
 * value. Equality against a plain object compares it with the wrapped value directly, so new
 * ObjectId(5).Equals(5) is true.
 */
using System;

namespace Devart.SytaTor
{
	public class ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
	{
		protected object val;

		public ObjectId(object val)
		{
			this.val = val;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObjectId)
				return this.Equals(obj as ObjectId);
			return val.Equals(obj);
		}

		public override int GetHashCode()
		{
			return this.val.GetHashCode();
		}

		public override string ToString()
		{
			return val.ToString();
		}

		public static bool operator ==(ObjectId op1, ObjectId op2)
		{
			if ((object)op1 != null)
				return op1.Equals(op2);
			// Reached only when op1 is null, so the result is true only if op2 is also null.
			return (object)op1 == (object)op2;
		}

		public static bool operator !=(ObjectId op1, ObjectId op2)
		{
			if ((object)op1 != null)
				return !op1.Equals(op2);
			return (object)op1 != (object)op2;
		}


		#region IEquatable<ObjectId> Members

		public bool Equals(ObjectId other)
		{
			if ((object)other == null)
				return false;
			return this.val.Equals(other.val);
		}

		#endregion


		public int CompareTo(ObjectId other)
		{
			// Needs a non-null other and a wrapped value that implements IComparable, or the cast
			// throws InvalidCastException.
			return ((IComparable)this.val).CompareTo(other.val);
		}

	}
}
