using System.Collections.Generic;
using System.Data;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

/// <summary>
/// The base of 021's readers of the items of routines and triggers (parameters, trigger events): an item read is
/// kept among the members of its routine, which a reader this one depends on made (looked up by schema and name in
/// the collections of the kinds given).
/// </summary>
internal abstract class ParameterQueryBase : CollectionQueryBase
{
  protected readonly DbObjectType[] ParentTypes;

  private readonly List<IDescribeModelCollection> parents = new List<IDescribeModelCollection>();

  protected ParameterQueryBase(string name, DbObjectType[] parentTypes)
    : base(name)
  {
    ParentTypes = parentTypes;
  }

  public override void BeforeFetch()
  {
    base.BeforeFetch();
    parents.Clear();
    foreach (DbObjectType type in ParentTypes)
    {
      IDescribeModelCollection collection = Context.GetCollection(this, type);
      if (collection != null)
        parents.Add(collection);
    }
  }

  /// <summary>Keeps an item under its routine (schema, name): among the routine's members where it was read.</summary>
  protected void FillDescribeModel(IDbObjectModel model, string schemaName, string parentName)
  {
    IDbObjectModel parent = null;
    foreach (IDescribeModelCollection collection in parents)
    {
      int index = 0;
      parent = DescriberHelper.GetModel(collection, schemaName, parentName, ref index);
      if (parent != null)
        break;
    }
    if (parent != null)
    {
      model.Parent = new DbObjectReference { Name = parent.Name, Type = parent.Type, Object = parent, Parent = parent.Parent, Location = GetLocation() };
      parent.Members.Add(model);
    }
    else
      model.Parent = CreateSchemaReference(schemaName, parentName, DbObjectType.SchemaLevelObjects, null);
    AddModel(model);
  }

  /// <summary>The routine or trigger named so under the schema (or database) given, among those the readers this one depends on made.</summary>
  protected IDbObjectModel FindSqlObjectModel(string name, string parentName)
  {
    foreach (IDescribeModelCollection collection in parents)
    {
      int index = 0;
      IDbObjectModel model = DescriberHelper.GetModel(collection, parentName, name, ref index);
      if (model != null)
        return model;
    }
    return null;
  }

  /// <summary>
  /// The data type of a row: a user type under its schema (type_schema_name other than sys), else a system type
  /// with its precision and scale where it is exact numeric, and its length where withLength is set and the type
  /// takes one (type_length, -1 for max).
  /// </summary>
  protected IDbObjectReference CreateDataTypeReference(IDataReader reader, string column, bool withLength)
  {
    string name = reader.GetString(reader.GetOrdinal(column));
    string schemaName = DescriberHelper.GetValueOrDefault(reader, "type_schema_name", "sys");
    if (schemaName != "sys")
      return new DbObjectReference(DbObjectType.UserDataType, name, CreateLocalReference(schemaName, DbObjectType.Schema), "DataType") { Location = GetLocation() };
    var sizes = new List<int>();
    string lower = name.ToLowerInvariant();
    if (lower == "decimal" || lower == "numeric")
    {
      sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_precision", 0));
      sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_scale", 0));
    }
    else if (withLength && (lower.EndsWith("char") || lower.EndsWith("binary")))
      sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_length", 0));
    return new DataTypeReference(name, sizes) { Location = GetLocation() };
  }
}
