/*
 * Holds one object reference from a SQL text, either as name parts (catalog, schema, name) with an
 * alias or as a free expression, plus optional text placed before and after it. ToString assembles
 * these into SQL text, while Equals and GetHashCode compare only the name parts and the alias.
 * Each property setter also calls the inherited h(). The internal constructor stores the offset
 * and length in the inherited fields dpu and b, and the public constructors pass -1 for both.
 */
namespace Devart.Common
{
	internal sealed class ObjectName2 : co
	{
		private string catalog;

		private string schema;

		private string name;

		private string alias;

		private string expression;

		/// <summary>
		/// Writing these fields directly skips the h() call that the Prefix and Suffix setters
		/// make.
		/// </summary>
		internal string PrefixValue;

		internal string SuffixValue;

		/// <summary>
		/// Catalog, schema and alias start as empty strings, and expression starts as null.
		/// </summary>
		public ObjectName2(string name)
			: this(string.Empty, string.Empty, name, string.Empty)
		{
		}

		public ObjectName2(string schema, string name, string alias)
			: this(string.Empty, schema, name, alias, null, -1, -1)
		{
		}

		public ObjectName2(string catalog, string schema, string name, string alias)
			: this(catalog, schema, name, alias, null, -1, -1)
		{
		}

		internal ObjectName2(string catalog, string schema, string name, string alias, string expression, int offset, int length)
		{
			this.catalog = catalog;
			this.schema = schema;
			this.name = name;
			this.alias = alias;
			this.expression = expression;
			base.dpu = offset;
			base.b = length;
		}

		public string Catalog
		{
			get
			{
				return this.catalog;
			}
			set
			{
				this.catalog = value;
				this.h();
			}
		}

		public string Schema
		{
			get
			{
				return this.schema;
			}
			set
			{
				this.schema = value;
				this.h();
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
				this.h();
			}
		}

		public string Alias
		{
			get
			{
				return this.alias;
			}
			set
			{
				this.alias = value;
				this.h();
			}
		}

		public string Expression
		{
			get
			{
				return this.expression;
			}
			set
			{
				this.expression = value;
				if (this.expression != null)
				{
					// A non-null expression replaces the name parts, which are cleared to null
					// while the alias is kept; setting null clears nothing.
					this.schema = (this.catalog = (this.name = null));
				}
				this.h();
			}
		}

		public string Prefix
		{
			get
			{
				return this.PrefixValue;
			}
			set
			{
				this.PrefixValue = value;
				this.h();
			}
		}

		public string Suffix
		{
			get
			{
				return this.SuffixValue;
			}
			set
			{
				this.SuffixValue = value;
				this.h();
			}
		}

		public override string ToString()
		{
			// s holds the alias with a leading space; when s is null, the concatenations below add
			// nothing for it.
			string s = (!ConnectionHelper.g(this.alias)) ? (" " + this.alias) : null;
			string text = "";
			// The branch depends on ConnectionHelper.g for the expression, and the first branch
			// builds the text from the name parts. Example: schema "main", name "t", alias "x" and
			// a catalog for which g holds yield "main.t x".
			bool flag = ConnectionHelper.g(this.expression);
			if (flag)
			{
				if (!ConnectionHelper.g(this.schema))
				{
					if (ConnectionHelper.g(this.catalog))
					{
						text = this.schema + "." + this.name + s;
					}
					else
					{
						string[] array = new string[6];
						array[0] = this.catalog;
						array[1] = ".";
						array[2] = this.schema;
						array[3] = ".";
						array[4] = this.name;
						array[5] = s;
						text = string.Concat(array);
					}
				}
				else
				{
					text = this.name + s;
				}
				// Prefix and suffix wrap the text with one space on each side, giving "Prefix text
				// Suffix"; the suffix is only added along with the prefix.
				flag = ConnectionHelper.g(this.PrefixValue);
				if (!flag)
				{
					string[] array2 = new string[5];
					array2[0] = this.PrefixValue;
					array2[1] = " ";
					array2[2] = text;
					array2[3] = " ";
					array2[4] = this.SuffixValue;
					text = string.Concat(array2);
				}
				return text;
			}
			// On the expression path the text is the expression followed by the alias.
			text = this.expression + s;
			flag = ConnectionHelper.g(this.PrefixValue);
			if (!flag)
			{
				string[] array3 = new string[5];
				array3[0] = this.PrefixValue;
				array3[1] = " ";
				array3[2] = text;
				array3[3] = " ";
				array3[4] = this.SuffixValue;
				text = string.Concat(array3);
			}
			return text;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || base.GetType() != obj.GetType())
			{
				return false;
			}
			ObjectName2 other = (ObjectName2)obj;
			// Comparison is ordinal and case-sensitive. Expression, prefix, suffix, offset and
			// length are ignored, so two items whose parts were cleared by the Expression setter
			// compare equal whenever their aliases match.
			return other.alias == this.alias && other.name == this.name && other.schema == this.schema && other.catalog == this.catalog;
		}

		public override int GetHashCode()
		{
			// Nulls hash as empty strings; because the four hashes are XORed, values swapped
			// between parts give the same hash.
			return (this.catalog ?? string.Empty).GetHashCode() ^ (this.schema ?? string.Empty).GetHashCode() ^ (this.name ?? string.Empty).GetHashCode() ^ (this.alias ?? string.Empty).GetHashCode();
		}
	}
}
