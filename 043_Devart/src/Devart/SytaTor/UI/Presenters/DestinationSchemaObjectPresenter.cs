/*
 * Extends the object presenter with a schema list and a current schema, both fixed at
 * construction. New object names are then qualified by database, schema and table, not by database
 * and table alone.
 */
using System.Collections;
using System.ComponentModel;
using Devart.SytaTor.ComponentModel;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.ViewModel;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.UI;
using Devart.Shell;

namespace Devart.SytaTor.UI.Presenters
{
	public class DestinationSchemaObjectPresenter : DestinationObjectPresenter, IDestinationSchemaObjectPresenter, IDestinationObjectPresenter, IDatabaseDestinationPresenter, IConnectionDestinationPresenter, IDestination, IBindablePropertyProvider<DestinationProperty>, INotifyPropertyChanged
	{
		private readonly IDestinationObjectViewModel currentschema;

		private readonly IList schemalist;

		public IDestinationObjectViewModel CurrentSchema => currentschema;

		public IList SchemaList => schemalist;

		public DestinationSchemaObjectPresenter(IIocContainer container, IList objects, IList schemas, IDestinationObjectViewModel currentSchema)
			: base(container, objects)
		{
			schemalist = schemas;
			currentschema = currentSchema;
		}

		/// <summary>
		/// The schema part is the name of the current schema's database object, so CurrentSchema
		/// and its Value must be non-null. Example: database Sales, schema dbo and table Orders are
		/// joined in that order.
		/// </summary>
		public override string GetNewObjectName(string tableName)
		{
			return NameConverter.Build(SchemaObjectNameFormat.Default, new string[3] { DatabaseName, CurrentSchema.Value.Name, tableName });
		}
	}
}
