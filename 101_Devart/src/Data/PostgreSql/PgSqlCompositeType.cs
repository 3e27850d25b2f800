/*
 * Loads PostgreSQL composite types from the connection's schema metadata and keeps them in a
 * static cache keyed by oid. Get splits a dotted name and calls FindByName, which looks the type
 * up in the "Types" collection and hands its oid, schema and name to Load; GetById starts from an
 * oid instead and tries the cache first. Load reads the "CompositeTypeAttributes" collection,
 * builds the instance and lets FillAttributes create a PgSqlColumn per attribute, calling GetById
 * again for nested composite attributes, then stores the result in the cache. Both lookups open a
 * closed connection for the query and restore its earlier state afterwards.
 */
using System;
using System.Collections;
using System.Data;
using Devart.Common;
using Devart.Data;
namespace Devart.Data.PostgreSql
{
	internal class PgSqlCompositeType
	{
		/// <summary>
		/// Private, so instances are only built by Load, which sets schema, name and columns before
		/// putting them in the cache.
		/// </summary>
		private PgSqlCompositeType(int oid,PgSqlConnection connection)
		{
			this.connection = connection;
			this.oid = oid;
		}

		~PgSqlCompositeType()
		{
		}

		internal void SetSchemaName(string schemaName)
		{
			this.schemaName = schemaName;
		}

		internal void SetName(string name)
		{
			this.name = name;
		}

		internal void SetDimensions(int dimensions)
		{
			this.dimensions = dimensions;
		}

		internal void SetElementColumn(PgSqlColumn column)
		{
			this.elementColumn = column;
		}

		internal void SetPgType(PgSqlType pgType)
		{
			this.pgType = pgType;
		}

		internal void SetIsArray(bool isArray)
		{
			this.isArray = isArray;
		}

		internal void SetOid(int oid)
		{
			this.oid = oid;
		}

		/// <summary>
		/// Reads the shared cache by oid alone and returns null on a miss; it does not check which
		/// server the entry came from, which GetById does itself.
		/// </summary>
		internal static PgSqlCompositeType GetCachedById(int oid)
		{
			PgSqlCompositeType result;
			if (PgSqlCompositeType.cache.Contains(oid))
			{
				result = (PgSqlCompositeType.cache[oid] as PgSqlCompositeType);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Matches on FullName, ignoring case, while holding the cache's SyncRoot, the same lock
		/// Load takes to write. Hashtable enumeration order is unspecified, so if two cached types
		/// share a full name, which one is returned is not fixed.
		/// </summary>
		internal static PgSqlCompositeType GetCachedByName(string name)
		{
			lock (PgSqlCompositeType.cache.SyncRoot)
			{
            IDictionaryEnumerator dictionaryEnumerator = PgSqlCompositeType.cache.GetEnumerator();
			while (dictionaryEnumerator.MoveNext())
			{
				PgSqlCompositeType compositeType = dictionaryEnumerator.Value as PgSqlCompositeType;
				PgSqlCompositeType result;
				if (string.Compare(compositeType.FullName, name, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					result = compositeType;
					return result;
				}
			}
			dictionaryEnumerator.Reset();
			while (dictionaryEnumerator.MoveNext())
			{
				PgSqlCompositeType compositeType2 = dictionaryEnumerator.Value as PgSqlCompositeType;
				if (string.Compare(compositeType2.FullName.ToLower(), name.ToLower(), StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					PgSqlCompositeType result = compositeType2;
					return result;
				}
			}
			return null;
			}
        }

        internal static PgSqlCompositeType GetById(int oid, PgSqlConnection connection)
        {
            PgSqlCompositeType result;
            if (connection == null)
            {
                result = null;
            }
            else
            {
                PgSqlCompositeType cached = PgSqlCompositeType.GetCachedById(oid);
                // A cached entry is reused only when its connection points at the same database,
                // host and port; otherwise the type is looked up again and Load replaces the cache
                // entry under the same oid.
                if (cached != null && cached.Connection != null && cached.Connection.Database == connection.Database && cached.Connection.Host == connection.Host && cached.Connection.Port == connection.Port)
                {
                    result = cached;
                }
                else if (DataTypeMap.h(oid))
                {
                    result = null;
                }
                else
                {
                    ConnectionState state = connection.State;
                    try
                    {
                        if (state != ConnectionState.Open)
                        {
                            connection.Open();
                        }
                        string[] restrictions = null;
                        // The oid is written as unsigned so that oids above int.MaxValue, held
                        // here as negative ints, match the server's text; for example -1 becomes
                        // "4294967295".
                        restrictions = new string[]{"%", "%", "%", "c", ((uint)oid).ToString()};
                        DataTable schema = connection.GetSchema("Types", restrictions);
                        if (schema == null || schema.Rows.Count == 0)
                        {
                            result = null;
                        }
                        else
                        {
                            string text = (string)schema.Rows[0]["schema"];
                            string text2 = (string)schema.Rows[0]["name"];
                            result = PgSqlCompositeType.Load(oid, connection, text, text2);
                        }
                    }
                    catch
                    {
                        // Any failure while looking up or loading gives null rather than an
                        // exception, unlike FindByName, which lets errors through.
                        result = null;
                    }
                    finally
                    {
                        // Returns the connection to the state captured before the open, so a
                        // connection closed on entry is closed again.
                        connection.RestoreState(state);
                    }
                }
            }
            return result;
        }

        internal static PgSqlCompositeType FindByName(string schemaName, string name, PgSqlConnection connection)
        {
            ConnectionState state = connection.State;
			try
			{
				if (state != ConnectionState.Open)
				{
					connection.Open();
				}
				if (ConnectionStringHelper.g(name))
				{
					throw new Exception(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("ERROR"));
				}
				string[] restrictions = null;
				if (ConnectionStringHelper.g(schemaName))
				{
					schemaName = null;
				}
				restrictions = new string[]{schemaName, name, "%", "c"};
				DataTable schema = connection.GetSchema("Types", restrictions);
				if (schema == null || schema.Rows.Count == 0)
				{
					// Retried with the name in lower case, the form PostgreSQL stores unquoted
					// identifiers in, so "Address" still finds a type created as address.
					restrictions = new string[]{schemaName, name.ToLower(), "%", "c"};
					schema = connection.GetSchema("Types", restrictions);
					if (schema == null || schema.Rows.Count == 0)
					{
						return null;
					}
				}
				// If several rows match, such as the same name in different schemas when no schema
				// was given, the first row is taken; schema and name take the server's spelling
				// before Load.
				int num = (int)schema.Rows[0]["oid"];
				schemaName = (string)schema.Rows[0]["schema"];
				name = (string)schema.Rows[0]["name"];
				return PgSqlCompositeType.Load(num, connection, schemaName, name);
			}
			finally
			{
				connection.RestoreState(state);
			}
		}

		private static PgSqlCompositeType Load(int oid, PgSqlConnection connection, string schemaName, string name)
		{
			// Restriction order here is name, schema, oid, unlike the Types queries, which put the
			// schema first.
			string[] restrictions = new string[]{name, schemaName, ((uint)oid).ToString()};
			DataTable schema = connection.GetSchema("CompositeTypeAttributes", restrictions);
			PgSqlCompositeType result;
			// No attribute rows means no type: null is returned and nothing is cached.
			if (schema == null || schema.Rows.Count == 0)
			{
				result = null;
			}
			else
			{
				PgSqlCompositeType compositeType = new PgSqlCompositeType(oid, connection);
				compositeType.SetSchemaName(schemaName);
				compositeType.SetName(name);
				// Attributes are filled before the lock is taken, so nested lookups inside
				// FillAttributes can run Load and take the lock themselves while this call does
				// not hold it.
				PgSqlCompositeType.FillAttributes(compositeType, schema);
				lock (PgSqlCompositeType.cache.SyncRoot)
				{
				// An existing entry for the oid is overwritten, so the latest load wins for every
				// connection.
				if (!PgSqlCompositeType.cache.Contains(oid))
				{
					PgSqlCompositeType.cache.Add(oid, compositeType);
				}
				else
				{
					PgSqlCompositeType.cache[oid] = compositeType;
				}
				}
				result = compositeType;
			}
			return result;
		}

		internal static void FillAttributes(PgSqlCompositeType compositeType, DataTable attributes)
		{
			if (attributes != null && attributes.Rows.Count != 0)
			{
				// Columns are cleared first, so filling the same instance again replaces them
				// rather than appending.
				compositeType.Columns.Clear();
				compositeType.Connection.GetInternalConnection();
				for (int i = 0; i < attributes.Rows.Count; i++)
				{
					DataRow dataRow = attributes.Rows[i];
					PgSqlCompositeType nestedType = null;
					string typeType = dataRow["typetype"] as string;
					string columnName = dataRow["name"] as string;
					int num = (int)dataRow["oid"];
					int num2 = (int)dataRow["columnlength"];
					// A nested composite is resolved through GetById; if that lookup fails the
					// column gets no Composite and the data table code treats it as a plain field.
					if (typeType == "composite")
					{
						nestedType = PgSqlCompositeType.GetById(num, compositeType.Connection);
					}
					if (DataTypeMap.c(num))
					{
						compositeType.IsLoaded = true;
					}
					// The oid given to the column is the value mapped by DataTypeMap.a, cast to
					// int, not the raw attribute oid.
					int columnType = (int)DataTypeMap.a(num, true);
					PgSqlColumn column = new PgSqlColumn(columnType, compositeType, compositeType.connection);
					compositeType.Columns.Add(column);
					column.Composite = nestedType;
					column.Name = columnName;
					column.Length = num2;
					// A column length of -1 is kept; anything below it, such as -2, falls back to
					// the row's typelength value.
					if (column.Length < -1)
					{
						column.Length = Convert.ToInt32(dataRow["typelength"]);
					}
				}
			}
		}

		public PgSqlRow CreateRow(string value)
		{
			return PgSqlRow.Parse(this, value);
		}

		/// <summary>
		/// With both connections set, equality needs the same database, host and oid; if either
		/// connection is null only the oids are compared.
		/// </summary>
		public override bool Equals(object value)
		{
			PgSqlCompositeType other = (PgSqlCompositeType)value;
			bool result;
			if (this.Connection != null && other.Connection != null)
			{
				if (this.Connection.Database == other.Connection.Database && this.Connection.Host == other.Connection.Host && other.Oid == this.Oid)
				{
					result = true;
					return result;
				}
			}
			else if (other.Oid == this.Oid)
			{
				result = true;
				return result;
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Hashes on the oid, so two instances that Equals calls equal hash the same.
		/// </summary>
		public override int GetHashCode()
		{
			return this.oid;
		}

		internal PgSqlConnection Connection
		{
			get
			{
				return this.connection;
			}
		}

		internal bool IsLoaded
		{
			get
			{
				return this.isLoaded;
			}
			set
			{
				this.isLoaded = value;
			}
		}

		/// <summary>
		/// Only the last two dot-separated parts are used: "public.address" gives schema public and
		/// name address, "db.public.address" drops db, and "address" leaves the schema null.
		/// </summary>
		public static PgSqlCompositeType Get(string typeName, PgSqlConnection connection)
		{
			if (ConnectionStringHelper.g(typeName))
			{
				throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("ParameterMissing"));
			}
			string text = null;
			string[] array = typeName.Split(new char[]{'.'});
			if (array.Length == 1)
			{
				typeName = array[0];
			}
			else
			{
				typeName = array[array.Length - 1];
				text = array[array.Length - 2];
			}
			return PgSqlCompositeType.FindByName(text, typeName, connection);
		}

		public string FullName
		{
			get
			{
				// An empty schema gives just the name, so "" with "address" gives "address", while
				// "public" gives "public.address".
				return this.schemaName + (this.schemaName == string.Empty ? string.Empty : ".") + this.name;
			}
		}

		public ColumnCollection Columns
		{
			get
			{
				if (this.columns == null)
				{
					this.columns = new ColumnCollection();
				}
				return this.columns;
			}
		}

		public int Oid
		{
			get
			{
				return this.oid;
			}
		}

		private PgSqlConnection connection;

		private ColumnCollection columns;

		private string schemaName;

		private string name;

		private int oid;

		private int dimensions;

		private PgSqlColumn elementColumn;

		private PgSqlType pgType;

		private bool isArray;

		private bool isLoaded;

		/// <summary>
		/// Shared by every connection and thread in the process and keyed only by oid; Load's
		/// writes and the name scan lock its SyncRoot.
		/// </summary>
		private static Hashtable cache = new Hashtable();
	}
}
