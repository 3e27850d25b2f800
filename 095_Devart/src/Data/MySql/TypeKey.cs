/*
 * An immutable type description used as a key. Its equality and hash depend only on name and
 * qualifier, so keys that differ only in size, nullability or precision are treated as equal.
 */
namespace Devart.Data.MySql
{
	internal class TypeKey
	{
		private string name;
		private string qualifier;
		private int size;
		private bool isNullable;
		private int precision;

		public TypeKey(string name, string qualifier, int size, bool isNullable, int precision)
		{
			this.name = name;
			this.qualifier = qualifier;
			this.size = size;
			this.isNullable = isNullable;
			this.precision = precision;
		}

		public string Name
		{
			get { return name; }
		}

		public string Qualifier
		{
			get { return qualifier; }
		}

		public int Size
		{
			get { return size; }
		}

		public bool IsNullable
		{
			get { return isNullable; }
		}

		public int Precision
		{
			get { return precision; }
		}

		public override bool Equals(object obj)
		{
			TypeKey other;
			other = obj as TypeKey;
			if (other == null)
			{
				return false;
			}
			return this.Name == other.Name && this.Qualifier == other.Qualifier;
		}

		public override int GetHashCode()
		{
			// Operator precedence makes this (25*h - 35) ^ q. A null name or qualifier throws
			// here, even though Equals accepts nulls.
			return 25 * name.GetHashCode() - 35 ^ qualifier.GetHashCode();
		}

	}
}
