using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A foreign key: its referential actions by their event ("DELETE", "UPDATE").
  /// </summary>
  public class ForeignKeyModel : DbObjectModel
  {
    public ForeignKeyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.ForeignKey, name, parent, location)
    {
      Actions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public IDictionary<string, string> Actions { get; private set; }
  }
}
