/*
 * Looks up one user-defined table type by the name and schema in Referee and registers a
 * SqlTableTypeModel for each row returned. The query is built only when IsSql2005 holds; on other
 * servers GetQuery throws NotSupportedException.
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
  partial class QuickInfoContextDetectors
  {
    #region Classes (1)

    /// <summary>
    /// Table type properties context
    /// </summary>
    private sealed class TableTypeQuickInfoDetector : CommonDbObjectContext
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="TableTypeQuickInfoDetector"/> class.
      /// </summary>
      public TableTypeQuickInfoDetector(string name, string referee)
        : base("TableType", name, referee)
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
        if (IsSql2005)
        {
          // {0} is the type name and {1} its schema, both taken from Referee and placed after N as
          // string literals.
          return string.Format(@"SELECT
  t.name AS name,
  s.name AS schema_name
FROM
  sys.table_types AS t WITH(NOLOCK)
INNER JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON t.schema_id = s.schema_id
WHERE
  t.name = N{0} AND
  s.name = N{1}
ORDER BY
  s.name,
  t.name", NameStr(Referee), SchemaStr(Referee));
        }
        throw new NotSupportedException();
      }

      /// <summary>
      /// Reads the current object
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        // Only the name is filled here. The model gets a fresh ObjectModelName built on the
        // context's NameConverter and the server type, and the schema goes to Add as a separate
        // argument, with null as the third one.
        SqlTableTypeModel table = new SqlTableTypeModel(new ObjectModelName(Context.NameConverter), CommonContext.ModelServerType);
        table.Name = reader.GetString(reader.GetOrdinal("name"));
        Add(table, reader.GetString(reader.GetOrdinal("schema_name")), null);
      }

      #endregion Methods
    }

    #endregion Classes
  }
}
