/*
 * Single-collection form of the extended-property base. BeforeFetch fetches the collection for the
 * configured object type. The GetDescriptionModel overloads search it by name; by schema and name;
 * or by schema, object and item name.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal abstract class ObjectExtendedPropertiesDescriberImplementation : ObjectExtendedPropertiesDescriberBase
	{
		private NamedItemDescriberStruct nameValues;

		protected ObjectExtendedPropertiesDescriberImplementation(DbObjectType objectType, string typeName, string schemaName, string objName)
			: base(objectType, typeName, schemaName, objName)
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// This must run before any lookup, since nameValues holds no collection until then.
			// Each fetch starts again at position 0.
			nameValues = new NamedItemDescriberStruct(Context.GetCollection(this, objectType));
		}

		protected override IDbObjectModel GetDescriptionModel(string name, string schemaName = null)
		{
			// A null schema selects the name-only lookup.
			if (schemaName == null)
				return DescriberHelper.GetModel(nameValues.objectsColection, name, ref nameValues.index);

			return DescriberHelper.GetModel(nameValues.objectsColection, schemaName, name, ref nameValues.index);
		}

		protected IDbObjectModel GetDescriptionModel(string itemName, string objectName, string schemaName)
		{
			return DescriberHelper.GetModel(nameValues.objectsColection, schemaName, objectName, itemName, ref nameValues.index);
		}
	}
}
