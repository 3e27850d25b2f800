using System.Data;
using Devart.SytaTor;

namespace o9CP
{
  /// <summary>
  /// An o9CP reader of an object that stands directly in the database (a broker priority, a column master key): a row
  /// gives the model its name, and the model is kept under the database.
  /// </summary>
  internal abstract class l9eq : M9Ni
  {
    protected l9eq(string name)
      : base(name)
    {
    }

    protected virtual void Read(IDbObjectModel model, IDataReader reader)
    {
      model.Name = reader.GetString(reader.GetOrdinal("name"));
      IDbObjectModel database = Context.GetRootModel(DbObjectType.Database);
      if (database != null)
      {
        model.RootUID = model.ParentUID = database.UID;
        model.Parent = G9SX(database.Name, DbObjectType.Database, null);
      }
      e9SK(model, null);
    }
  }
}
