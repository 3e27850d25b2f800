/*
 * Extends the destination presenter for targets chosen by database. It holds the chosen database
 * name, resolves the combo box presenter from the container, and copies the schema as well as the
 * connection when one destination is set up from another. Validation and edit-value formatting
 * leave the value as it is, and subclasses can override them.
 */
using Devart.Common;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor.UI.Presenters
{
	public class DatabaseDestinationPresenter : DestinationPresenter, IDatabaseDestinationPresenter
	{
		#region IDatabaseDestinationPresenter Members

		public string DatabaseName {
			get;
			set;
		}

		public virtual IDatabaseComboBoxPresenter ComboBoxPresenter
		{
			// Resolved from the container on every read and never cached in this class.
			get { return container.Resolve<IDatabaseComboBoxPresenter>(); }
		}

		public virtual string SchemaLabelText
		{
			get
			{
				return UIRes.DatabaseDestinationControl_lbSchema_Text;
			}
		}

		public virtual object ValidateDatabaseName(object database)
		{
			return database;
		}

		public virtual bool FormatEditValue(ref object value)
		{
			return false;
		}

		public override void SetupContent(IDestination target, IDestination source)
		{
			base.SetupContent(target, source);
			// Runs after the base copy of the connection, so the target receives both the
			// connection and the schema from the source.
			target.SetProperty(DestinationProperty.Schema, source.GetProperty(DestinationProperty.Schema));
		}

		#endregion

		#region Construction

		public DatabaseDestinationPresenter(IIocContainer container)
			: base(container)
		{
		}

		#endregion Construction
	}
}
