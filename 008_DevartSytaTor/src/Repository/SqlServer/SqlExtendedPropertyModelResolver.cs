/*
 * Binds extended properties to the object they describe and fills in a missing collation.
 * ResolveParent starts from modelInfo.ParentModel or a repository lookup by ParentUID. It first
 * rebinds column references that point into a table-valued function's return table, then may swap
 * the parent for the object named by the property's last reference. Once bound, the property joins
 * the parent's members and BindStatus.ParentResolved is set, so a later call with a known parent
 * returns at once. AfterResolve copies the database collation before the base step.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
using DbParameterBase = System.Data.Common.DbParameter;
using ParameterDirection = System.Data.ParameterDirection;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlExtendedPropertyModelResolver : SqlServerModelResolver
	{

		public SqlExtendedPropertyModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.ExtendedProperty; }
		}

		protected override bool ResolveParent(BinderModelInfo modelInfo, IDbObjectReference parentReference)
		{
			// The case of extended property on stored procedure/table value function defined with "Create Procedure\Function(ComplexType)"
			IDbObjectModel model = modelInfo.Model;
			IDbObjectModel parentModel = modelInfo.ParentModel; 
			if (parentModel == null)
			{
				parentModel = Repository.GetObject(model.ParentUID);
			}
			else if (modelInfo.Status.HasFlag(BindStatus.ParentResolved))
			{
				return true;
			}
			// resolve stored procedure generated column extended property
			if (!ResolveFunctionColumnExtendedProperty(model))
			{
				return false;
			}
			// if there were some references to parent, try to use the last one reference as a parent
			IDbObjectReference lastRef = model.References.LastOrDefault();
			if (lastRef != null)
			{
				// The last reference replaces the parent when it is not the Parent reference, when
				// no parent model was found, or when it is a trigger reference without a parent
				// reference.
				if (lastRef != model.Parent /* extended prop could be on trigger */ ||
				    parentModel == null || lastRef.Type == DbObjectType.Trigger && lastRef.Parent == null)
				{
					parentModel = Repository.Resolve(lastRef);
					if (parentModel == null)
					{
						return false;
					}
				}
			}
			parentModel.Members.Add(model);
			model.ParentUID = parentModel.UID;
			model.Parent.Object = parentModel;
			modelInfo.Status |= BindStatus.ParentResolved;
			return true;
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetExtendedPropertyCollation(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		private bool ResolveFunctionColumnExtendedProperty(IDbObjectModel extendedProp)
		{
			// Only properties on a column whose grandparent type includes TableValuedFunction are
			// handled; all others return true unchanged.
			if ((extendedProp.Parent.Type & DbObjectType.Column) != 0 && extendedProp.Parent.Parent.Type.Contains(DbObjectType.TableValuedFunction))
			{
				IDbObjectModel tableFunc = Repository.Resolve(extendedProp.Parent.Parent);
				if (tableFunc == null)
				{
					return false;
				}
				// If the resolved object is not exactly a table-valued function, there is no
				// return table to search and the property passes through.
				if (tableFunc.Type != DbObjectType.TableValuedFunction)
				{
					return true;
				}
				// The columns live on the return table type, reached through the ReturnValue
				// parameter's DataType reference.
				ParameterModel retVal = tableFunc.Members.GetMembersOfType(DbObjectType.Parameter).Cast<ParameterModel>()
					.FirstOrDefault((ParameterModel x) => x.Direction == ParameterDirection.ReturnValue);
				if (retVal == null)
				{
					return false;
				}
				IDbObjectModel returnTable = Repository.Resolve(retVal.DataType);
				if (returnTable == null)
				{
					return false;
				}
				IDbObjectReference colRef = extendedProp.Parent;
				IDbObjectModel column = returnTable.Members.GetMembersByMask(colRef.Type).FirstOrDefault(x => IsNameEquals(x.Name, colRef.Name));
				if (column == null)
				{
					return false;
				}
				colRef.Object = column;
			}
			return true;
		}

		private void SetExtendedPropertyCollation(BinderModelInfo modelInfo)
		{
			SqlExtendedPropertyModel extPropModel = ((SqlExtendedPropertyModel)modelInfo.Model);
			// An explicit collation is kept; only a null, empty or whitespace value takes the
			// database's CollationName.
			if (string.IsNullOrWhiteSpace(extPropModel.Collation))
			{
				var db = (SqlDatabaseModel)GetDatabaseFrom(modelInfo.Model);
				if (db != null)
				{
					extPropModel.Collation = db.CollationName;
				}
			}
		}

	}
}
