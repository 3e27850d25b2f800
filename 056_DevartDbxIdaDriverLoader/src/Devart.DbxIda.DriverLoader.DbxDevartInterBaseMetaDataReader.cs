/*
 * Supplies database metadata to the DBX metadata framework by overriding hooks of its base reader
 * for a server whose catalog lives in RDB$ system tables. Catalog, schema, synonym,
 * column-constraint and package requests return zero-row cursors with the standard column layouts,
 * and the connection is never touched for them. Tables, views, columns, indexes, keys, procedures,
 * parameters, users and roles are answered by returning SQL text with named parameters such as
 * :TABLE_NAME; the code that binds and runs that text is not in this class. Capability flags, a
 * product name and a reserved-word list complete the description, and the inherited IsFirebird
 * flag switches two of the queries between dialects.
 */
namespace Devart.DbxIda.DriverLoader
{
    #region Using directives

    using Borland.Delphi;
    using Borland.Data;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Every SQL text below fills the catalog and schema result slots with NULL. Its catalog and
    /// schema conditions have the form "0&lt;1 OR ..." and are always true, so those parameters
    /// appear in the statement but never filter rows.
    /// </summary>
    [TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
    public class TDBXDevartInterbaseMetaDataReader : TDBXDevartInterBaseCustomMetaDataReader
    {
        /// <summary>
        /// Builds the standard catalog column set and wraps it in an empty cursor, so callers get a
        /// correctly shaped result with no rows rather than null.
        /// </summary>
        public override TDBXTable FetchCatalogs()
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreateCatalogsColumns();
            Result = new TDBXEmptyTableCursor("Catalogs", Columns);
            return Result;
        }
        /// <summary>
        /// CatalogName is ignored. The result is always an empty "Schemas" cursor with the standard
        /// schema columns.
        /// </summary>
        public override TDBXTable FetchSchemas([In]string CatalogName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreateSchemasColumns();
            Result = new TDBXEmptyTableCursor("Schemas", Columns);
            return Result;
        }
        /// <summary>
        /// All three arguments are ignored. Column constraints are always reported as an empty
        /// table with the expected columns.
        /// </summary>
        public override TDBXTable FetchColumnConstraints([In]string CatalogName,[In]string SchemaName,[In]string TableName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreateColumnConstraintsColumns();
            Result = new TDBXEmptyTableCursor("ColumnConstraints", Columns);
            return Result;
        }
        /// <summary>
        /// Synonyms are never listed whatever names are passed. Only the column layout of the empty
        /// cursor carries information.
        /// </summary>
        public override TDBXTable FetchSynonyms([In]string CatalogName,[In]string SchemaName,[In]string SynonymName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreateSynonymsColumns();
            Result = new TDBXEmptyTableCursor("Synonyms", Columns);
            return Result;
        }
        /// <summary>
        /// Packages are always reported as absent, and the three package methods that follow give
        /// the same empty result for their own collections.
        /// </summary>
        public override TDBXTable FetchPackages([In]string CatalogName,[In]string SchemaName,[In]string PackageName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreatePackagesColumns();
            Result = new TDBXEmptyTableCursor("Packages", Columns);
            return Result;
        }
        /// <summary>
        /// Returns an empty "PackageProcedures" cursor. The procedure name and type filters have no
        /// effect.
        /// </summary>
        public override TDBXTable FetchPackageProcedures([In]string CatalogName,[In]string SchemaName,[In]string PackageName,[In]string ProcedureName,[In]string ProcedureType)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreatePackageProceduresColumns();
            Result = new TDBXEmptyTableCursor("PackageProcedures", Columns);
            return Result;
        }
        /// <summary>
        /// Returns an empty "PackageProcedureParameters" cursor regardless of arguments.
        /// </summary>
        public override TDBXTable FetchPackageProcedureParameters([In]string CatalogName,[In]string SchemaName,[In]string PackageName,[In]string ProcedureName,[In]string ParameterName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreatePackageProcedureParametersColumns();
            Result = new TDBXEmptyTableCursor("PackageProcedureParameters", Columns);
            return Result;
        }
        /// <summary>
        /// Returns an empty "PackageSources" cursor regardless of arguments.
        /// </summary>
        public override TDBXTable FetchPackageSources([In]string CatalogName,[In]string SchemaName,[In]string PackageName)
        {
            TDBXTable Result;
            TDBXValueType[] Columns = TDBXMetaDataCollectionColumns.CreatePackageSourcesColumns();
            Result = new TDBXEmptyTableCursor("PackageSources", Columns);
            return Result;
        }
        /// <summary>
        /// Returns a fixed product name string. The server is not asked for its own name or
        /// version.
        /// </summary>
        protected internal override string GetProductName()
        {
            string Result = "DevartInterBase";
            return Result;
        }
        /// <summary>
        /// Reports descending indexes as supported at index level. That matches the index query,
        /// which derives a direction flag for each index.
        /// </summary>
        protected internal override bool IsDescendingIndexSupported()
        {
            bool Result = true;
            return Result;
        }
        /// <summary>
        /// Descending order is not reported per column. This matches GetSqlForIndexColumns, which
        /// returns a constant 1 for every column instead of reading a per-column direction.
        /// </summary>
        protected internal override bool IsDescendingIndexColumnsSupported()
        {
            bool Result = false;
            return Result;
        }
        /// <summary>
        /// A constant true; no server check is made.
        /// </summary>
        protected internal override bool IsNestedTransactionsSupported()
        {
            bool Result = true;
            return Result;
        }
        /// <summary>
        /// The type label is chosen in order: a system flag above 0 gives 'SYSTEM TABLE', then a
        /// non-null view source gives 'VIEW', else 'TABLE'. Each kind is included only when its
        /// parameter holds the exact label. For example, :VIEWS='VIEW' with the other two NULL
        /// returns only views. A NULL :TABLE_NAME matches every relation. Rows are ordered by
        /// relation name, the third column.
        /// </summary>
        protected internal override string GetSqlForTables()
        {
            string Result;
            Result = "SELECT NULL, NULL, RDB$RELATION_NAME, CASE WHEN RDB$SYSTEM_FLAG > 0 THEN 'SYSTEM TABLE' " + "WHEN RDB$VIEW_SOURCE IS NOT NULL THEN 'VIEW' ELSE 'TABLE' END AS TABLE_TYPE " + " FROM RDB$RELATIONS " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) " + "   AND ((RDB$SYSTEM_FLAG > 0 AND :SYSTEM_TABLES = 'SYSTEM TABLE') OR (RDB$VIEW_SOURCE IS NOT NULL AND :VIEWS = 'VIEW') OR (RDB$SYSTEM_FLAG = 0 AND RDB$VIEW_SOURCE IS NULL AND :TABLES = 'TABLE')) " + " ORDER BY 3";

            return Result;
        }
        /// <summary>
        /// A relation counts as a view only when RDB$VIEW_SOURCE is non-null. The view's source
        /// text is returned as the fourth column, and a NULL :VIEW_NAME lists every view ordered by
        /// name.
        /// </summary>
        protected internal override string GetSqlForViews()
        {
            string Result;
            Result = "SELECT NULL, NULL, RDB$RELATION_NAME, RDB$VIEW_SOURCE " + " FROM RDB$RELATIONS " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RDB$RELATION_NAME = :VIEW_NAME OR (:VIEW_NAME IS NULL)) AND (RDB$VIEW_SOURCE IS NOT NULL) " + " ORDER BY 3";

            return Result;
        }
        /// <summary>
        /// Joins each relation field to its domain row in RDB$FIELDS through RDB$FIELD_SOURCE. Size
        /// takes the first non-null of precision, character length and byte length, so a
        /// VARCHAR(20) with no precision reports 20. The 0-based position becomes a 1-based
        /// ordinal, so stored 0 becomes 1. Nullability is inverted from the NOT NULL flag: a flag
        /// of 1 gives 0, while 0 or NULL give 1. Rows are sorted by table, then by stored position.
        /// </summary>
        protected internal override string GetSqlForColumns()
        {
            string Result;
            Result = "SELECT NULL, NULL, RF.RDB$RELATION_NAME, RF.RDB$FIELD_NAME, F.RDB$FIELD_TYPE, COALESCE(F.RDB$FIELD_PRECISION, F.RDB$CHARACTER_LENGTH, F.RDB$FIELD_LENGTH), F.RDB$FIELD_SCALE, RF.RDB$FIELD_POSITION + 1, RF.RDB$DEFAULT_SOURCE, CASE WHEN RF.RDB$NULL_FLAG = 1 THEN 0 ELSE 1 END AS RDB$NULL_FLAG, 0, NULL, F.RDB$FIELD_SUB_TYPE, F.RDB$CHARACTER_SET_ID " + " FROM RDB$RELATION_FIELDS RF, RDB$FIELDS F " + " WHERE (RF.RDB$FIELD_SOURCE = F.RDB$FIELD_NAME) " + "   AND (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RF.RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) " + " ORDER BY 3, RF.RDB$FIELD_POSITION";
            return Result;
        }
        /// <summary>
        /// The LEFT JOIN keeps indexes that back no constraint. When a constraint exists, its name
        /// replaces the index name, so a primary-key index is listed under the constraint name. The
        /// primary flag is 1 only for 'PRIMARY KEY', a NULL unique flag becomes 0, and 1 -
        /// RDB$INDEX_TYPE gives the direction flag: type 0 gives 1, type 1 gives 0, and NULL gives
        /// 1.
        /// </summary>
        protected internal override string GetSqlForIndexes()
        {
            string Result;
            Result = "SELECT NULL, NULL, I.RDB$RELATION_NAME, CASE WHEN C.RDB$CONSTRAINT_NAME IS NULL THEN I.RDB$INDEX_NAME " + "ELSE C.RDB$CONSTRAINT_NAME END AS RDB$INDEX_NAME, C.RDB$CONSTRAINT_NAME, CASE WHEN C.RDB$CONSTRAINT_TYPE = 'PRIMARY KEY' " + "THEN 1 ELSE 0 END AS RDB$CONSTRAINT_TYPE, COALESCE(I.RDB$UNIQUE_FLAG, 0), COALESCE(1 - I.RDB$INDEX_TYPE, 1) " + " FROM RDB$INDICES I LEFT OUTER JOIN RDB$RELATION_CONSTRAINTS C ON I.RDB$INDEX_NAME = C.RDB$INDEX_NAME " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (I.RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) " + " ORDER BY 3, 4";
            return Result;
        }
        /// <summary>
        /// Uses the same constraint-or-index name mapping as GetSqlForIndexes so both result sets
        /// name indexes alike. The :INDEX_NAME filter repeats the whole CASE because the
        /// select-list alias cannot be referenced in WHERE. Segment positions become 1-based, and
        /// rows sort by table, index name and that ordinal.
        /// </summary>
        protected internal override string GetSqlForIndexColumns()
        {
            string Result;
            Result = "SELECT NULL, NULL, I.RDB$RELATION_NAME, CASE WHEN C.RDB$CONSTRAINT_NAME IS NULL THEN I.RDB$INDEX_NAME ELSE C.RDB$CONSTRAINT_NAME END AS RDB$INDEX_NAME, S.RDB$FIELD_NAME, S.RDB$FIELD_POSITION + 1, 1 " + " FROM RDB$INDICES I LEFT OUTER JOIN RDB$RELATION_CONSTRAINTS C ON I.RDB$INDEX_NAME = C.RDB$INDEX_NAME, RDB$INDEX_SEGMENTS S " + " WHERE I.RDB$INDEX_NAME = S.RDB$INDEX_NAME " + "   AND (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (I.RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) AND (CASE WHEN C.RDB$CONSTRAINT_NAME IS NULL THEN I.RDB$INDEX_NAME ELSE C.RDB$CONSTRAINT_NAME END = :INDEX_NAME OR (:INDEX_NAME IS NULL)) " + " ORDER BY 3, 4, 6";
            return Result;
        }
        /// <summary>
        /// Lists only constraints of type 'FOREIGN KEY', one row per constraint, ordered by table
        /// then constraint name. Column detail comes from GetSqlForForeignKeyColumns.
        /// </summary>
        protected internal override string GetSqlForForeignKeys()
        {
            string Result;
            Result = "SELECT NULL, NULL, FK.RDB$RELATION_NAME, FK.RDB$CONSTRAINT_NAME " + " FROM RDB$RELATION_CONSTRAINTS FK " + " WHERE  FK.RDB$CONSTRAINT_TYPE = 'FOREIGN KEY' " + "   AND (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (FK.RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) " + " ORDER BY 3,4";
            return Result;
        }
        /// <summary>
        /// Starts from the foreign-key constraint, goes through RDB$REF_CONSTRAINTS to the
        /// referenced unique constraint, and from there to its index segments (ISP). The foreign
        /// key's own index segments (ISF) are paired with them by equal field position, so the nth
        /// referencing column lines up with the nth referenced one. The NULL pair fills the primary
        /// catalog and schema slots, and the last column is the 1-based pair ordinal. The "1&lt;2"
        /// condition is always true, like the "0&lt;1" ones.
        /// </summary>
        protected internal override string GetSqlForForeignKeyColumns()
        {
            string Result;
            Result = "SELECT NULL, NULL, FK.RDB$RELATION_NAME, FK.RDB$CONSTRAINT_NAME, ISF.RDB$FIELD_NAME, NULL, NULL, PK.RDB$RELATION_NAME, PK.RDB$CONSTRAINT_NAME, ISP.RDB$FIELD_NAME, ISP.RDB$FIELD_POSITION + 1 " + " FROM RDB$RELATION_CONSTRAINTS PK, RDB$RELATION_CONSTRAINTS FK, RDB$REF_CONSTRAINTS FRC, RDB$REF_CONSTRAINTS PRC, RDB$INDEX_SEGMENTS ISP, RDB$INDEX_SEGMENTS ISF " + " WHERE FK.RDB$CONSTRAINT_TYPE = 'FOREIGN KEY' " + "   AND FK.RDB$CONSTRAINT_NAME = FRC.RDB$CONSTRAINT_NAME " + "   AND FRC.RDB$CONST_NAME_UQ = PK.RDB$CONSTRAINT_NAME " + "   AND PK.RDB$INDEX_NAME = ISP.RDB$INDEX_NAME " + "   AND ISF.RDB$INDEX_NAME = FK.RDB$INDEX_NAME " + "   AND ISP.RDB$FIELD_POSITION = ISF.RDB$FIELD_POSITION " + "   AND PRC.RDB$CONSTRAINT_NAME = FK.RDB$CONSTRAINT_NAME " + "   AND (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (FK.RDB$RELATION_NAME = :TABLE_NAME OR (:TABLE_NAME IS NULL)) AND (FK.RDB$CONSTRAINT_NAME = :FOREIGN_KEY_NAME OR (:FOREIGN_KEY_NAME IS NULL)) " + "   AND (0<1 OR (:PRIMARY_CATALOG_NAME IS NULL)) AND (1<2 OR (:PRIMARY_SCHEMA_NAME IS NULL)) AND (PK.RDB$RELATION_NAME = :PRIMARY_TABLE_NAME OR (:PRIMARY_TABLE_NAME IS NULL)) AND (PK.RDB$CONSTRAINT_NAME = :PRIMARY_KEY_NAME OR (:PRIMARY_KEY_NAME IS NULL)) " + " ORDER BY 3, 4, ISP.RDB$FIELD_POSITION";
            return Result;
        }
        /// <summary>
        /// Merges stored procedures and functions into one list. Both type literals are cast to
        /// VARCHAR(10) so the two UNION ALL branches share a column type. :PROCEDURE_TYPE picks one
        /// branch; for example, 'FUNCTION' makes every procedure row fail its filter. The final
        /// ORDER BY 3 sorts the combined result by name.
        /// </summary>
        protected internal override string GetSqlForProcedures()
        {
            string Result;
            Result = "SELECT NULL, NULL, RDB$PROCEDURE_NAME, CAST('PROCEDURE' AS VARCHAR(10)) " + " FROM RDB$PROCEDURES " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RDB$PROCEDURE_NAME = :PROCEDURE_NAME OR (:PROCEDURE_NAME IS NULL)) AND (CAST('PROCEDURE' AS VARCHAR(10)) = :PROCEDURE_TYPE OR (:PROCEDURE_TYPE IS NULL)) " + "UNION ALL " + "SELECT NULL, NULL, RDB$FUNCTION_NAME, CAST('FUNCTION' AS VARCHAR(10)) " + " FROM RDB$FUNCTIONS " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RDB$FUNCTION_NAME = :PROCEDURE_NAME OR (:PROCEDURE_NAME IS NULL)) AND (CAST('FUNCTION' AS VARCHAR(10)) = :PROCEDURE_TYPE OR (:PROCEDURE_TYPE IS NULL)) " + " ORDER BY 3";
            return Result;
        }
        /// <summary>
        /// Only RDB$PROCEDURES is read, so functions never have source rows. Each row carries the
        /// literal type 'PROCEDURE' and a NULL final column.
        /// </summary>
        protected internal override string GetSqlForProcedureSources()
        {
            string Result;
            Result = "SELECT NULL, NULL, RDB$PROCEDURE_NAME, 'PROCEDURE', RDB$PROCEDURE_SOURCE, NULL " + " FROM RDB$PROCEDURES " + " WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (RDB$PROCEDURE_NAME = :PROCEDURE_NAME OR (:PROCEDURE_NAME IS NULL)) " + " ORDER BY 3";
            return Result;
        }
        /// <summary>
        /// Procedure parameters with RDB$PARAMETER_TYPE above 0 are labelled OUT, the rest IN. Both
        /// labels are cast to CHAR(6) to match the function branch. Ordinals become 1-based, and
        /// nullability is 1 - RDB$NULL_FLAG with NULL treated as nullable: flag 1 gives 0, flag 0
        /// or NULL give 1. In the function branch, argument position 0 is the OUT row and all
        /// others are IN. The function name fills the parameter-name column, the position is used
        /// unchanged, and nullability is a constant 0.
        /// </summary>
        protected internal override string GetSqlForProcedureParameters()
        {
            string Result;
            Result = "SELECT NULL, NULL, P.RDB$PROCEDURE_NAME, P.RDB$PARAMETER_NAME, CASE " + "       WHEN P.RDB$PARAMETER_TYPE > 0 THEN CAST('OUT' AS CHAR(6)) ELSE CAST('IN' AS CHAR(6)) END, " + "       C.RDB$FIELD_TYPE, COALESCE(C.RDB$FIELD_PRECISION, C.RDB$CHARACTER_LENGTH, C.RDB$FIELD_LENGTH), " + "       C.RDB$FIELD_SCALE, CAST(P.RDB$PARAMETER_NUMBER + 1 AS SMALLINT), CAST(COALESCE(1 - C.RDB$NULL_FLAG, 1) AS INTEGER), " + "       C.RDB$FIELD_SUB_TYPE, C.RDB$CHARACTER_SET_ID " + " FROM RDB$PROCEDURE_PARAMETERS P, RDB$FIELDS C " + " WHERE P.RDB$FIELD_SOURCE = C.RDB$FIELD_NAME " + "   AND (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (P.RDB$PROCEDURE_NAME = :PROCEDURE_NAME OR (:PROCEDURE_NAME IS NULL)) AND (P.RDB$PARAMETER_NAME = :PARAMETER_NAME OR (:PARAMETER_NAME IS NULL)) " + "UNION ALL " + "SELECT NULL, NULL, F.RDB$FUNCTION_NAME, F.RDB$FUNCTION_NAME, CASE WHEN F.RDB$ARGUMENT_POSITION = 0 THEN CAST('OUT' AS CHAR(6)) ELSE CAST('IN' AS CHAR(6)) END AS RDB$ARGUMENT_POSITION, " + "       F.RDB$FIELD_TYPE, COALESCE(F.RDB$FIELD_PRECISION, F.RDB$CHARACTER_LENGTH, F.RDB$FIELD_LENGTH), " + "       F.RDB$FIELD_SCALE, F.RDB$ARGUMENT_POSITION, CAST(0 AS INTEGER), F.RDB$FIELD_SUB_TYPE, " + "       F.RDB$CHARACTER_SET_ID " + " FROM RDB$FUNCTION_ARGUMENTS F ";
            // This WHERE applies only to the function branch. In this dialect a parameter name is
            // matched against 'ARG' followed by the 1-based position, so position 2 is found as
            // 'ARG3'.
            if (IsFirebird != false)
                Result += "WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND (F.RDB$FUNCTION_NAME = :PROCEDURE_NAME OR (:PROCEDURE_NAME IS NULL)) AND (CAST('ARG' || (F.RDB$ARGUMENT_POSITION + 1) " + 
                    "AS CHAR(67)) = :PARAMETER_NAME OR (:PARAMETER_NAME IS NULL)) "; else
                Result += "WHERE (0<1 OR (:CATALOG_NAME IS NULL)) AND (0<1 OR (:SCHEMA_NAME IS NULL)) AND F.RDB$ARGUMENT_POSITION = 0 AND (F.RDB$FUNCTION_NAME = :PARAMETER_NAME OR (:PARAMETER_NAME IS NULL)) ";
            // Sorts the whole union by the direction text (column 5) and then by ordinal (column
            // 9), not by procedure name. 'IN    ' rows therefore come before 'OUT   ' rows across
            // all procedures.
            Result += "ORDER BY 5, 9";
            return Result;
        }
        /// <summary>
        /// Without the IsFirebird flag, users are read from RDB$USERS. With it, they are the
        /// distinct RDB$USER values in RDB$USER_PRIVILEGES, so a user with no privilege entry is
        /// not listed.
        /// </summary>
        protected internal override string GetSqlForUsers()
        {
            string Result;
            if (IsFirebird == false)
                Result = "SELECT RDB$USER_NAME FROM RDB$USERS ORDER BY 1"; else
                Result = "SELECT DISTINCT RDB$USER FROM RDB$USER_PRIVILEGES ORDER BY 1";
            return Result;
        }
        /// <summary>
        /// The same query runs in both dialects and returns role names in alphabetical order.
        /// </summary>
        protected internal override string GetSqlForRoles()
        {
            string Result;
            Result = "SELECT RDB$ROLE_NAME FROM RDB$ROLES ORDER BY 1";
            return Result;
        }
        /// <summary>
        /// Fills a fixed 290-slot array, and every index from 0 to 289 is assigned. Adding a word
        /// requires enlarging the allocation, or the new assignment throws
        /// IndexOutOfRangeException. The order is not strictly alphabetical (CLOSE follows
        /// COMPUTED, PROTECTED precedes PRIMARY, BIGINT is last), so lookups cannot depend on
        /// sorted order.
        /// </summary>
        protected internal override string[] GetReservedWords()
        {
            string[] Result;
            Result = new string[290];
            Result[0] = "ACTION";
            Result[1] = "ACTIVE";
            Result[2] = "ADD";
            Result[3] = "ADMIN";
            Result[4] = "AFTER";
            Result[5] = "ALL";
            Result[6] = "ALTER";
            Result[7] = "AND";
            Result[8] = "ANY";
            Result[9] = "AS";
            Result[10] = "ASC";
            Result[11] = "ASCENDING";
            Result[12] = "AT";
            Result[13] = "AUTO";
            Result[14] = "AUTODDL";
            Result[15] = "AVG";
            Result[16] = "BASED";
            Result[17] = "BASENAME";
            Result[18] = "BASE_NAME";
            Result[19] = "BEFORE";
            Result[20] = "BEGIN";
            Result[21] = "BETWEEN";
            Result[22] = "BLOB";
            Result[23] = "BLOBEDIT";
            Result[24] = "BOOLEAN";
            Result[25] = "BUFFER";
            Result[26] = "BY";
            Result[27] = "CACHE";
            Result[28] = "CASCADE";
            Result[29] = "CAST";
            Result[30] = "CHAR";
            Result[31] = "CHARACTER";
            Result[32] = "CHARACTER_LENGTH";
            Result[33] = "CHAR_LENGTH";
            Result[34] = "CHECK";
            Result[35] = "CHECK_POINT_LEN";
            Result[36] = "CHECK_POINT_LENGTH";
            Result[37] = "COLLATE";
            Result[38] = "COLLATION";
            Result[39] = "COLUMN";
            Result[40] = "COMMIT";
            Result[41] = "COMMITTED";
            Result[42] = "COMPILETIME";
            Result[43] = "COMPUTED";
            Result[44] = "CLOSE";
            Result[45] = "CONDITIONAL";
            Result[46] = "CONNECT";
            Result[47] = "CONSTRAINT";
            Result[48] = "CONTAINING";
            Result[49] = "CONTINUE";
            Result[50] = "COUNT";
            Result[51] = "CREATE";
            Result[52] = "CSTRING";
            Result[53] = "CURRENT";
            Result[54] = "CURRENT_DATE";
            Result[55] = "CURRENT_TIME";
            Result[56] = "CURRENT_TIMESTAMP";
            Result[57] = "CURSOR";
            Result[58] = "DATABASE";
            Result[59] = "DATE";
            Result[60] = "DAY";
            Result[61] = "DB_KEY";
            Result[62] = "DEBUG";
            Result[63] = "DEC";
            Result[64] = "DECIMAL";
            Result[65] = "DECLARE";
            Result[66] = "DEFAULT";
            Result[67] = "DELETE";
            Result[68] = "DESC";
            Result[69] = "DESCENDING";
            Result[70] = "DESCRIBE";
            Result[71] = "DESCRIPTOR";
            Result[72] = "DISCONNECT";
            Result[73] = "DISPLAY";
            Result[74] = "DISTINCT";
            Result[75] = "DO";
            Result[76] = "DOMAIN";
            Result[77] = "DOUBLE";
            Result[78] = "DROP";
            Result[79] = "ECHO";
            Result[80] = "EDIT";
            Result[81] = "ELSE";
            Result[82] = "END";
            Result[83] = "ENTRY_POINT";
            Result[84] = "ESCAPE";
            Result[85] = "EVENT";
            Result[86] = "EXCEPTION";
            Result[87] = "EXECUTE";
            Result[88] = "EXISTS";
            Result[89] = "EXIT";
            Result[90] = "EXTERN";
            Result[91] = "EXTERNAL";
            Result[92] = "EXTRACT";
            Result[93] = "FALSE";
            Result[94] = "FETCH";
            Result[95] = "FILE";
            Result[96] = "FILTER";
            Result[97] = "FLOAT";
            Result[98] = "FOR";
            Result[99] = "FOREIGN";
            Result[100] = "FOUND";
            Result[101] = "FREE_IT";
            Result[102] = "FROM";
            Result[103] = "FULL";
            Result[104] = "FUNCTION";
            Result[105] = "GDSCODE";
            Result[106] = "GENERATOR";
            Result[107] = "GEN_ID";
            Result[108] = "GLOBAL";
            Result[109] = "GOTO";
            Result[110] = "GRANT";
            Result[111] = "GROUP";
            Result[112] = "GROUP_COMMIT_WAIT";
            Result[113] = "GROUP_COMMIT_WAIT_TIME";
            Result[114] = "HAVING";
            Result[115] = "HELP";
            Result[116] = "HOUR";
            Result[117] = "IF";
            Result[118] = "IMMEDIATE";
            Result[119] = "IN";
            Result[120] = "INACTIVE";
            Result[121] = "INDEX";
            Result[122] = "INDICATOR";
            Result[123] = "INIT";
            Result[124] = "INNER";
            Result[125] = "INPUT";
            Result[126] = "INPUT_TYPE";
            Result[127] = "INSERT";
            Result[128] = "INT";
            Result[129] = "INTEGER";
            Result[130] = "INTO";
            Result[131] = "IS";
            Result[132] = "ISOLATION";
            Result[133] = "ISQL";
            Result[134] = "JOIN";
            Result[135] = "KEY";
            Result[136] = "LC_MESSAGES";
            Result[137] = "LC_TYPE";
            Result[138] = "LEFT";
            Result[139] = "LENGTH";
            Result[140] = "LEV";
            Result[141] = "LEVEL";
            Result[142] = "LIKE";
            Result[143] = "LOGFILE";
            Result[144] = "LOG_BUFFER_SIZE";
            Result[145] = "LOG_BUF_SIZE";
            Result[146] = "LONG";
            Result[147] = "MANUAL";
            Result[148] = "MAX";
            Result[149] = "MAXIMUM";
            Result[150] = "MAXIMUM_SEGMENT";
            Result[151] = "MAX_SEGMENT";
            Result[152] = "MERGE";
            Result[153] = "MESSAGE";
            Result[154] = "MIN";
            Result[155] = "MINIMUM";
            Result[156] = "MINUTE";
            Result[157] = "MODULE_NAME";
            Result[158] = "MONTH";
            Result[159] = "NAMES";
            Result[160] = "NATIONAL";
            Result[161] = "NATURAL";
            Result[162] = "NCHAR";
            Result[163] = "NO";
            Result[164] = "NOAUTO";
            Result[165] = "NOT";
            Result[166] = "NULL";
            Result[167] = "NUMERIC";
            Result[168] = "NUM_LOG_BUFS";
            Result[169] = "NUM_LOG_BUFFERS";
            Result[170] = "OCTET_LENGTH";
            Result[171] = "OF";
            Result[172] = "ON";
            Result[173] = "ONLY";
            Result[174] = "OPEN";
            Result[175] = "OPTION";
            Result[176] = "OR";
            Result[177] = "ORDER";
            Result[178] = "OUTER";
            Result[179] = "OUTPUT";
            Result[180] = "OUTPUT_TYPE";
            Result[181] = "OVERFLOW";
            Result[182] = "PAGE";
            Result[183] = "PAGELENGTH";
            Result[184] = "PAGES";
            Result[185] = "PAGE_SIZE";
            Result[186] = "PARAMETER";
            Result[187] = "PASSWORD";
            Result[188] = "PERCENT";
            Result[189] = "PLAN";
            Result[190] = "POSITION";
            Result[191] = "POST_EVENT";
            Result[192] = "PRECISION";
            Result[193] = "PREPARE";
            Result[194] = "PRESERVE";
            Result[195] = "PROCEDURE";
            Result[196] = "PROTECTED";
            Result[197] = "PRIMARY";
            Result[198] = "PRIVILEGES";
            Result[199] = "PUBLIC";
            Result[200] = "QUIT";
            Result[201] = "RAW_PARTITIONS";
            Result[202] = "RDB$DB_KEY";
            Result[203] = "READ";
            Result[204] = "REAL";
            Result[205] = "RECORD_VERSION";
            Result[206] = "REFERENCES";
            Result[207] = "RELEASE";
            Result[208] = "RESERV";
            Result[209] = "RESERVING";
            Result[210] = "RESTRICT";
            Result[211] = "RETAIN";
            Result[212] = "RETURN";
            Result[213] = "RETURNING_VALUES";
            Result[214] = "RETURNS";
            Result[215] = "REVOKE";
            Result[216] = "RIGHT";
            Result[217] = "ROLE";
            Result[218] = "ROLLBACK";
            Result[219] = "ROWS";
            Result[220] = "RUNTIME";
            Result[221] = "SCHEMA";
            Result[222] = "SECOND";
            Result[223] = "SEGMENT";
            Result[224] = "SELECT";
            Result[225] = "SET";
            Result[226] = "SHADOW";
            Result[227] = "SHARED";
            Result[228] = "SHELL";
            Result[229] = "SHOW";
            Result[230] = "SINGULAR";
            Result[231] = "SIZE";
            Result[232] = "SMALLINT";
            Result[233] = "SNAPSHOT";
            Result[234] = "SOME";
            Result[235] = "SORT";
            Result[236] = "SQLCODE";
            Result[237] = "SQLERROR";
            Result[238] = "SQLWARNING";
            Result[239] = "STABILITY";
            Result[240] = "STARTING";
            Result[241] = "STARTS";
            Result[242] = "STATEMENT";
            Result[243] = "STATIC";
            Result[244] = "STATISTICS";
            Result[245] = "SUB_TYPE";
            Result[246] = "SUM";
            Result[247] = "SUSPEND";
            Result[248] = "TABLE";
            Result[249] = "TEMPORARY";
            Result[250] = "TERMINATOR";
            Result[251] = "THEN";
            Result[252] = "TIES";
            Result[253] = "TIME";
            Result[254] = "TIMESTAMP";
            Result[255] = "TO";
            Result[256] = "TRANSACTION";
            Result[257] = "TRANSLATE";
            Result[258] = "TRANSLATION";
            Result[259] = "TRIGGER";
            Result[260] = "TRIM";
            Result[261] = "TRUE";
            Result[262] = "TYPE";
            Result[263] = "UNCOMMITTED";
            Result[264] = "UNION";
            Result[265] = "UNIQUE";
            Result[266] = "UNKNOWN";
            Result[267] = "UPDATE";
            Result[268] = "UPPER";
            Result[269] = "USER";
            Result[270] = "USING";
            Result[271] = "VALUE";
            Result[272] = "VALUES";
            Result[273] = "VARCHAR";
            Result[274] = "VARIABLE";
            Result[275] = "VARYING";
            Result[276] = "VERSION";
            Result[277] = "VIEW";
            Result[278] = "WAIT";
            Result[279] = "WEEKDAY";
            Result[280] = "WHEN";
            Result[281] = "WHENEVER";
            Result[282] = "WHERE";
            Result[283] = "WHILE";
            Result[284] = "WITH";
            Result[285] = "WORK";
            Result[286] = "WRITE";
            Result[287] = "YEAR";
            Result[288] = "YEARDAY";
            // BIGINT takes slot 289, the highest valid index of the 290-element array.
            Result[289] = "BIGINT";
            return Result;
        }
    }
}
