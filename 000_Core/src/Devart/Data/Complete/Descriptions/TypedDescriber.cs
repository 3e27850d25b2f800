using System.Data;
using Devart.SytaTor;

namespace Devart.Data.Complete.Descriptions
{
  /// <summary>
  /// A describer of objects that stand directly in the database (message types, partition functions and schemes): a row
  /// gives the model its name and, where the query reads one, its owner; the model is put under the database.
  /// </summary>
  internal abstract class TypedDescriber : ObjectDescriber
  {
    protected TypedDescriber(string typeName)
      : base(typeName)
    {
    }

    protected void Read(IDbObjectModel model, IDataReader reader)
    {
      model.Name = reader.GetString(reader.GetOrdinal("name"));
      IDbObjectModel database = Context.GetRootModel(DbObjectType.Database);
      if (database != null)
      {
        model.RootUID = model.ParentUID = database.UID;
        model.Parent = CreateLocalReference(database.Name, DbObjectType.Database);
      }
      for (int i = 0; i < reader.FieldCount; i++)
      {
        if (reader.GetName(i) == "owner" && !reader.IsDBNull(i))
          model.AddReference(CreateLocalReference(reader.GetString(i), DbObjectType.DatabasePrincipals, "Owner"));
      }
      AddExtendingModel(model);
    }
  }
}
