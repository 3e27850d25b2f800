/*
 * Describes one attribute of a composite type. PgSqlCompositeType.FillAttributes builds each
 * instance from a type oid and then sets Name, Length and, for a nested composite attribute,
 * Composite, so these fields are unset until that method finishes.
 */
using System;

namespace Devart.Data.PostgreSql
{
	internal class PgSqlColumn
	{
		internal PgSqlColumn(int oid, PgSqlCompositeType owner, PgSqlConnection connection)
		{
			this.oid = oid;
			this.owner = owner;
			this.Type = DataTypeMap.d(oid);
			// The array flag comes from the connection options only when the internal connection
			// is a PostgreSqlConnection; any other internal connection gives false.
			this.isArray = (connection.InternalConnection is PostgreSqlConnection ? ((PostgreSqlConnection)connection.InternalConnection).Options.an() : false);
		}

		public string ColumnName
		{
			get
			{
				return this.Name;
			}
		}

		internal int Oid
		{
			get
			{
				return this.oid;
			}
		}

		public PgSqlType PgType
		{
			get
			{
				return this.Type;
			}
		}

		public PgSqlCompositeType CompositeType
		{
			get
			{
				return this.Composite;
			}
		}

		/// <summary>
		/// With a nested composite type, the name is that composite's FullName; otherwise it is this column's own type.
		/// </summary>
		public string TypeName
		{
			get
			{
				string result;
				if (this.Composite == null)
				{
					result = PgSqlUtils.PgSqlTypeToString(this.Type);
				}
				else
				{
					result = this.Composite.FullName;
				}
				return result;
			}
		}

		internal bool IsArray
		{
			get
			{
				return this.isArray;
			}
		}

		internal string Name;

		/// <summary>
		/// Either the attribute's column length or, when that is below -1, the type length from the
		/// same metadata row.
		/// </summary>
		internal int Length;

		private int oid;

		internal PgSqlType Type;

		private PgSqlCompositeType owner;

		internal PgSqlCompositeType Composite;

		private bool isArray;
	}
}
