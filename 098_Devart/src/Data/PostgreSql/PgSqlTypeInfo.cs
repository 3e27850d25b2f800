/*
 * Describes a composite (row) type by oid, schema, name and ordered columns, built from the
 * connection's "Types" and "CompositeTypeAttributes" schema collections. Load finds a type by oid
 * and LoadByName finds one by schema and name. Both end in LoadComposite, which builds the
 * instance, fills its columns through LoadAttributes and stores it in a static cache keyed by oid.
 * That cache is shared by all connections and guarded by a lock, so Load reuses an entry only when
 * it came from the same database and host. LoadAttributes calls Load for attributes of composite
 * type, so nested row types load recursively.
 */
using System;

namespace Devart.Data.PostgreSql
{
	using System.Collections;
	using System.Data;

	using Devart.Common;

	internal class PgSqlTypeInfo
	{
		private PgSqlConnection _Connection;
		private RecordColumnCollection _Fields;
		private string _Schema;
		private string _Name;
		private int oid;
		private int _typeLength;
		private RecordColumn _compositeColumn;
		private PgSqlType _pgType;
		private bool _isArrayType;
		private bool _useTextFormat;
		/// <summary>
		/// Static oid-to-type cache shared across connections, locked on each access in this class.
		/// </summary>
		private static Hashtable table = new Hashtable(); // int -> PgSqlTypeInfo

		private PgSqlTypeInfo(int oid, PgSqlConnection connection)
		{
			_Connection = connection;
			this.oid = oid;
		}
		
		~PgSqlTypeInfo() {}
		
		
		internal void SetSchema(string schema) { _Schema = schema; }
		internal void SetName(string name) { _Name = name; }
		internal void SetTypeLength(int length) { _typeLength = length; }
		internal void SetCompositeColumn(RecordColumn column) { _compositeColumn = column; }
		internal void SetPgType(PgSqlType pgType) { _pgType = pgType; }
		internal void SetIsArrayType(bool isArrayType) { _isArrayType = isArrayType; }
		internal void SetOid(int OID)	{ this.oid = OID; }
		
		
		internal static PgSqlTypeInfo FindCached(int oid)
		{
			lock (table)
			{
			if(table.Contains(oid))
				return (PgSqlTypeInfo)table[oid];
			else
				return null;
			}
		}

		
		/// <summary>
		/// Scans every cached type for a case-insensitive match on the qualified name, so PUBLIC.PT
		/// matches public.pt. Returns null when nothing matches.
		/// </summary>
		internal static PgSqlTypeInfo FindByName(string rowType)
		{
			lock (table)
			{
			IDictionaryEnumerator iterator = table.GetEnumerator();
			
			while (iterator.MoveNext())
			{
				PgSqlTypeInfo prt = (PgSqlTypeInfo)iterator.Value;
				if (string.Compare(prt.GetQualifiedName(), rowType, StringComparison.CurrentCultureIgnoreCase) == 0)
					return prt;
			}
			

			iterator.Reset();			
            		
			while (iterator.MoveNext())
			{
				PgSqlTypeInfo prt = (PgSqlTypeInfo)iterator.Value;
				if (string.Compare(prt.GetQualifiedName().ToLower(), rowType.ToLower(), StringComparison.CurrentCultureIgnoreCase) == 0)
					return prt;
			}
			}
            
			return null;
		}


		
		internal static PgSqlTypeInfo Load(int oid, PgSqlConnection conn)
		{
			if (conn == null) return null;
			
			PgSqlTypeInfo res = FindCached(oid);
			// A cached entry counts only when its connection has the same database and host.
			// Otherwise the type is reloaded and the new entry replaces the old one.
			if (res != null && res.GetConnection() != null
				&& res.GetConnection().Database == conn.Database
				&& res.GetConnection().GetHost() == conn.GetHost()) return res;
			
			// Simple types have no attribute list, so no type info is built for them.
			if (PgSqlTypeMap.IsSimpleType(oid)) return null;
			
			ConnectionState connstate = conn.State;
			try
			{
				// Opens the connection if needed and returns it to its earlier state in finally.
				// Any failure, including a missing type, yields null.
				if (connstate != ConnectionState.Open) conn.Open();
				
				string[] values = null;
				values = new string[5] 
				{ "%", "%", "%", "c", ((uint)oid).ToString() };

				DataTable tbl = conn.GetSchema("Types", values);
				if (tbl == null || tbl.Rows.Count == 0) return null;

				string schema = (string)tbl.Rows[0]["schema"];
				string name = (string)tbl.Rows[0]["name"];

				return LoadComposite(oid, conn, schema, name);

			}
			catch { return null; }
			finally{ conn.RestoreState(connstate); }
		}

		
		internal static PgSqlTypeInfo LoadByName(string schema, string typename, PgSqlConnection conn)
		{
			ConnectionState connstate = conn.State;
			try
			{
				if (connstate != ConnectionState.Open) conn.Open();
				
				// Unlike Load, this method lets errors reach the caller, including the exception
				// for an empty type name. Only a type that cannot be found yields null.
				if (ConnectionStringUtils.IsEmpty(typename))
					throw new Exception(ErrorMessages.GetString("ERROR"));
			
				string[] values = null;
				if (ConnectionStringUtils.IsEmpty(schema))
					schema = null;
				values = new string[4] { schema, typename, "%", "c" };
				
				DataTable tbl = conn.GetSchema("Types", values);
			
				// A miss is retried once with the type name lowercased, so MyType can find mytype.
				if (tbl == null || tbl.Rows.Count == 0)
				{
					values = new string[4] { schema, typename.ToLower(), "%", "c" };
					tbl = conn.GetSchema("Types", values);
					if (tbl == null || tbl.Rows.Count == 0) return null;
				}
                
				// The oid and the names kept come from the schema row, not from the arguments.
				int oid = (int)tbl.Rows[0]["oid"];
				schema = (string)tbl.Rows[0]["schema"];
				typename = (string)tbl.Rows[0]["name"];
			
				return LoadComposite(oid, conn, schema, typename);
			}
			finally{ conn.RestoreState(connstate); }
		}

		
		private static PgSqlTypeInfo LoadComposite(int OID, PgSqlConnection conn, 
					string schema, string rowType)
		{
            string[] values = new string[3]{ rowType, schema, ((uint)OID).ToString() };
			DataTable dt = conn.GetSchema("CompositeTypeAttributes", values);
			// A type without attribute rows is not cached and yields null.
			if (dt == null || dt.Rows.Count == 0)
				return null;
			
			PgSqlTypeInfo res = new PgSqlTypeInfo(OID, conn); 
			res.SetSchema(schema);
			res.SetName(rowType);
			LoadAttributes(res, dt);

			lock (table)
			{
			// A newer load replaces any existing entry for the same oid.
			if (!table.Contains(OID))
				table.Add(OID, res);
			else 
				table[OID] = res;
			}
			
			return res;
		}

		
		internal static void LoadAttributes(PgSqlTypeInfo rows_type, DataTable table)
		{
			if (table == null || table.Rows.Count == 0) return;

			// Columns are rebuilt from scratch in row order. That order fixes the positions used
			// by the int indexers and by record parsing.
			rows_type.GetColumns().Clear();

			rows_type.GetConnection().GetConnectionParameters().GetRParameters().PopulateClear();

			for (int i = 0; i < table.Rows.Count; i++)
			{
				DataRow row = table.Rows[i];
				PgSqlTypeInfo another_rows_type = null;

				string typeType = row["typetype"] as string;

				string attname = row["name"] as string;
				int type_id = (int)row["oid"];
				int attr_lenth = (int)row["columnlength"];

				// Attributes of composite type get their own type info through Load, which can use
				// the cache. A null result leaves CompositeType null.
				if (typeType == "composite")
					another_rows_type = PgSqlTypeInfo.Load(type_id, rows_type.GetConnection());

				// A single attribute of a population type switches the whole type to the text form
				// in PgSqlRecord.ToBinary.
				if (PgSqlTypeMap.IsPopulationTypes(type_id))
					rows_type.SetUseTextFormat(true);
				
				RecordColumn field = new RecordColumn(
					(int)PgSqlTypeMap.GetBaseTypeId(type_id, true), 
					rows_type,
					rows_type._Connection);
				
				rows_type.GetColumns().Add(field);
				field.CompositeType = another_rows_type;
				field.ColumnName = attname;
				field.ColumnLength = attr_lenth;

				// A column length below -1 falls back to the attribute's typelength.
				if (field.ColumnLength < -1)
					field.ColumnLength = Convert.ToInt32(row["typelength"]);
			}
		}
		
		
		public PgSqlRecord CreateRecord(string value)
		{
			return PgSqlRecord.FromText(this, value);
		}

		public override bool Equals(object value)
		{
			// Returns false when value is not a PgSqlTypeInfo. With connections on both sides, the
			// database, host and oid must all match.
			PgSqlTypeInfo other = value as PgSqlTypeInfo;
			if (other == null) return false;
			// If either side lacks a connection, only the oids are compared.
			if (GetConnection() != null && other.GetConnection() != null)
			{
				if (GetConnection().Database == other.GetConnection().Database
					&& GetConnection().GetHost() == other.GetConnection().GetHost()
					&& other.GetOid() == GetOid())
					return true;
			}
			else if (other.GetOid() == GetOid())
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			// Hashing by oid matches Equals, which never treats types with different oids as
			// equal.
			return oid;
		}

		internal PgSqlConnection GetConnection()
		{
			return _Connection;
		}

		internal bool GetUseTextFormat()
		{
			return _useTextFormat;
		}

		internal void SetUseTextFormat(bool useTextFormat)
		{
			_useTextFormat = useTextFormat;
		}

		/// <summary>
		/// Splits on dots, keeping the last part as the type name and the part before it as the
		/// schema, so "db.public.pt" gives schema public and name pt. An empty name throws
		/// PgSqlException, and an unknown type gives null.
		/// </summary>
		public static PgSqlTypeInfo Resolve(string name, PgSqlConnection connection)
		{
			if (ConnectionStringUtils.IsEmpty(name))
				throw new PgSqlException(ErrorMessages.GetString("ParameterMissing"));

			string schema = null;
			string[] parts = name.Split(new char[] { '.' });
			if (parts.Length == 1)
				name = parts[0];
			else
			{
				name = parts[parts.Length - 1];
				schema = parts[parts.Length - 2];
			}
			return LoadByName(schema, name, connection);
		}
		
		public string GetQualifiedName()
        {
			// Schema public and name pt give public.pt, while an empty schema gives just the name.
			return _Schema + (_Schema == string.Empty ? string.Empty : ".") + _Name;
		}

		public RecordColumnCollection GetColumns()
		{
			// Creates the column list on first use, then returns that same list to every caller.
			if (_Fields == null) _Fields = new RecordColumnCollection();
			return _Fields;
		}
		
		public int GetOid()
		{
			return oid;
		}
	}
}//Devart.Data.PostgreSql namespace
