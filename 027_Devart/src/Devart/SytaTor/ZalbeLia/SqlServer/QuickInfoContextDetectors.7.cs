/*
 * Fetches the properties of one view, named with its schema by Referee, and adds a SqlViewModel
 * built from the row. GetQuery picks one of three SQL texts. IsBackup reads the definition from
 * sys.sql_modules, the 2008/Azure flags use OBJECT_DEFINITION, and anything else falls back to the
 * older sysobjects form. Read has to make the same choice, because the older text has no
 * definition, check option, opaque metadata, schema binding or owner columns, and it names the
 * encryption column differently.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;
using Devart.Common.Dml;
using Devart.Data;
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Context;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using SysDbType = System.Data.DbType;
using SqlDbType = System.Data.SqlDbType;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal sealed partial class QuickInfoContextDetectors
  {
    #region Classes (1)

    /// <summary>
    /// View properties
    /// </summary>
    private sealed class ViewsQuickInfoDetector : CommonDbObjectContext
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="ViewsQuickInfoDetector"/> class.
      /// </summary>
      public ViewsQuickInfoDetector(string name, string referee)
        : base("Views", name, referee)
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      /// <summary>
      /// Gets the query.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns></returns>
      public override string GetQuery(string name)
      {
        // The default text derives the quoted-identifier and ANSI nulls flags by masking bits of
        // o.status and casting the result to bit.
        var query = @"SELECT
    o.name AS view_name
  , USER_NAME(o.uid) AS schema_name
  , o.crdate AS create_date
  , o.refdate AS modify_date
  , o.id AS object_id
  , CAST(o.status & 1073741824 AS bit) AS uses_quoted_identifier
  , CAST(o.status & 536870912 AS bit) AS uses_ansi_nulls
  , OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted
FROM
  dbo.sysobjects AS o WITH(NOLOCK)
WHERE
  RTRIM(o.xtype) = 'V' AND OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND OBJECTPROPERTY(o.id, 'IsSystemTable') = 0 AND o.name = N{0} AND USER_NAME(o.uid) = N{1}
ORDER BY
  schema_name,
  view_name";
        // IsBackup is tested before the 2008 flags, so it takes precedence when both hold. The
        // branch conditions in Read follow the same order.
        if (IsBackup)
        {
          query = @"SELECT
    o.name AS view_name
  , SCHEMA_NAME(o.schema_id) AS schema_name
  , o.create_date
  , o.modify_date
  , o.object_id
  , s.definition AS view_definition
  , o.with_check_option
  , o.has_opaque_metadata
  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier
  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit)AS uses_ansi_nulls
  , s.is_schema_bound
  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') encrypted
  , isnull(p.name, N'') AS principal_name
FROM
  sys.views AS o WITH(NOLOCK)
LEFT JOIN
  sys.sql_modules AS s WITH(NOLOCK)
  ON o.object_id = s.object_id
LEFT JOIN
  sys.database_principals AS p WITH(NOLOCK)
  ON p.principal_id = o.principal_id
WHERE o.name = N{0} AND SCHEMA_NAME(o.schema_id) = N{1}
ORDER BY
  schema_name,
  view_name";
        }
        else if (IsSql2008 || IsSql2008Azure)
        {
          query = @"SELECT
    o.name AS view_name
  , SCHEMA_NAME(o.schema_id) AS schema_name
  , o.create_date
  , o.modify_date
  , o.object_id
  , OBJECT_DEFINITION(o.object_id) AS view_definition
  , o.with_check_option
  , o.has_opaque_metadata
  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier
  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls
  , OBJECTPROPERTY(o.object_id, 'IsSchemaBound') AS is_schema_bound
  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') AS is_encrypted
  , isnull(p.name, N'') AS principal_name
FROM sys.views o WITH (NOLOCK)
LEFT JOIN sys.database_principals p WITH (NOLOCK) ON p.principal_id = o.principal_id
WHERE o.name = N{0} AND SCHEMA_NAME(o.schema_id) = N{1}
ORDER BY
  schema_name,
  view_name";
        }

        return string.Format(query, NameStr(Referee), SchemaStr(Referee));
      }

      /// <summary>
      /// Reads the current row.
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        SqlViewModel view = new SqlViewModel(new ObjectModelName(Context.NameConverter), CommonContext.ModelServerType);
        string schmaName = reader.GetString(reader.GetOrdinal("schema_name"));
        view.Name = reader.GetString(reader.GetOrdinal("view_name"));
        view.CreateDate = GetValue<DateTime>(reader, "create_date", DateTime.MinValue);
        view.ModifyDate = GetValue<DateTime>(reader, "modify_date", DateTime.MinValue);
        // The object id is kept under property key 255 as a long, with -1 as the fallback passed
        // to GetValue.
        view.Properties.SetProperty(255, (long)GetValue(reader, "object_id", -1));
        // All three texts return these two columns, so they are read directly, without a fallback.
        view.AnsiQuotes = reader.GetBoolean(reader.GetOrdinal("uses_quoted_identifier"));
        view.AnsiNulls = reader.GetBoolean(reader.GetOrdinal("uses_ansi_nulls"));
        // Only the 2008 query aliases the column is_encrypted; the backup and older queries name
        // it encrypted.
        view.IsEncrypted = GetValue<bool>(reader, (IsSql2008 || IsSql2008Azure) && !IsBackup ? "is_encrypted" : "encrypted", false);

        // These are exactly the cases that use the backup or 2008 text, the only texts whose rows
        // carry the following columns.
        if (IsSql2008 || IsSql2008Azure || IsBackup)
        {
          view.CheckOption = reader.GetBoolean(reader.GetOrdinal("with_check_option"));
          view.ViewMetadata = reader.GetBoolean(reader.GetOrdinal("has_opaque_metadata"));
          view.IsSchemaBound = GetValue<bool>(reader, "is_schema_bound", false);
          // The definition is read only for views not flagged as encrypted, and it is cached as
          // string 2 using CharHandling.
          if (!view.IsEncrypted)
          {
            string sqlText = reader.GetString(reader.GetOrdinal("view_definition"));
            view.SetCachedString(2, sqlText, CharHandling);
          }

          // Both newer texts turn a missing principal into an empty string through isnull.
          // IsNullOrEmpty treats that like null, so no owner is set in that case.
          string owner = GetValue<string>(reader, "principal_name", null);
          if (!string.IsNullOrEmpty(owner))
          {
            view.Owner = GetDatabaseObject(owner, DbObjectType.User, "ObjectOwner");
          }
        }
        // The schema name was read at the start and is handed to Add here, with null as the last
        // argument.
        Add(view, schmaName, null);
      }

      #endregion Methods
    }

    #endregion Classes
  }
}
