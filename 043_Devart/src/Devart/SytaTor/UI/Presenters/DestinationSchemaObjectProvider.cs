/*
 * Adds a schema level to destination object loading. For a database owner, its schemas are fetched
 * first, one of them becomes the selected schema, and objects are loaded from that schema. The
 * choice prefers RequestedSchema and falls back to the subclass's DefaultSchema. The schema list
 * and the selection are passed to each presenter this provider creates. Objects that belong to the
 * requested schema are shown by their bare name.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Windows.Forms;
using Devart.Data;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.ViewModel;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.Interfaces;

namespace Devart.SytaTor.UI.Presenters
{
	public abstract class DestinationSchemaObjectProvider : DestinationObjectProvider, IDestinationSchemaObjectProvider
	{
		private IDestinationObjectViewModel selectedSchema;

		private IList schemas;

		private string targetSchemaname;

		public string RequestedSchema
		{
			get
			{
				return targetSchemaname;
			}
			set
			{
				targetSchemaname = value;
			}
		}

		protected abstract string DefaultSchema { get; }

		public DestinationSchemaObjectProvider(IIocContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// Uses the schema list and selection stored by the latest GetObjectsProvider call, so that
		/// call must come first.
		/// </summary>
		protected override IDestinationObjectPresenter CreatePresenter(IList models)
		{
			return container.Resolve<IDestinationSchemaObjectPresenter>(new object[] { models, schemas, selectedSchema });
		}

		/// <summary>
		/// A database owner is replaced by its chosen schema. Any other owner keeps its place, and
		/// the selection is picked again from the schema list stored by an earlier database fetch.
		/// </summary>
		protected override ObjectsDestinationProvider GetObjectsProvider(IDbObject owner)
		{
			if (owner.ObjectType == "Database")
			{
				return base.GetObjectsProvider(GetSchemaByName(owner));
			}
			IDestinationObjectViewModel destinationObjectViewModel = DefaultSchemaModel();
			selectedSchema = destinationObjectViewModel;
			return base.GetObjectsProvider(owner);
		}

		private IDbObject GetSchemaByName(IDbObject dataSource)
		{
			ObjectsDestinationProvider objectsDestinationProvider = CreateDataSourceProvider(dataSource);
			// Only schemas are fetched here, named through this class's GetObjectName so that they
			// keep their bare names.
			objectsDestinationProvider.ContentTypes = DbObjectType.Schema;
			objectsDestinationProvider.DataSourceFilter = DbObjectsFilter;
			objectsDestinationProvider.GetObjectsMethod = GetObjectName;
			schemas = objectsDestinationProvider.GetObjects(cancellation.Token);
			selectedSchema = DefaultSchemaModel();
			return selectedSchema.Value;
		}

		/// <summary>
		/// Takes the schema whose name equals RequestedSchema, or else the first schema in the
		/// list, which must hold at least one entry. A blank request is replaced by DefaultSchema
		/// and stays that way for later calls. Example: with schemas [sales, dbo], a blank request
		/// and default dbo, dbo is chosen.
		/// </summary>
		private IDestinationObjectViewModel DefaultSchemaModel()
		{
			if (string.IsNullOrEmpty(RequestedSchema))
			{
				RequestedSchema = DefaultSchema;
			}
			IDestinationObjectViewModel destinationObjectViewModel = (IDestinationObjectViewModel)schemas[0];
			foreach (IDestinationObjectViewModel schema in schemas)
			{
				if (schema.Value.Name == RequestedSchema)
				{
					destinationObjectViewModel = schema;
					break;
				}
			}
			return destinationObjectViewModel;
		}

		protected override string GetObjectName(IDbObject dbObject)
		{
			// Schemas themselves, and objects whose schema name matches the request exactly, keep
			// their bare name; all other objects use the base naming.
			if (!(dbObject.ObjectType == "Schema") && string.CompareOrdinal(dbObject.SchemaName, RequestedSchema) != 0)
			{
				return base.GetObjectName(dbObject);
			}
			return dbObject.Name;
		}
	}
}
