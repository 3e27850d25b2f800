using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A full-text index with its columns' details; its catalog and filegroup are references
  /// ("FullTextCatalog", "Filegroup") to members of the database.
  /// </summary>
  public class SqlFullTextIndexModel : IndexModel
  {
    public SqlFullTextIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
      ColumnsDetails = new List<FullTextIndexColumnDetails>();
    }

    public IList<FullTextIndexColumnDetails> ColumnsDetails { get; private set; }
  }
}
