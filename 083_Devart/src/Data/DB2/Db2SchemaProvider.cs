/*
 * Answers schema queries for DB2 connections. Functions and FunctionParameters are served directly
 * by calling the SYSIBM procedures SQLFUNCTIONS and SQLFUNCTIONCOLS through a Db2Command. Every
 * other collection goes to the native connection's GetSchema and is then patched: DataTypes gains
 * common-named columns, DataSourceInformation gets a plain parameter-marker format, and
 * MetaDataCollections and Restrictions gain rows describing the two extra collections.
 * GetTrullyCatalog normalises the catalog restriction for both procedure calls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Devart.Data.DB2.Devart.Data.Utilities;

namespace Devart.Data.DB2
{
	internal class Db2SchemaProvider : global::Devart.Common.SchemaProviderBase 
	{
		private const StringComparison CompareInfo = StringComparison.InvariantCultureIgnoreCase;

		#region Constructors
		/// <summary>
		/// GetXMLStream runs inside the base initializer, so it has to be static.
		/// GetManifestResourceStream yields null if the resource name is absent.
		/// </summary>
		public Db2SchemaProvider(string xmlName, string primitivesName)
			: base(GetXMLStream(), xmlName, primitivesName) 
		{
		}
		#endregion
		#region Methods
		#region GetSchemaOverride
        /// <summary>
        /// Collection names match case-insensitively under the invariant culture, so "functions"
        /// takes the same path as "Functions". Only the native path uses factory, and the cast
        /// throws InvalidCastException unless factory is a Db2ProxyConnection.
        /// </summary>
        public override DataTable GetSchema(DbConnection connection, global::Devart.Common.SchemaRequest factory, string collectionName, string[] restrictions)
        {
            global::Devart.Common.CommonHelpers.a(connection);
            if (string.Equals(collectionName, MetaDataCollectionNames.FunctionsCollection, StringComparison.InvariantCultureIgnoreCase))
                return GetFunctions(connection, restrictions);
            else if (string.Equals(collectionName, MetaDataCollectionNames.FunctionParametersCollection, StringComparison.InvariantCultureIgnoreCase))
                return GetFunctionParameters(connection, restrictions);
            else
            {
                Db2ProxyConnection con = (Db2ProxyConnection)factory;
                // Empty strings become null in the caller's own array, changed in place, so the
                // native provider never sees an empty string in a slot.
                if (restrictions != null)
                {                    
                    for (int i = 0; i < restrictions.Length; i++)
                        if (restrictions[i] == string.Empty)
                            restrictions[i] = null;
                }
                DataTable resultDataTable = ((DbConnection)con.GetNativeConnection()).GetSchema(collectionName, restrictions);
                // Adds eight columns with common names and copies each row's native values into
                // them, for example SQL_TYPE_NAME into TypeName and PROVIDER_TYPE into
                // ProviderDbType. IsLong and IsFixedLength come from DB2Utils tests on the type
                // name, and IsBestMatch is true for every row. Columns.Add throws
                // DuplicateNameException if the native table already has one of these names.
                if (string.Equals(collectionName, MetaDataCollectionNames.DataTypes, StringComparison.InvariantCultureIgnoreCase))
                {
        #region DataTypes Columns Fill
    		resultDataTable.Columns.Add("TypeName", typeof(string));
    		resultDataTable.Columns.Add("IsLong", typeof(bool));
    		resultDataTable.Columns.Add("ProviderDbType", typeof(int));
    		resultDataTable.Columns.Add("DataType", typeof(string));
    		resultDataTable.Columns.Add("IsBestMatch", typeof(bool));
    		resultDataTable.Columns.Add("ColumnSize", typeof(int));
    		resultDataTable.Columns.Add("IsFixedLength", typeof(bool));
    		resultDataTable.Columns.Add("CreateParameters", typeof(string));
        	
    		foreach (DataRow row in resultDataTable.Rows)
    		{
                row["TypeName"] = row["SQL_TYPE_NAME"];
    			row["IsLong"] = DB2Utils.IsLargeDataType(row["SQL_TYPE_NAME"].ToString());
    			row["ProviderDbType"] = row["PROVIDER_TYPE"];
                row["DataType"] = row["FRAMEWORK_TYPE"];
                row["IsBestMatch"] = true;
                row["ColumnSize"] = row["COLUMN_SIZE"];
                row["IsFixedLength"] = DB2Utils.IsFixedLengthType(row["SQL_TYPE_NAME"].ToString());
                row["CreateParameters"] = row["CREATE_PARAMS"];
            }
        #endregion
                }

                if (string.Equals(collectionName, MetaDataCollectionNames.DataSourceInformation, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (resultDataTable.Columns.Contains("ParameterMarkerFormat"))
                    {
                        // Writing to a read-only column of an existing row throws
                        // ReadOnlyException, so the flag is cleared first. The format "{0}",
                        // filled with a name, gives that name back unchanged.
                        resultDataTable.Columns["ParameterMarkerFormat"].ReadOnly = false;
                        foreach (DataRow row in resultDataTable.Rows)
                        {
                            row["ParameterMarkerFormat"] = "{0}";
                        }
                    }
                }
                
                if (string.Equals(collectionName, MetaDataCollectionNames.MetaDataCollections, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Advertises the two collections served by GetFunctions and
                    // GetFunctionParameters. The counts 3 and 4 match the restriction rows added
                    // below and the slots those methods read.
                    DataRow row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionsCollection;
                    row["NumberOfRestrictions"] = 3;
                    resultDataTable.Rows.Add(row);
                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionParametersCollection;
                    row["NumberOfRestrictions"] = 4;
                    resultDataTable.Rows.Add(row);
                }

                if (string.Equals(collectionName, MetaDataCollectionNames.Restrictions, StringComparison.InvariantCultureIgnoreCase))
                {
                    // RestrictionNumber is a 1-based position in the restrictions array, so
                    // SCHEMA_NAME (number 2) is read from restrictions[1]. CATALOG_NAME has no
                    // default; the others default to "%".
                    DataRow row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionsCollection;
                    row["RestrictionName"] = "CATALOG_NAME";
                    row["RestrictionNumber"] = 1;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionsCollection;
                    row["RestrictionName"] = "SCHEMA_NAME";
                    row["RestrictionDefault"] = "%";
                    row["RestrictionNumber"] = 2;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionsCollection;
                    row["RestrictionName"] = "PROC_NAME";
                    row["RestrictionDefault"] = "%";
                    row["RestrictionNumber"] = 3;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionParametersCollection;
                    row["RestrictionName"] = "CATALOG_NAME";
                    row["RestrictionNumber"] = 1;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionParametersCollection;
                    row["RestrictionName"] = "SCHEMA_NAME";
                    row["RestrictionDefault"] = "%";
                    row["RestrictionNumber"] = 2;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionParametersCollection;
                    row["RestrictionName"] = "PROC_NAME";
                    row["RestrictionDefault"] = "%";
                    row["RestrictionNumber"] = 3;
                    resultDataTable.Rows.Add(row);

                    row = resultDataTable.NewRow();
                    row["CollectionName"] = MetaDataCollectionNames.FunctionParametersCollection;
                    row["RestrictionName"] = "PARM_NAME";
                    row["RestrictionDefault"] = "%";
                    row["RestrictionNumber"] = 4;
                    resultDataTable.Rows.Add(row);
                }

                return resultDataTable;
            }
        }
		#endregion
        private static Stream GetXMLStream()
        {
            Stream reader = Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.Data.DB2.xml");
            return reader; 
        }
        #region GetFunctions

        /// <summary>
        /// Builds a four-column table from SQLFUNCTIONS rows, renaming FUNCTION_CAT and
        /// FUNCTION_SCHEM to FUNCTION_CATALOG and FUNCTION_SCHEMA.
        /// </summary>
        private DataTable GetFunctions(DbConnection con, string[] restrictions)
        {
            DataTable resultTable = new DataTable("Functions");
            resultTable.Columns.Add("FUNCTION_CATALOG", typeof(string));
            resultTable.Columns.Add("FUNCTION_SCHEMA", typeof(string));
            resultTable.Columns.Add("FUNCTION_NAME", typeof(string));
            resultTable.Columns.Add("REMARKS", typeof(string));

            // Copying into a fixed array of four makes missing trailing restrictions read as null.
            // An array longer than four makes CopyTo throw ArgumentException.
            string[] realRestr = new string[4];
            if (restrictions != null)
                restrictions.CopyTo(realRestr, 0);

            using (Db2Command cmd = (Db2Command)con.CreateCommand())
            {
                cmd.SetCommandText("CALL SYSIBM.SQLFUNCTIONS(@CATALOG, @SCHEMA, @NAME, NULL)");
                cmd.GetParameterCollection().AddNamedValue("@CATALOG", GetTrullyCatalog(con, realRestr[0]));
                // Null or empty values become null parameters; other values go through
                // DB2Utils.UnquoteIdentifier. For example, restrictions {null, "MYSCHEMA"} give a
                // null @CATALOG (GetTrullyCatalog returns null for null), @SCHEMA from
                // UnquoteIdentifier("MYSCHEMA"), and a null @NAME.
                cmd.GetParameterCollection().AddNamedValue("@SCHEMA", !string.IsNullOrEmpty(realRestr[1]) ? DB2Utils.UnquoteIdentifier(realRestr[1]) : null);
                cmd.GetParameterCollection().AddNamedValue("@NAME", !string.IsNullOrEmpty(realRestr[2]) ? DB2Utils.UnquoteIdentifier(realRestr[2]) : null);                
                using (DB2DataReader reader = cmd.ExecuteDataReader())
                {
                    while (reader.Read())
                    {
                        DataRow row = resultTable.NewRow();
                        row["FUNCTION_CATALOG"] = reader["FUNCTION_CAT"];
                        row["FUNCTION_SCHEMA"] = reader["FUNCTION_SCHEM"];
                        row["FUNCTION_NAME"] = reader["FUNCTION_NAME"];
                        row["REMARKS"] = reader["REMARKS"];

                        resultTable.Rows.Add(row);
                    }
                }
            }

            return resultTable;
        }
        #endregion

        #region GetFunctionParameters

        /// <summary>
        /// The table takes whatever columns the procedure returns. It then renames four of them and
        /// appends provider type columns derived from each row's type name.
        /// </summary>
        private DataTable GetFunctionParameters(DbConnection con, string[] restrictions)
        {
            DataTable resultTable = new DataTable("FunctionParameters");

            string[] realRestr = new string[4];
            if (restrictions != null)
                restrictions.CopyTo(realRestr, 0);
            using (Db2Command cmd = (Db2Command)con.CreateCommand())
            {
                cmd.SetCommandText("CALL SYSIBM.SQLFUNCTIONCOLS(@CATALOG, @SCHEMA, @FUNCTION, @PARAMETER, NULL)");
                cmd.GetParameterCollection().AddNamedValue("@CATALOG", GetTrullyCatalog(con, realRestr[0]));
                cmd.GetParameterCollection().AddNamedValue("@SCHEMA", !string.IsNullOrEmpty(realRestr[1]) ? DB2Utils.UnquoteIdentifier(realRestr[1]) : null);
                cmd.GetParameterCollection().AddNamedValue("@FUNCTION", !string.IsNullOrEmpty(realRestr[2]) ? DB2Utils.UnquoteIdentifier(realRestr[2]) : null);
                cmd.GetParameterCollection().AddNamedValue("@PARAMETER", !string.IsNullOrEmpty(realRestr[3]) ? DB2Utils.UnquoteIdentifier(realRestr[3]) : null);
                // Filled from the procedure's result set (what DB2DataAdapter.Fill does; its file is out).
                using (DB2DataReader reader = cmd.ExecuteDataReader())
                    resultTable.Load(reader);
            }

            // Columns[name] returns null for an absent column, so a result set missing one of
            // these names makes the rename throw NullReferenceException.
            resultTable.Columns["FUNCTION_CAT"].ColumnName = "FUNCTION_CATALOG";
            resultTable.Columns["FUNCTION_SCHEM"].ColumnName = "FUNCTION_SCHEMA";
            resultTable.Columns["DATA_TYPE"].ColumnName = "SQL_TYPE";
            resultTable.Columns["TYPE_NAME"].ColumnName = "SQL_TYPE_NAME";
            
            resultTable.Columns.Add("PROVIDER_TYPE", typeof(short));
            resultTable.Columns.Add("PROVIDER_TYPE_NAME", typeof(string));
            foreach (DataRow row in resultTable.Rows)
            {
                // A DBNull type name reaches ParseTypeName as null through the as cast.
                // Convert.ToInt16 stores the enum's numeric value, and ToString stores its member
                // name.
                DB2Type dbType = DB2TypeMapper.ParseTypeName(row["SQL_TYPE_NAME"] as string);
                row["PROVIDER_TYPE"] = Convert.ToInt16(dbType);
                row["PROVIDER_TYPE_NAME"] = dbType.ToString();
            }
            return resultTable;
        }
        #endregion

        #region GetTrullyCatalog
        /// <summary>
        /// Returns null when no catalog is given, or when it equals the current database and the
        /// server type is not "AS"; the procedure then gets NULL. Otherwise an unquoted name is
        /// upper-cased, and one starting with a double quote is kept as typed. For example, with
        /// Database "SAMPLE" on a non-AS server, "SAMPLE" gives null, while "sample" fails the
        /// case-sensitive == test and becomes "SAMPLE".
        /// </summary>
        static private string GetTrullyCatalog(DbConnection con, string catalog)
        {
            if (catalog == null || (catalog == con.Database && ((DB2Connection)con).GetServerType() != "AS"))
            {
                catalog = null;
            }
            else
            {
                // ToUpperInvariant uses the invariant culture.
                if (!catalog.StartsWith("\""))
                    catalog = catalog.ToUpperInvariant();
            }

            return catalog;
        }
        #endregion
		#endregion
	}
}
