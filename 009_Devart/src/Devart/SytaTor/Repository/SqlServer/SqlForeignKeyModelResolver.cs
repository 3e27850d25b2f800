/*
 * Fills in the name of the constraint a foreign key references, if it isn't already set. When the
 * key has referenced columns, it picks a unique index on the target table whose column set equals
 * them. When it has none, it falls back to the target table's primary key and prefers the name of
 * its related index. It returns false while the target table or a needed column object is still
 * unbound.
 */
using Devart.SytaTor.DbObjectModels;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Common;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlForeignKeyModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlForeignKeyModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.ForeignKey;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      // The non-short-circuit & makes SetReferencedConstraint run even when the base step fails.
      // The result is true only if both steps succeed.
      return base.AfterResolve(modelInfo) & this.SetReferencedConstraint(modelInfo);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool SetReferencedConstraint(BinderModelInfo modelInfo)
    {
      SqlForeignKeyModel sqlForeignKeyModel = (SqlForeignKeyModel)modelInfo.Model;
      if (!string.IsNullOrEmpty(sqlForeignKeyModel.ReferencedConstraint))
      {
        return true;
      }
      var list = sqlForeignKeyModel.GetReferencedColumns().Select((IDbObjectReference r) => r.Object).ToList<IDbObjectModel>();
      SqlTableModel sqlTableModel = sqlForeignKeyModel.TargetTable.Object as SqlTableModel;
      if (sqlTableModel == null)
      {
        return false;
      }
      if (list.Count > 0)
      {
        // Any referenced column that is still unbound makes the method return false, because no
        // index could be matched yet.
        if (list.Any((IDbObjectModel c) => c == null))
        {
          return false;
        }
        var enumerable = from idx in sqlTableModel.Members.GetMembersOfType(DbObjectType.Index).Cast<IndexModel>()
                         where idx.IsUnique
                         select idx;
        if (enumerable.SelectMany((IndexModel u) => u.Columns).Any((IDbObjectReference r) => r.Object == null))
        {
          return false;
        }
        IndexModel indexModel = null;
        // Column order doesn't matter here. For referenced columns A, B, a unique index on B, A
        // matches, while one on A, B, C fails the count check.
        foreach (IndexModel candidate in enumerable)
        {
          // A unique index qualifies when its columns are exactly the referenced columns; with several
          // matches the last one wins.
          if (candidate.Columns.Count<IDbObjectReference>() == list.Count && candidate.Columns.Select((IDbObjectReference r) => r.Object).Intersect(list).Count<IDbObjectModel>() == list.Count)
          {
            indexModel = candidate;
          }
        }
        // If no unique index matches, ReferencedConstraint stays empty but the method still
        // returns true.
        if (indexModel != null)
        {
          sqlForeignKeyModel.ReferencedConstraint = indexModel.Name;
        }
      }
      else if (sqlTableModel.PrimaryKey != null)
      {
        SqlUniqueKeyModel sqlUniqueKeyModel = (SqlUniqueKeyModel)sqlTableModel.PrimaryKey;
        // The primary key's related index name is used when it is non-empty; otherwise the key's
        // own name is used.
        sqlForeignKeyModel.ReferencedConstraint = ((!string.IsNullOrEmpty(sqlUniqueKeyModel.RelatedIndex.Name)) ? sqlUniqueKeyModel.RelatedIndex.Name : sqlUniqueKeyModel.Name);
      }
      return true;
    }
  }
}
