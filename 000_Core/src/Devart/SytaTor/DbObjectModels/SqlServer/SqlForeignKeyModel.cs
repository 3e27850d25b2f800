using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A foreign key: the table it refers to ("TargetObject"), the columns it refers to
  /// ("FK_ReferencesColumn") and the name of the key or unique index of that table they match.
  /// </summary>
  public class SqlForeignKeyModel : ForeignKeyModel, IDbSystemNamedObject
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlForeignKeyModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlForeignKeyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public IDbObjectReference TargetTable
    {
      get { return GetReference("TargetObject"); }
      set { SetReference("TargetObject", value); }
    }

    public string ReferencedConstraint { get; set; }

    public IEnumerable<IDbObjectReference> GetReferencedColumns()
    {
      return References.Where(r => r.Description == "FK_ReferencesColumn").ToList();
    }

    public bool IsDisabled { get; set; }

    public bool IsSystemNamed { get; set; }

    public bool IsNotForReplication { get; set; }

    public bool IsNotTrusted { get; set; }
  }
}
