using Devart.SytaTor;

namespace o9CP
{
  /// <summary>An o9CP reader of one object under a schema (a CLR type): its name and schema, and the model kept under the schema.</summary>
  internal abstract class t9DA : M9Ni
  {
    private readonly string objectName;
    private readonly string schemaName;

    protected t9DA(string name, string objectName, string schemaName)
      : base(name)
    {
      this.objectName = objectName;
      this.schemaName = schemaName;
    }

    protected string P9Dm()
    {
      return objectName;
    }

    protected string l9Dc()
    {
      return schemaName;
    }

    protected void N9DF(IDbObjectModel model, string schema, DbObjectType secondType)
    {
      AddSchemaObject(model, schema, secondType);
    }
  }
}
