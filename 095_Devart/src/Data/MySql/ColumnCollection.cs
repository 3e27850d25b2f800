/*
 * Holds a name and a fixed-size array of TypeKey entries that Add fills in order. Columns returns
 * the whole array, including slots not yet filled.
 */
namespace Devart.Data.MySql {
using System.Data.Common;
using System.Security.Cryptography;
using global::Devart.Common;

	internal class ColumnCollection
	{
		private string name;
		private TypeKey[] parameters;
		private int count;

		internal ColumnCollection(string _name, int paramCount)
		{
			this.name = _name;
			this.parameters = new TypeKey[paramCount];
			this.count = 0;
		}

		internal void Add(TypeKey newparam)
		{
			// Writes at the current count, then advances it; adding more than paramCount entries
			// throws IndexOutOfRangeException.
			parameters[count++] = newparam;
		}

		public string Name { get { return name; } }
		public TypeKey[] Columns { get { return parameters; } }
	}
}
