/*
 * Describes one attribute of a composite type: its name, length, type oid and mapped PgSqlType,
 * its owning row type and, for nested rows, the nested type info.
 */
namespace Devart.Data.PostgreSql
{
	internal class RecordColumn
	{
		internal string ColumnName;
		internal int ColumnLength;
		private int _FieldType;
		internal PgSqlType PgType;
		private PgSqlTypeInfo _Row;
		internal PgSqlTypeInfo CompositeType;
		private bool _binaryFormat;
		internal RecordColumn(int field_type, PgSqlTypeInfo row, PgSqlConnection connection)
		{
			_Row = row;
			_FieldType = field_type;
			PgType = PgSqlTypeMap.OidToPgSqlType(field_type);
			// The binary-format flag comes from the server version only for a Connection2 and is
			// false otherwise.
			_binaryFormat = (connection.GetConnection() is Connection2) ?
				((Connection2)connection.GetConnection()).GetServerVersion().Is8xBackslashes() : 
				false;
		}

		public string GetName()
		{
			return ColumnName;
		}
		
		internal int GetOid()
		{
			return _FieldType;
		}
		
		public PgSqlType GetPgType()
		{
			return PgType;
		}
		
		public PgSqlTypeInfo GetCompositeType()
		{
			return CompositeType;
		}

		/// <summary>
		/// With an owning row, this returns the owner's qualified name rather than a name for the
		/// column's own type.
		/// </summary>
		public string GetTypeName()
		{
			if (_Row == null)
				return PgSqlUtils.PgSqlTypeToString(PgType);
			return _Row.GetQualifiedName();
		}
		
		internal bool GetBinaryFormat()
		{
			return _binaryFormat;
		}
	}
}//Devart.Data.PostgreSql namespace
