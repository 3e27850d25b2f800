using System.Data;
using Devart.SytaTor;

namespace o9CP
{
  /// <summary>
  /// An o9CP reader of a database object with an owner (a certificate, a route, a search property list): as l9eq, and
  /// the row's owner, where it names one, is referenced as the model's Owner.
  /// </summary>
  internal abstract class E9O9 : l9eq
  {
    protected E9O9(string name)
      : base(name)
    {
    }

    protected override void Read(IDbObjectModel model, IDataReader reader)
    {
      int owner = reader.GetOrdinal("owner");
      if (!reader.IsDBNull(owner))
        model.AddReference(G9SX(reader.GetString(owner), DbObjectType.User | DbObjectType.DatabaseRole | DbObjectType.ApplicationRole, "Owner"));
      base.Read(model, reader);
    }
  }
}
