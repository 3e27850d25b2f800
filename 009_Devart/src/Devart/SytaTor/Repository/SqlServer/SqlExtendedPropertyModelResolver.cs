/*
 * Binds extended property models to the object they describe. Parent resolution starts from the
 * parent model supplied with the bind info, or looks one up by ParentUID. It first rebinds a
 * column property of a table-valued function to the matching column of the function's return
 * table. It may then resolve the model's last reference in place of the parent. The chosen object
 * gains the property as a member, and the ParentResolved flag marks the work as done. After
 * resolution, a property with no collation takes the database's collation name.
 */
using System.Data;
using Devart.SytaTor.DbObjectModels;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlExtendedPropertyModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlExtendedPropertyModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.ExtendedProperty;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveParent(BinderModelInfo modelInfo, IDbObjectReference parentReference)
    {
      IDbObjectModel model = modelInfo.Model;
      IDbObjectModel iDbObjectModel = modelInfo.ParentModel;
      // When no parent is supplied, the model is looked up by ParentUID. The ParentResolved
      // shortcut applies only when a parent was supplied.
      if (iDbObjectModel == null)
      {
        iDbObjectModel = base.Repository.GetObject(model.ParentUID);
      }
      else if (modelInfo.Status.HasFlag(BindStatus.ParentResolved))
      {
        return true;
      }
      // Failure to rebind a table-valued-function column makes the whole parent resolution fail.
      if (!this.ResolveFunctionColumnExtendedProperty(model))
      {
        return false;
      }
      IDbObjectReference dbObjectReference = model.References.LastOrDefault<IDbObjectReference>();
      // The last reference replaces the parent in three cases: it is a different reference from
      // Parent, no parent object was found, or it is a trigger reference with no parent of its
      // own. If resolving that reference returns null, binding fails.
      if (dbObjectReference != null && (dbObjectReference != model.Parent || iDbObjectModel == null || (dbObjectReference.Type == DbObjectType.Trigger && dbObjectReference.Parent == null)))
      {
        iDbObjectModel = base.Repository.Resolve(dbObjectReference);
        if (iDbObjectModel == null)
        {
          return false;
        }
      }
      iDbObjectModel.Members.Add(model);
      model.ParentUID = iDbObjectModel.UID;
      model.Parent.Object = iDbObjectModel;
      // With this flag set, a later call that supplies a parent returns early instead of adding
      // the property to the members a second time.
      modelInfo.Status |= BindStatus.ParentResolved;
      return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      this.SetExtendedPropertyCollation(modelInfo);
      return base.AfterResolve(modelInfo);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ResolveFunctionColumnExtendedProperty(IDbObjectModel extendedProp)
    {
      if (extendedProp.Parent.Type.Contains(DbObjectType.Column) && extendedProp.Parent.Parent.Type.Contains(DbObjectType.TableValuedFunction))
      {
        IDbObjectModel iDbObjectModel = base.Repository.Resolve(extendedProp.Parent.Parent);
        if (iDbObjectModel == null)
        {
          return false;
        }
        // A grandparent that resolves to some other type is left as it is and counts as success.
        if (iDbObjectModel.Type != DbObjectType.TableValuedFunction)
        {
          return true;
        }
        var returnTableParam = (from x in iDbObjectModel.Members.GetMembersOfType(DbObjectType.Parameter).Cast<ParameterModel>()
                                where x.Direction == ParameterDirection.ReturnValue
                                select x).FirstOrDefault<ParameterModel>();
        if (returnTableParam == null)
        {
          return false;
        }
        // The return-value parameter's data type is resolved to a model whose members hold the
        // returned columns.
        IDbObjectModel returnTable = base.Repository.Resolve(returnTableParam.DataType);
        if (returnTable == null)
        {
          return false;
        }
        IDbObjectReference colRef = extendedProp.Parent;
        IDbObjectModel column = returnTable.Members.GetMembersByMask(colRef.Type).FirstOrDefault((IDbObjectModel x) => this.IsNameEquals(x.Name, colRef.Name));
        if (column == null)
        {
          return false;
        }
        colRef.Object = column;
      }
      return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetExtendedPropertyCollation(BinderModelInfo modelInfo)
    {
      SqlExtendedPropertyModel sqlExtendedPropertyModel = (SqlExtendedPropertyModel)modelInfo.Model;
      // An existing collation is kept. Only a null, empty or whitespace value is replaced by the
      // database's CollationName, and only when a database is found.
      if (string.IsNullOrWhiteSpace(sqlExtendedPropertyModel.Collation))
      {
        SqlDatabaseModel sqlDatabaseModel = (SqlDatabaseModel)base.GetDatabaseFrom(modelInfo.Model);
        if (sqlDatabaseModel != null)
        {
          sqlExtendedPropertyModel.Collation = sqlDatabaseModel.CollationName;
        }
      }
    }
  }
}
