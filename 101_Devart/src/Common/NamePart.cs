/*
 * Holds one name, optionally qualified by schema, database and server, or a raw expression
 * instead, each with an optional alias, plus the source positions it inherits from
 * PositionedClause. Each setter stores its value and then calls Invalidate. Render joins the
 * stored fields back into text, and Equals and GetHashCode compare the same five name fields.
 */
namespace Devart.Common
{
	internal sealed class NamePart : PositionedClause
	{
		private string server;

		private string database;

		private string schema;

		private string name;

		private string alias;

		private string expression;

		/// <summary>
		/// Single-name form: server, database, schema and alias become empty strings, expression is
		/// null and both positions are -1.
		/// </summary>
		public NamePart(string name) : this(string.Empty, string.Empty, string.Empty, name, string.Empty)
		{
		}

		public NamePart(string database, string schema, string name, string alias) : this(string.Empty, database, schema, name, alias, null, -1, -1)
		{
		}

		public NamePart(string server, string database, string schema, string name, string alias) : this(server, database, schema, name, alias, null, -1, -1)
		{
		}

		internal NamePart(string server, string database, string schema, string name, string alias, string expression, int start, int end)
		{
			this.server = server;
			this.database = database;
			this.schema = schema;
			this.name = name;
			this.expression = expression;
			this.StartIndex = start;
			base.EndIndex = end;
			this.alias = alias;
		}

		public string Server()
		{
			return this.server;
		}

		public void Server(string value)
		{
			this.server = value;
			this.Invalidate();
		}

		public string Database()
		{
			return this.database;
		}

		public void Database(string value)
		{
			this.database = value;
			this.Invalidate();
		}

		public string Schema()
		{
			return this.schema;
		}

		public void Schema(string value)
		{
			this.schema = value;
			this.Invalidate();
		}

		public string Name()
		{
			return this.name;
		}

		public void Name(string value)
		{
			this.name = value;
			this.Invalidate();
		}

		public string Alias()
		{
			return this.alias;
		}

		public void Alias(string value)
		{
			this.alias = value;
			this.Invalidate();
		}

		public string Expression()
		{
			return this.expression;
		}

		/// <summary>
		/// A non-null expression nulls server, database, schema and name but keeps alias; setting
		/// null afterwards brings none of them back.
		/// </summary>
		public void Expression(string value)
		{
			this.expression = value;
			if (this.expression != null)
			{
				this.server = null;
				this.database = null;
				this.schema = null;
				this.name = null;
			}
			this.Invalidate();
		}

		public override string ToString()
		{
			return this.Render(" ");
		}

		/// <summary>
		/// A non-empty expression wins over the name fields. Database and server are prefixed only
		/// when schema is non-empty: with server s, database d, schema x, name t, alias a and
		/// separator " ", the result is "s.d.x.t a", and with an empty schema it is "t a". A null
		/// separator drops the alias.
		/// </summary>
		internal override string Render(string separator)
		{
			string text = ((separator == null || ConnectionStringHelper.IsNullOrEmpty(this.alias)) ? null : (separator + this.alias));
			if (!ConnectionStringHelper.IsNullOrEmpty(this.Expression()))
			{
				return this.expression + text;
			}
			text = this.name + text;
			if (!ConnectionStringHelper.IsNullOrEmpty(this.schema))
			{
				text = this.schema + "." + text;
				if (!ConnectionStringHelper.IsNullOrEmpty(this.database))
				{
					text = this.database + "." + text;
				}
				if (!ConnectionStringHelper.IsNullOrEmpty(this.server))
				{
					text = this.server + "." + text;
				}
			}
			return text;
		}

		/// <summary>
		/// The type must match exactly, and the five name fields are compared as strings;
		/// expression and positions take no part, so two expression parts with the same alias can
		/// compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || base.GetType() != obj.GetType())
			{
				return false;
			}
			NamePart other = (NamePart)obj;
			if (other.alias != this.alias || other.name != this.name || other.database != this.database || other.schema != this.schema)
			{
				return false;
			}
			return other.server == this.server;
		}

		/// <summary>
		/// Hashes the same five fields Equals compares, treating null as empty, so parts that are
		/// equal always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return (this.server ?? string.Empty).GetHashCode() ^ (this.database ?? string.Empty).GetHashCode() ^ (this.schema ?? string.Empty).GetHashCode() ^ (this.name ?? string.Empty).GetHashCode() ^ (this.alias ?? string.Empty).GetHashCode();
		}
	}
}
