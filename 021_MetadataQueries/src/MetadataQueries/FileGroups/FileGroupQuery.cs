/*
 * Lists file groups in a SQL Server database and turns each row into a file group model attached
 * to the database. The query picks the catalog by server version and is not supported on Azure.
 * Each row's type code is mapped to a file group type, and the inherited Read then sets the name
 * and the parent.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace MetadataQueries.FileGroups 
{
  /// <summary>
  /// Fetches file groups
  /// </summary>
  internal class FileGroupQuery : MetadataQueries.Base.DatabaseChildQuery
  {
    public FileGroupQuery() : base("FileGroup")
    {
    }

    public override string GetQuery(string text)
    {
      if (IsAzure())
      {
        throw new NotSupportedException();
      }

      if (!Is2005())
      {
        // Before 2005 only sysfilegroups exists, so the type is fixed at 'FG' and is_default comes
        // from bit 0x10 of status.
        return @"SELECT
  groupname AS name,
  'FG' AS type,
   CAST(status & 0x10 as BIT) is_default
FROM
  sysfilegroups";
      }

      return @"SELECT
  name, type, is_default
FROM
  sys.filegroups";
    }

    public override void Read(IDataReader idr)
    {
      var iDbObjectModel = new SqlDbFileGroupModel(new ObjectModelName(Context.NameConverter), GetLocation())
      {
        IsDefault = idr.GetBoolean(idr.GetOrdinal("is_default")),
        FileGroupType = ParseFileGroupType(idr.GetString(idr.GetOrdinal("type"))),

      };
      // The inherited Read takes the name from the "name" column and links the model to the
      // database.
      Read(iDbObjectModel, idr);
    }

    /// <summary>
    /// "FD" maps to FileStream and "FG" to data. Any other code falls through to FileTable, so the
    /// pre-2005 query always gives DataFileGroup.
    /// </summary>
    private SqlDbFileGroupType ParseFileGroupType(string type)
    {
      if ("FD" == type)
      {
        return SqlDbFileGroupType.FileStreamDataFileGroup;
      }
      
      if ("FG" == type)
      {
        return SqlDbFileGroupType.DataFileGroup;
      }

      return SqlDbFileGroupType.FileTableFileGroup;
    }
  }
} 
