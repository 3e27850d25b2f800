/*
 * Shared base for extended-property describers. It stores the target schema, object name and
 * object type. MakeExtendedDescription joins a property model to the model it extends, which is
 * found through the subclass's GetDescriptionModel.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal abstract class ObjectExtendedPropertiesDescriberBase : ObjectDescriber
	{
		protected readonly DbObjectType objectType;

		public string SchemaName { get; private set; }

		public string ObjectName { get; private set; }

		protected abstract IDbObjectModel GetDescriptionModel(string name, string schemaName = null);

		protected ObjectExtendedPropertiesDescriberBase(DbObjectType objectType, string typename, string schemaName, string objName)
			: base(typename)
		{
			this.objectType = objectType;
			SchemaName = schemaName;
			ObjectName = objName;
		}

		/// <summary>
		/// When no described model is found, the property is not added. On a match it takes the
		/// found model's root UID, and that model's UID as its parent UID, and is then registered
		/// with the stored object type.
		/// </summary>
		protected void MakeExtendedDescription(IDbObjectModel model, string schemaName, string name)
		{
			IDbObjectModel extendedItemModel = GetDescriptionModel(name, schemaName);
			if (extendedItemModel != null)
			{
				model.RootUID = extendedItemModel.RootUID;
				model.ParentUID = extendedItemModel.UID;
				model.Parent = GetIdentifierModel(schemaName, name, extendedItemModel.Type);

				AddExtendingModel(model, objectType);
			}
		}

		/// <summary>
		/// Pairs a model collection with a position that lookups pass by ref into
		/// DescriberHelper.GetModel.
		/// </summary>
		protected struct NamedItemDescriberStruct
		{
			public int index;
			public IDescribeModelCollection objectsColection;

			public NamedItemDescriberStruct(IDescribeModelCollection collection, int index = 0)
			{
				this.objectsColection = collection;
				this.index = index;
			}
		}
	}
}
