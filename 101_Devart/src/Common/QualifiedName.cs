/*
 * Holds one possibly qualified object name from a SQL text, either as server, database, name and
 * alias parts or as a free expression, plus an optional prefix and suffix. ToString turns it back
 * into text. Every property setter stores its value and then calls Invalidate from the base clause
 * type, so each change is followed by that call. Positions default to -1 when not given, and
 * equality and hashing look only at the four name parts.
 */
namespace Devart.Common
{
	#region либы

	using System.Security.Permissions;

	using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
	using Microsoft.SqlServer.Dts.Design;
	using Microsoft.SqlServer.Dts.Runtime;
	using Microsoft.SqlServer.Dts.Runtime.Wrapper;
	using Microsoft.SqlServer.Dts;
	using Microsoft.SqlServer.Dts.Pipeline;

	#endregion


	internal sealed class QualifiedName : PositionedClause
	{
		// Поля
		private string server;
		private string database;
		private string name;
		private string alias;
		private string expression;
		internal string prefix;
		internal string suffix;

		// Методы
		#region QualifiedName(string name)

		public QualifiedName(string name)
			: this(string.Empty, string.Empty, name, string.Empty)
		{
		}

		#endregion
		#region QualifiedName(string database, string name, string alias)

		/// <summary>
		/// Leaves the server empty and the positions at -1, the value the collection's indexer
		/// treats as having no position.
		/// </summary>
		public QualifiedName(string database, string name, string alias)
			: this(string.Empty, database, name, alias, null, -1, -1)
		{
		}

		#endregion
		#region QualifiedName(string server, string database, string name, string alias)

		public QualifiedName(string server, string database, string name, string alias)
			: this(server, database, name, alias, null, -1, -1)
		{
		}

		#endregion
		#region QualifiedName(string server, string database, string name, string alias, string expression, int startPosition, int endPosition)

		/// <summary>
		/// The expression is stored as given and does not clear the other parts here, unlike the
		/// Expression setter; ToString still prefers a non-empty expression.
		/// </summary>
		internal QualifiedName(string server, string database, string name, string alias, string expression, int startPosition, int endPosition)
		{
			this.server = server;
			this.database = database;
			this.name = name;
			this.alias = alias;
			this.expression = expression;
			StartIndex = startPosition;
			EndIndex = endPosition;
		}

		#endregion

		#region Server

		public string Server
		{
			get
			{
				return server;
			}
			set
			{
				server = value;
				Invalidate();
			}
		}

		#endregion
		#region Database

		public string Database
		{
			get
			{
				return database;
			}
			set
			{
				database = value;
				Invalidate();
			}
		}

		#endregion
		#region Name

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				Invalidate();
			}
		}

		#endregion
		#region Alias

		public string Alias
		{
			get
			{
				return alias;
			}
			set
			{
				alias = value;
				Invalidate();
			}
		}

		#endregion
		#region Expression

		public string Expression
		{
			get
			{
				return expression;
			}
			set
			{
				expression = value;
				if (expression != null)
				{
					// Setting a non-null expression clears server, database and name so the object
					// describes one form only; the alias, prefix and suffix are kept.
					name = database = (server = null);
				}
				Invalidate();
			}
		}

		#endregion
		#region Prefix

		public string Prefix
		{
			get
			{
				return prefix;
			}
			set
			{
				prefix = value;
				Invalidate();
			}
		}

		#endregion
		#region Suffix

		public string Suffix
		{
			get
			{
				return suffix;
			}
			set
			{
				suffix = value;
				Invalidate();
			}
		}

		#endregion
		#region ToString()

		public override string ToString()
		{
			// The alias, when present, is joined with one space, e.g. alias "t" gives " t".
			string text = ConnectionStringHelper.IsNullOrEmpty(alias) ? string.Empty : (" " + alias);
			string text2 = "";
			if (!ConnectionStringHelper.IsNullOrEmpty(expression))
			{
				text2 = expression + text;
				return (ConnectionStringHelper.IsNullOrEmpty(prefix) ? text2 : string.Format("{0} {1} {2}", prefix, text2, suffix));
			}
			// The server is written only when a database is present: server "s", database "d" and
			// name "n" give "s.d.n", while server "s" with no database gives just "n".
			text2 = !ConnectionStringHelper.IsNullOrEmpty(database) ?
						(!ConnectionStringHelper.IsNullOrEmpty(server) ?
							string.Format("{0}.{1}.{2}{3}", server, database, name, text) :
							string.Format("{0}.{1}{2}", database, name, text)) :
						string.Format("{0}{1}", name, text);
			// A non-empty prefix wraps the result with single spaces even when the suffix is
			// empty, e.g. prefix "ONLY" gives "ONLY d.n " with a trailing space.
			return (ConnectionStringHelper.IsNullOrEmpty(prefix) ? text2 : string.Format("{0} {1} {2}", prefix, text2, suffix));
		}

		#endregion
		#region Equals(object obj)

		/// <summary>
		/// Compares only alias, name, database and server, using ordinal string equality. Two names
		/// that differ only in expression, prefix, suffix or position are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if ((obj == null) || (GetType() != obj.GetType()))
			{
				return false;
			}
			QualifiedName other = (QualifiedName)obj;
			return (((other.alias == alias) && (other.name == name)) && ((other.database == database) && (other.server == server)));
		}

		#endregion
		#region GetHashCode()

		public override int GetHashCode()
		{
			// XORs the hash codes of the same four parts Equals uses, with null counting as 0, so
			// equal objects give equal hashes.
			return (server == null ? 0 : server.GetHashCode()) ^ ((((database == null ? 0 : database.GetHashCode()) ^ (name == null ? 0 : name.GetHashCode())) ^ (alias == null ? 0 : alias.GetHashCode())));
		}

		#endregion
	}
}
