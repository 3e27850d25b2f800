/*
 * Base for describers of items owned by other objects, whose parent may sit in one of several
 * collections. BeforeFetch gathers the collection for each given parent type. Lookups then search
 * those collections by schema, object and, optionally, item name.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal abstract class ObjectsOwnerItemDescriber : ObjectExtendedPropertiesDescriberBase
	{
		private DbObjectType[] parentTypes;
		private SortedList<DbObjectType, NamedItemDescriberStruct> parentCollections;

		protected ObjectsOwnerItemDescriber(string typeName, string schemaName, string objectName, params DbObjectType[] parentTypes)
			: base(null, typeName, schemaName, objectName)
		{
			this.parentTypes = parentTypes;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			parentCollections = new SortedList<DbObjectType, NamedItemDescriberStruct>();
			// Types for which the context returns no collection are skipped. A type listed twice
			// makes SortedList.Add throw ArgumentException. Lookups need this step to have run,
			// because parentCollections is null before it.
			foreach (DbObjectType parentType in parentTypes)
			{
				IDescribeModelCollection collection = Context.GetCollection(this, parentType);
				if (collection != null)
				{
					parentCollections.Add(parentType, new NamedItemDescriberStruct(collection));
				}
			}
		}

		protected override IDbObjectModel GetDescriptionModel(string name, string schemaName = null)
		{
			return FindParentModel(null, name, schemaName);
		}

		protected IDbObjectModel GetParentModel(DbObjectType parentType, string itemName, string objectName, string schemaName)
		{
			IDbObjectModel model;
			if (!parentCollections.ContainsKey(parentType) || !TryGetModel(parentCollections[parentType], itemName, objectName, schemaName, out model))
				return null;

			return model;
		}

		/// <summary>
		/// Searches the collections in the SortedList's key order and returns the first match, or
		/// null when none holds the name.
		/// </summary>
		protected IDbObjectModel FindParentModel(string itemName, string objectName, string schemaName)
		{
			foreach (KeyValuePair<DbObjectType, NamedItemDescriberStruct> pair in parentCollections)
			{
				IDbObjectModel model;
				if (TryGetModel(pair.Value, itemName, objectName, schemaName, out model))
					return model;
			}

			return null;
		}

		private bool TryGetModel(NamedItemDescriberStruct item, string itemName, string objectName, string schemaName, out IDbObjectModel model)
		{
			int index = item.index;
			// A null item name looks up the owning object itself; otherwise the lookup finds the
			// item under that object.
			model = itemName == null
				? DescriberHelper.GetModel(item.objectsColection, schemaName, objectName, ref index)
				: DescriberHelper.GetModel(item.objectsColection, schemaName, objectName, itemName, ref index);
			if (model != null)
			{
				item.index = index;
				return true;
			}

			return false;
		}
	}
}
