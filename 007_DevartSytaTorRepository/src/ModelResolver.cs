/*
 * Binds one model. It attaches the model to the parent found in the repository by ParentUID,
 * resolves each of its references through the repository, then runs the AfterResolve hook.
 * Subclasses override ModelType, GetParent, ResolveReference and AfterResolve. They use the
 * helpers to find a column in the parent, match a data type name through its base types, and find
 * the enclosing database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Data;

namespace Devart.SytaTor.Repository
{
	public class ModelResolver : IModelResolver
	{

		public ModelResolver(IIocContainer container,IObjectRepository repository)
		{		
			Repository = repository;
			NameConverter = container.Resolve<ISchemaObjectNameConverter>();
		}

		#region IModelResolver Members

		public virtual DbObjectType ModelType
		{
			get { return DbObjectType.Unknown; }
		}

		protected IObjectRepository Repository
		{ get; private set;}

		protected ISchemaObjectNameConverter NameConverter
		{ get; private set; }

		public bool Resolve(BinderModelInfo modelInfo)
		{
			// The non-short-circuit & runs all three steps even after one fails, so every
			// reference is still tried and the failed ones are recorded.
			return ResolveParent(modelInfo) & ResolveReferences(modelInfo)
				& AfterResolve(modelInfo);
		}

		private bool ResolveParent(BinderModelInfo modelInfo)
		{
			var reference = modelInfo.ParentReference;
			// The Parent flag keeps a repeated Resolve from adding the model to its parent's
			// Members twice.
			if (reference == null || modelInfo.Status.HasFlag(BindStatus.Parent))
				return true;

			return ResolveParent(modelInfo, reference);
		}

		protected virtual bool ResolveParent(BinderModelInfo modelInfo, IDbObjectReference parentReference)
		{
			var parent = GetParent(modelInfo);
			if (parent == null)
			{
				Tracer.WriteErrorLine("BINDING FAILED! The PARENT of '{0}' was NOT FOUND.", modelInfo.Model.UID);
				return false;
			}
			parentReference.Object = parent;
			
			parent.Members.Add(modelInfo.Model);
			modelInfo.Status |= BindStatus.Parent;
			return true;
		}

		protected virtual bool AfterResolve(BinderModelInfo modelInfo)
		{
			return true;
		}

		protected virtual IDbObjectModel GetParent(BinderModelInfo modelInfo)
		{
			return Repository.GetObject(modelInfo.Model.ParentUID);
		}

		private bool ResolveReferences(BinderModelInfo modelInfo)
		{
			bool result = true;
			List<IDbObjectReference> notResolved = new List<IDbObjectReference>();
			foreach (var reference in modelInfo.References)
			{
				bool resolved = ResolveReference(modelInfo, reference);
				result &= resolved;
				if (!resolved)
				{
					notResolved.Add(reference);
				}
			}

			if (notResolved.Count > 0)
			{
				// Only the references that failed are handed on for a later attempt.
				modelInfo.SetReferencesToResolve(notResolved);
			}

			return result;
		}

		protected virtual bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			var targetObject = Repository.Resolve(reference);
			if (targetObject == null)
			{
				return false;
			}
			return true;
		}

		protected bool ResolveColumnReferences(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			// The table context comes from the resolved parent reference, or from ParentModel when
			// that is not available.
			var model = (modelInfo.Model.Parent != null ? modelInfo.Model.Parent.Object : null)??modelInfo.ParentModel;
			if (model != null)
			{
				var column = model.Members.GetMembersOfType(DbObjectType.Column).
					FirstOrDefault(col => IsNameEquals(col.Name, reference.Name));
				if (column != null)
				{
					reference.Object = column;
                    return true;
				}
			}
			return false;
		}

		protected virtual bool IsNameEquals(string name1, string name2)
		{
			return NameConverter.Compare(name1,name2)==0;
		}

		protected bool CheckTypeName(IDataTypeModel type, params string[] names)
		{
			// Walks the BaseType chain until a system type is reached. For a user type based on
			// another user type based on int, checking "int" matches at the third level.
			return names.Any(name => IsNameEquals(type.Name, name)) || (!type.IsSystemType && CheckTypeName(type.BaseType.Object as IDataTypeModel, names));
		}

		/// <summary>
		/// Stops with null at the first parent reference that has no resolved object.
		/// </summary>
		protected DatabaseModel GetDatabaseFrom(IDbObjectModel model)
		{
			if (model.Type == DbObjectType.Database)
				return model as DatabaseModel;
			if (model.Parent != null && model.Parent.Object != null)
				return GetDatabaseFrom(model.Parent.Object);

			return null;
		}
		#endregion

	}
}
