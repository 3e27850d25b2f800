using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

/// <summary>
/// The base of 021's readers of the indexes, keys and default constraints of one kind of object (tables, views,
/// table types, table valued functions). A row of sys.indexes becomes an index (relational, XML, spatial or
/// columnstore by its index_type) under its object; a primary key or unique constraint (type PK, UQ) also becomes the
/// key, the two linked as the script builder links them ("Index_RelatedKey", "Key_RelatedIndex"). The query's
/// columns differ by server version, so a column that a version's query lacks keeps its default.
/// </summary>
internal abstract class DefaultConstraintReaderBase : CollectionQueryBase
{
  protected readonly DbObjectType SqlObjectType;

  private IDescribeModelCollection containers;

  private int containerIndex;

  protected DefaultConstraintReaderBase(DbObjectType objectType, string name, bool readsStorage, bool readsXmlIndexes)
    : base(name)
  {
    SqlObjectType = objectType;
  }

  public override void BeforeFetch()
  {
    base.BeforeFetch();
    containers = Context.GetCollection(this, SqlObjectType);
    containerIndex = 0;
  }

  public override void Read(IDataReader reader)
  {
    string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
    string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
    string type = Value(reader, "type", "IX").Trim();
    SqlIndexModel index;
    switch (Value(reader, "index_type", (byte)2))
    {
      case 3:
        index = new SqlXmlIndexModel(new ObjectModelName(Context.NameConverter), GetLocation()) { XmlIndexType = Value<string>(reader, "secondary_type_desc", null) };
        string primaryIndex = Value(reader, "parent_index", string.Empty);
        if (primaryIndex.Length > 0)
          index.AddReference(new DbObjectReference { Name = primaryIndex, Type = DbObjectType.Index, Description = "PrimaryXmlIndex", Location = GetLocation() });
        break;
      case 4:
        index = new SqlSpatialIndexModel(new ObjectModelName(Context.NameConverter), GetLocation());
        break;
      case 5:
      case 6:
        index = new SqlColumnstoreIndexModel(new ObjectModelName(Context.NameConverter), GetLocation()) { IsClustered = reader.GetValue(reader.GetOrdinal("index_type")).Equals((byte)5) };
        break;
      default:
        index = ReadIndexModel(reader);
        break;
    }
    if (!(index is SqlRelationalIndexModel))
      ReadIndexOptions(index, reader);
    SetIndexInContainer(index, schemaName, parentName);
    if (type != "PK" && type != "UQ")
      return;
    var key = new SqlUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetLocation()) { Name = index.Name, IsPrimary = type == "PK", IsSystem = index.IsSystem };
    index.AddReference(new DbObjectReference { Name = key.Name, Type = key.Type, Description = "Index_RelatedKey", Location = GetLocation() });
    key.AddReference(new DbObjectReference { Name = index.Name, Type = index.Type, Description = "Key_RelatedIndex", Location = GetLocation() });
    SetIndexInContainer(key, schemaName, parentName);
  }

  /// <summary>A relational index of a row, with its options, clustering and filter.</summary>
  protected SqlRelationalIndexModel ReadIndexModel(IDataReader reader)
  {
    var index = new SqlRelationalIndexModel(new ObjectModelName(Context.NameConverter), GetLocation());
    ReadIndexOptions(index, reader);
    byte indexType = Value(reader, "index_type", (byte)2);
    index.IsClustered = indexType == 1;
    index.MemoryOptimization = indexType == 7;
    index.FilterPredicate = Value<string>(reader, "filter_definition", null);
    return index;
  }

  /// <summary>A default constraint of a row: its expression and the column it is bound to ("DefaultConstraint_Column").</summary>
  protected SqlDefaultConstraintModel ReadConstraintDefinition(IDataReader reader)
  {
    var constraint = new SqlDefaultConstraintModel(new ObjectModelName(Context.NameConverter), GetLocation());
    constraint.Name = reader.GetString(reader.GetOrdinal("name"));
    constraint.IsSystemNamed = Value(reader, "is_system_named", false);
    constraint.IsSystem = Value(reader, "is_system", false);
    constraint.Expression = Value<string>(reader, "default_definition", null);
    constraint.AddReference(new DbObjectReference { Name = Value<string>(reader, "column_name", null), Type = DbObjectType.Column, Description = "DefaultConstraint_Column", Location = GetLocation() });
    return constraint;
  }

  /// <summary>Keeps an index or key read under the object it belongs to (a function's: its table type).</summary>
  protected void SetIndexInContainer(IDbObjectModel model, string schemaName, string containerName)
  {
    IDbObjectModel container = ResolveParameterType(schemaName, containerName);
    if (container != null)
      model.Parent = new DbObjectReference { Name = container.Name, Type = container.Type, Object = container, Parent = container.Parent, Location = GetLocation() };
    else
      model.Parent = CreateSchemaReference(schemaName, containerName, SqlObjectType, null);
    AddModel(model, SqlObjectType);
  }

  protected override DbObjectType ChildSecondType() { return SqlObjectType; }

  /// <summary>The object an index belongs to, made by the reader this one depends on (none where it made none).</summary>
  protected virtual IDbObjectModel ResolveParameterType(string id, string name = null)
  {
    return containers == null ? null : Devart.Data.Complete.Descriptions.DescriberHelper.GetModel(containers, id, name, ref containerIndex);
  }

  private static void ReadIndexOptions(SqlIndexModel index, IDataReader reader)
  {
    index.Name = reader.GetString(reader.GetOrdinal("name"));
    index.IsSystemNamed = Value(reader, "is_system_named", false);
    index.IsSystem = Value(reader, "is_system", false);
    index.IsDisabled = Value(reader, "is_disabled", false);
    index.IsUnique = Value(reader, "is_unique", false);
    index.PadIndex = Value(reader, "is_padded", false);
    index.Fillfactor = Value(reader, "fill_factor", (byte)0);
    index.IgnoreDupKey = Value(reader, "ignore_dup_key", false);
    index.StatisticsNoRecompute = Value(reader, "is_statistic_no_recompute", false);
    index.AllowRowLocks = Value(reader, "allow_row_locks", true);
    index.AllowPageLocks = Value(reader, "allow_page_locks", true);
    index.IsDefaultFileGroup = Value(reader, "is_default_filegroup", false);
    string storage = Value(reader, "partition_scheme", string.Empty);
    DbObjectType storageType = DbObjectType.PartitionScheme;
    if (storage.Length == 0)
    {
      storage = Value(reader, "file_group", string.Empty);
      storageType = DbObjectType.FileGroup;
    }
    if (storage.Length > 0)
      index.Storage = new DbObjectReference { Name = storage, Type = storageType, Description = "Storage", Location = index.Location };
  }

  /// <summary>A column's value; the default where the query has no such column or it is NULL.</summary>
  private static T Value<T>(IDataReader reader, string column, T defaultValue)
  {
    for (int i = 0; i < reader.FieldCount; i++)
      if (string.Equals(reader.GetName(i), column, System.StringComparison.OrdinalIgnoreCase))
        return reader.IsDBNull(i) ? defaultValue : (T)System.Convert.ChangeType(reader.GetValue(i), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    return defaultValue;
  }
}
