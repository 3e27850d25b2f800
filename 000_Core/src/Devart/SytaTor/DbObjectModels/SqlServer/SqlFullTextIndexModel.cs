using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A full-text index with its columns' details; its catalog and filegroup are references
  /// ("FullTextCatalog", "Filegroup") to members of the database.
  /// </summary>
  public class SqlFullTextIndexModel : IndexModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlFullTextIndexModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlFullTextIndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
      ColumnsDetails = new List<FullTextIndexColumnDetails>();
    }

    public IList<FullTextIndexColumnDetails> ColumnsDetails { get; private set; }

    public ChangeTracking ChangeTrackingState { get; set; }

    public StoplistLocation StoplistState { get; set; }

    public IDbObjectReference SearchPropertyList
    {
      get { return GetReference("SearchPropertyList"); }
      set { SetReference("SearchPropertyList", value); }
    }

    public IDbObjectReference Stoplist
    {
      get { return GetReference("Stoplist"); }
      set { SetReference("Stoplist", value); }
    }
  }
}
