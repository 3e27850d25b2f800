using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// An index of a table or view; its columns are its "TargetColumns" references.
  /// </summary>
  public class IndexModel : DbObjectModel, IIndexModel
  {
    public IndexModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Index, name, parent, location)
    {
    }

    public bool IsUnique { get; set; }

    public IEnumerable<IDbObjectReference> Columns
    {
      get { return References.Where(r => r.Description == "TargetColumns"); }
    }
  }
}
