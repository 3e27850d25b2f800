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

    public PopulationType CrawlType { get; set; }

    public bool IsDisabled { get; set; }

    public StoplistLocation StoplistState { get; set; }

    private IDbObjectReference searchPropertyList;

    /// <summary>The reference set here, or else the one described "SearchPropertyList".</summary>
    public IDbObjectReference SearchPropertyList
    {
      get { return searchPropertyList ?? GetReference("SearchPropertyList"); }
      set { searchPropertyList = SwapReference(SearchPropertyList, value); }
    }

    private IDbObjectReference stoplist;

    /// <summary>The reference set here, or else the one described "Stoplist".</summary>
    public IDbObjectReference Stoplist
    {
      get { return stoplist ?? GetReference("Stoplist"); }
      set { stoplist = SwapReference(Stoplist, value); }
    }
  }
}
