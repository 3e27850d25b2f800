using System.Data;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The reader's side of OracleDataTable (built with 097; written from the table's calls): the behavior
  /// the table reads its schema with, how it describes objects (SetSchemaMode) and whether it resolves an
  /// object's attributes (SetDetectFields), a field's server type and a field's object type, which this
  /// reader takes from the values of its first row.
  /// </summary>
  internal partial class OracleDataReader
  {
    private CommandBehavior? commandBehavior;
    private SchemaMode schemaMode;
    private bool detectFields;

    public CommandBehavior GetCommandBehavior()
    {
      return commandBehavior ?? GetBehavior();
    }

    public void SetCommandBehavior(CommandBehavior value)
    {
      commandBehavior = value;
    }

    public void SetSchemaMode(SchemaMode value)
    {
      schemaMode = value;
    }

    public void SetDetectFields(bool value)
    {
      detectFields = value;
    }

    /// <summary>An object or collection field's type (its first row's value says), else null.</summary>
    public OracleTypeInfo GetTypeInfo(int ordinal)
    {
      object value = rows.Count > 0 ? rows[0][ordinal] : null;
      LoaderStringValue objectValue = value as LoaderStringValue;
      if (objectValue != null)
        return objectValue.TypeInfo;
      OracleArray collection = value as OracleArray;
      return collection != null ? collection.MetaData : null;
    }

    public OracleDbType GetOracleDbType(int ordinal)
    {
      OracleTypeInfo typeInfo = GetTypeInfo(ordinal);
      return typeInfo != null ? typeInfo.GetDbType() : OracleIdentifierUtils.ToOracleDbType(GetFieldType(ordinal));
    }
  }
}
