using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>An ALTER statement of a script: the object it alters (its reference "AlteredObjectName") and what it does to it.</summary>
  public class AlterObjectModel : DbObjectModel, IAlterObjectModel
  {
    public AlterObjectModel(ObjectModelName name, DbObjectType type, ILocation location)
      : base(type, name, null, location)
    {
    }

    public IEnumerable<IDbObjectReference> Targets
    {
      get { return References.Where(r => r.Description == "AlteredObjectName"); }
    }

    public Func<IDbObjectModel, AlterActionType> AlterAction { get; set; }
  }
}
