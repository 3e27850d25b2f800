/*
 * Resolves the references of SQL Server index models and fills in what the index inherits from
 * related objects. ResolveReference dispatches by reference description to lookups that bind names
 * to model objects in the parent table or the database, and leaves everything else to the base
 * resolver. AfterResolve then adds all table columns to columnstore indexes that list none, marks
 * the columns of unique indexes as unique, flags system indexes, and copies or defaults the
 * filegroup storage.
 */
using System.Data;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlIndexModelResolver : SqlServerModelResolver
  {
    /// <summary>
    /// Reference descriptions that name column lists; IsColumnReferences routes them to the shared
    /// column resolution.
    /// </summary>
    private readonly string[] ColumnIndexReferences = new[]
    {
      "TargetColumns", "PartitionColumn", "IncludedColumns", "TargetTypeColumns"
    };

    public SqlIndexModelResolver(IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    public override DbObjectType ModelType
    {
      get { return DbObjectType.Index; }
    }

    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      // The non-short-circuit & runs both the related-key step and the full-text language step
      // even when the first fails.
      if (reference.Description == "Parent")
        return ResolveRelatedKeyOfIndex(modelInfo) &
               ResolveFulltextIndexColumnLanguage(modelInfo);

      if (reference.Description == "Index_PrimaryIndex")
        return ResolvePrimaryIndex(modelInfo, reference);

      if (reference.Description == "FullTextCatalog")
        return ResolveFullTextReference(modelInfo, reference);

      // Filegroup references use the same database name lookup as full-text catalogs; for indexes
      // that are not full-text, that method leaves the reference as is and reports success.
      if (reference.Description == "Filegroup")
        return ResolveFullTextReference(modelInfo, reference);

      if (IsColumnReferences(reference))
        return ResolveColumnReferences(modelInfo, reference);

      return base.ResolveReference(modelInfo, reference);
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      SetTableColumns(modelInfo);
      SetUniqueColumns(modelInfo);
      SetSystemIndex(modelInfo);
      // Both operands are evaluated, so the filegroup step runs even if the base step fails.
      return base.AfterResolve(modelInfo) & ResolveFilegroup(modelInfo);
    }

    /// <summary>
    /// Only still unbound references whose type includes Column and whose description is in the
    /// list qualify.
    /// </summary>
    private bool IsColumnReferences(IDbObjectReference reference)
    {
      return reference.Object == null &&
             reference.Type.Contains(DbObjectType.Column) &&
             ColumnIndexReferences.Any(d => d == reference.Description);
    }

    private bool ResolveFulltextIndexColumnLanguage(BinderModelInfo modelInfo)
    {
      var fulltextIndex = modelInfo.Model as SqlFullTextIndexModel;

      if (fulltextIndex == null)
        return true;

      var dbModel = (SqlDatabaseModel) GetDatabaseFrom(modelInfo.ParentModel);
      // A full-text index cannot get default column languages without a database that defines one,
      // so resolution fails.
      if (dbModel == null || string.IsNullOrEmpty(dbModel.DefaultFulltextLanguage))
        return false;
      string language = dbModel.DefaultFulltextLanguage;
      for (int i = 0; i < fulltextIndex.ColumnsDetails.Count; i++)
      {
        FullTextIndexColumnDetails colDetails = fulltextIndex.ColumnsDetails[i];
        // Columns with their own language keep it; the rest get the database default.
        if (string.IsNullOrEmpty(colDetails.Language))
          colDetails.Language = language;
      }

      return true;
    }

    private void SetUniqueColumns(BinderModelInfo modelInfo)
    {
      var indexModel = (IIndexModel) modelInfo.Model;
      if (!indexModel.IsUnique)
        return;
      foreach (IDbObjectReference c in indexModel.Columns)
      {
        var column = (ColumnModel) c.Object;
        // An unbound column reference ends the loop, so later columns of the index are not marked.
        if (column == null)
          return;
        column.IsUnique = true;
      }
    }

    private void SetTableColumns(BinderModelInfo modelInfo)
    {
      var index = modelInfo.Model as SqlColumnstoreIndexModel;
      if (index == null)
        return;
      
      IDbObjectModel table = index.Parent.Object ?? modelInfo.ParentModel;
      if (table == null)
        return;

      // An empty columnstore column list is filled with one TargetColumns reference per column of
      // the table, in member order.
      if (!index.Columns.Any())
      {
        foreach (IDbObjectModel c in table.Members.GetMembersOfType(DbObjectType.Column))
        {
          index.AddReference(new DbObjectReference
          {
            Name = c.Name,
            Description = "TargetColumns",
            Object = c,
            Type = c.Type
          });
        }
      }
    }

    private bool ResolveFilegroup(BinderModelInfo modelInfo)
    {
      var current = modelInfo.Model as IDataStorageModel;
      if (current == null)
        return true;

      if (current.Parent.Object is SqlViewModel)
        return ResolveViewIndexFilegroup(current);

      if (current.Parent.Object != null)
      {
        var parent = current.Parent.Object as IDataStorageModel;
        if (parent == null)
          return true;

        // An index with no storage of its own takes the parent's filegroup and default flag; the
        // partition column is inherited separately.
        if (current.Storage == null)
        {
          current.Storage = parent.FileGroup;
          current.IsDefaultFileGroup = parent.IsDefaultFileGroup;
        }

        if (current.PartitionColumn == null)
          current.PartitionColumn = parent.PartitionColumn;
      }
      else
      {
        // An index whose parent object is unbound cannot inherit storage, so resolution fails.
        return false;
      }
      return true;
    }

    private bool ResolveViewIndexFilegroup(IDataStorageModel index)
    {
      if (index.Storage != null)
        return true;

      DatabaseModel databaseModel = GetDatabaseFrom(index);
      if (databaseModel == null)
        return false;

      // A view index without storage is placed on the database's default filegroup, skipping
      // memory-optimized filegroups.
      IDbObjectModel filegroup =
        databaseModel.Members.GetMembersOfType(DbObjectType.FileGroup).FirstOrDefault(
          fg =>
          {
            var sqlDbFileGroupModel = (SqlDbFileGroupModel) fg;
            return sqlDbFileGroupModel.IsDefault &&
                   sqlDbFileGroupModel.FileGroupType != SqlDbFileGroupType.Memory;
          });
      if (filegroup == null)
        return false;

      var reference = new DbObjectReference
      {
        Type = DbObjectType.FileGroup,
        Object = filegroup,
        Name = filegroup.Name,
        Description = "Storage",
        Parent = new DbObjectReference
        {
          Name = databaseModel.Name,
          Type = databaseModel.Type,
          Object = databaseModel
        }
      };

      index.Storage = reference;
      index.IsDefaultFileGroup = true;
      return true;
    }

    private bool ResolveRelatedKeyOfIndex(BinderModelInfo modelInfo)
    {
      IDbObjectModel parent = modelInfo.Model.Parent.Object;
      if (parent == null)
        return false;

      var index = modelInfo.Model as SqlRelationalIndexModel;
      // Only relational indexes whose related key is declared but still unbound need the lookup;
      // all others succeed here.
      if (index == null || index.RelatedKey == null || index.RelatedKey.Object != null)
        return true;

      SqlUniqueKeyModel uniqueKey = null;

      // The matching unique key must share the index name and carry a related-index reference,
      // which is then pointed back at this index.
      foreach (SqlUniqueKeyModel uk in parent.Members.GetMembersOfType(DbObjectType.UniqueKey))
      {
        if (IsNameEquals(uk.Name, index.Name))
        {
          if (uk.RelatedIndex != null)
          {
            uniqueKey = uk;
            break;
          }
        }
      }

      bool result;
      if (result = uniqueKey != null)
      {
        index.RelatedKey.Object = uniqueKey;
        uniqueKey.RelatedIndex.Object = index;

        // The index's TargetColumns references are shared with the unique key so both describe the
        // same columns.
        foreach (IDbObjectReference c in index.References)
        {
          if (c.Description == "TargetColumns")
            uniqueKey.AddReference(c);
        }
      }
      return result;
    }

    private bool ResolvePrimaryIndex(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel parent = modelInfo.Model.Parent.Object ?? modelInfo.ParentModel;
      // With no parent to search, the reference is left unbound without failing resolution.
      if (parent == null)
        return true;

      string name = reference.Name;

      foreach (IDbObjectModel index in parent.Members.GetMembersOfType(DbObjectType.Index))
      {
        if (IsNameEquals(name, index.Name))
        {
          reference.Object = index;
          return true;
        }
      }

      return false;
    }

    private bool ResolveFullTextReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      var ftIndex = modelInfo.Model as SqlFullTextIndexModel;
      if (ftIndex == null || reference.Object != null)
        return true;

      DatabaseModel database = GetDatabaseFrom(ftIndex);
      if (database == null)
        return false;

      IDbObjectModel member =
        database.Members.GetMembersOfType(reference.Type)
          .Where(m => IsNameEquals(m.Name, reference.Name)).FirstOrDefault();
      if (member != null)
        reference.Object = member;

      // Succeeds only if the reference ends up bound, either earlier or by this lookup.
      return reference.Object != null;
    }

    private void SetSystemIndex(BinderModelInfo modelInfo)
    {
      var index = modelInfo.Model as SqlIndexModel;
      var table = modelInfo.ParentModel as SqlTableModel;
      // Any model whose parent is a file table is flagged as system.
      if (table != null && table.IsFileTable)
        modelInfo.Model.IsSystem = true;
      if (index != null && index.IsSystem && table != null)
      {
        // Index for InMemory optimized tables has always STATISTICS_NORECOMPUTE = ON.
        if (table.MemoryOptimization)
          index.StatisticsNoRecompute = true;
      }
    }
  }
}
