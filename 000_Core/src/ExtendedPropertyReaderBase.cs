using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

/// <summary>
/// The base of 021's readers of items that belong to objects another reader made (indexes and their columns, foreign
/// keys, statistics, trigger orders, extended properties): the models of the parent kind are looked up, forward, in
/// the collection of the reader this one depends on (the queries are ordered as that reader's).
/// </summary>
internal abstract class ExtendedPropertyReaderBase : CollectionQueryBase
{
  protected readonly DbObjectType ParentType;

  protected IDescribeModelCollection Parents;

  private int parentIndex;

  protected ExtendedPropertyReaderBase(DbObjectType parentType, string name)
    : base(name)
  {
    ParentType = parentType;
  }

  protected DbObjectType l0Qq7fwiW { get { return ParentType; } }

  public override void BeforeFetch()
  {
    base.BeforeFetch();
    Parents = Context.GetCollection(this, ParentType);
    parentIndex = 0;
  }

  protected override DbObjectType ChildSecondType() { return ParentType; }

  /// <summary>Keeps an item read under its object (schema, name).</summary>
  protected void FillDescribeModel(IDbObjectModel model, string schemaName, string parentName) { AddChildModel(model, schemaName, parentName); }

  /// <summary>The model named so under the object of the schema given (an index of a table).</summary>
  protected IDbObjectModel FindParentModel(string name, string objectName, string schemaName)
  {
    return Parents == null ? null : DescriberHelper.GetModel(Parents, schemaName, objectName, name, ref parentIndex);
  }

  /// <summary>The model named so under the schema given.</summary>
  protected IDbObjectModel FindSchemaModel(string name, string schemaName)
  {
    return Parents == null ? null : DescriberHelper.GetModel(Parents, schemaName, name, ref parentIndex);
  }

  protected IDbObjectModel FindIndexModelByTableName(string indexName, string tableName, string schemaName)
  {
    return FindParentModel(indexName, tableName, schemaName);
  }

  protected IDbObjectModel FindIndexModelByTableName(string indexName, string schemaName)
  {
    return FindSchemaModel(indexName, schemaName);
  }

  protected IDbObjectModel FindSqlObjectModel(string name, string schemaName)
  {
    return FindSchemaModel(name, schemaName);
  }
}
