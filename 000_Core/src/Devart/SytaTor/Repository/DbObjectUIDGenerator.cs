using System;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// Makes a model's unique id from the kinds and names of its parents and its own, outermost first
  /// ("Database:db/Table:t"); a null model or reference, and a server without a name, give the empty id (the repository
  /// keeps a nameless server's objects under the empty id, and scripts name a database without its server).
  /// </summary>
  public class DbObjectUIDGenerator : IDbObjectUIDGenerator
  {
    public string Generate(IDbObjectModel model, string name = null)
    {
      if (model == null)
        return string.Empty;
      return Combine(Generate(model.Parent), model.Type, name ?? model.Name);
    }

    public string Generate(IDbObjectReference reference)
    {
      if (reference == null)
        return string.Empty;
      if (reference.Object != null)
        return Generate(reference.Object);
      return Combine(Generate(reference.Parent), reference.Type, reference.Name);
    }

    private static string Combine(string parentUid, DbObjectType type, string name)
    {
      if (type == DbObjectType.Server && string.IsNullOrEmpty(name))
        return string.Empty;
      string uid = DbObjectType.ToString(type, false) + ":" + name;
      return string.IsNullOrEmpty(parentUid) ? uid : parentUid + "/" + uid;
    }
  }
}
