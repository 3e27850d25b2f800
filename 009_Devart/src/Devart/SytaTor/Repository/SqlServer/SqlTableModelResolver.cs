/*
 * Binds SQL Server tables and their columns. A partition-column reference is resolved by matching
 * names against the table's own columns. After resolution, the table, or a column's owning table,
 * is given a storage filegroup reference when it lacks one. The code picks "Storage",
 * "TextImageTable" or "FileStream" from the column's data type, then references the database's
 * default filegroup of the matching kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Data;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlTableModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlTableModelResolver(Shell.IIocContainer container, IObjectRepository repository)
      : base(container, repository)
    {
    }

    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return DbObjectType.Table; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDataStorageModel storage = modelInfo.Model as IDataStorageModel;
      // The check compares references by identity, so only the storage's own PartitionColumn
      // object takes this path.
      if (storage != null && storage.PartitionColumn != null && reference == storage.PartitionColumn)
      {
        return ResolvePartitionColumn(storage);
      }

      return base.ResolveReference(modelInfo, reference);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      // The non-short-circuit & makes the base AfterResolve run even when the filegroup step
      // fails. The result is true only if both succeed.
      return ResolveTableDefaultFilegroup(modelInfo) & base.AfterResolve(modelInfo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ResolvePartitionColumn(IDataStorageModel storage)
    {
      IList<IDbObjectModel> columns = ((IDbObjectModel) storage).Members.GetMembersOfType(DbObjectType.Column);
      foreach (IDbObjectModel column in columns)
      {
        if (IsNameEquals(column.Name, storage.PartitionColumn.Name))
        {
          storage.PartitionColumn.Object = column;
          return true;
        }
      }
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ResolveTableDefaultFilegroup(BinderModelInfo modelInfo)
    {
      IDbObjectModel parent = modelInfo.ParentModel;

      // Models with no parent, or with a parameter parent (for example columns of a table type),
      // need no filegroup and count as resolved.
      if (parent == null || parent.Type == DbObjectType.Parameter)
      {
        return true;
      }

      IDbObjectModel model = modelInfo.Model;

      SqlColumnModel column = model as SqlColumnModel;

      // For a column, the owning table gets the reference. Any other model is cast to
      // SqlTableModel, and that cast throws if the model is not a table.
      IDbObjectModel type = column != null ? (IDbObjectModel) ((DbObjectModel) column).Parent.Object : (IDbObjectModel) (SqlTableModel) model;

      if (type == null)
      {
        return false;
      }

      string storageId = "Storage";

      if (column != null && ((ColumnModel) column).DataType != null)
      {
        IDataTypeModel dataType = ((ColumnModel) column).DataType.Object as IDataTypeModel;

        if (dataType == null)
        {
          return false;
        }

        // Example: a filestream varbinary with length -1 (MAX) uses "FileStream". nvarchar with
        // length -1, or text, uses "TextImageTable". nvarchar(50) keeps "Storage".
        if (column.IsFilestream && IsNameEquals(((IDbObjectModel) dataType).Name, "varbinary") && dataType.Length == -1)
        {
          storageId = "FileStream";
        }
        else if (CheckTypeName(dataType, new[]
          {"text", "ntext", "image", "xml"}) ||
            (CheckTypeName(dataType, new[]
              {"varchar", "nvarchar", "varbinary"}) && dataType.Length == -1))
        {
          storageId = "TextImageTable";
        }
      }

      // An existing reference under this description is kept as is.
      if (type.GetReference(storageId) != null)
      {
        return true;
      }

      // The database is taken as the table's grandparent. A missing level fails resolution.
      IDbObjectModel database = type.Parent.Object != null ? type.Parent.Object.Parent.Object : null;

      if (database == null)
      {
        return false;
      }

      IDbObjectModel fg =
        database.Members.GetMembersOfType(DbObjectType.FileGroup).FirstOrDefault(fg0 =>
        {
          SqlDbFileGroupModel fileGroup = (SqlDbFileGroupModel) fg0;

          // FileStream storage needs a default filegroup of type FileStream. Every other storage
          // needs a default filegroup of any other type.
          return
            fileGroup.IsDefault &&
              (storageId != "FileStream" && fileGroup.FileGroupType != SqlDbFileGroupType.FileStream ||
                storageId == "FileStream" && fileGroup.FileGroupType == SqlDbFileGroupType.FileStream);
        });

      if (fg == null)
      {
        return false;
      }

      // The Description records which storage slot the reference fills. The parent reference
      // points at the database.
      DbObjectReference reference = new DbObjectReference
        {Type = DbObjectType.FileGroup, Object = fg, Name = fg.Name, Description = storageId};
      reference.Parent = new DbObjectReference {Name = database.Name, Type = database.Type, Object = database};

      type.AddReference(reference);

      return true;
    }
  }
}
