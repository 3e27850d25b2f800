/*
 * Lets the user choose a destination connection and a database on it, driven by an
 * IDatabaseDestinationPresenter. The same presenter object is handed to the embedded
 * DestinationConnectionControl and, through its ComboBoxPresenter, to the database combo, so both
 * controls listen to one event source. When the connection changes, SetConnectionSupport points
 * the database combo at the new connection and recomputes its enabled and visible state. A
 * database chosen in the combo is written back as the Database property. IDestination members are
 * answered by casting the presenter to IDestination, and property changes are re-raised to this
 * control's subscribers without duplicates.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.Data;
using Devart.SytaTor.IntegratedModel;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell.Common.Utils;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using Devart.Shell.Controls;
using UIRes = Devart.SytaTor.UIRes;

namespace Devart.SytaTor.Controls
{
	public sealed class DestinationDatabaseControl : DestinationControl
	{
		/// <summary>
		/// Owns the connection row; events from it reach this control through
		/// ConnectionControl_BindablePropertyChanged.
		/// </summary>
		readonly DestinationConnectionControl connectionControl;
		readonly DLabelControl lbDatabase;
		readonly DatabaseComboBox cbDatabases;

		IDatabaseDestinationPresenter destinationPresenter;

		#region properties

		/// <summary>
		/// The setter is ignored while the database combo has no connection, and
		/// SetConnectionSupport later recomputes Enabled from the connection and DatabaseEnabled,
		/// overriding any value set here.
		/// </summary>
		public bool AllowChangeDatabase
		{
			get { return cbDatabases.Enabled; }
			set
			{
				if (cbDatabases.ConnectionSupport != null)
				{
					cbDatabases.Enabled = value;
				}
			}
		}

		public bool AllowEditConnections
		{
			get { return connectionControl.AllowEditConnections; }
			set { connectionControl.AllowEditConnections = value; }
		}

		public bool AllowCreateDatabase
		{
			get { return cbDatabases.AllowAddNewDatabase; }
			set { cbDatabases.AllowAddNewDatabase = value; }
		}

		public IDatabaseDestinationPresenter DestinationPresenter
		{
			get { return destinationPresenter; }
			set
			{
				// Reassigning the same presenter does nothing; a null value throws
				// ArgumentNullException only when MiscUtils.DiagnosticAllowed is set and is
				// otherwise ignored.
				if (destinationPresenter == value)
				{
					return;
				}
				if (value == null)
				{
					if (MiscUtils.DiagnosticAllowed)
					{
						throw new ArgumentNullException("DestinationPresenter");
					}
					return;
				}
				// Old bindings are cleared before rebinding, so the label is never bound to two
				// presenters.
				lbDatabase.DataBindings.Clear();
				cbDatabases.DataBindings.Clear();

				if (destinationPresenter != null)
				{
					destinationPresenter.BindablePropertyChanged -= presenter_BindablePropertyChanged;
				}

				destinationPresenter = value;
				destinationPresenter.BindablePropertyChanged += presenter_BindablePropertyChanged;
				// The connection control receives this same presenter object, so both controls
				// subscribe to its single BindablePropertyChanged event.
				connectionControl.DestinationPresenter = destinationPresenter;

				cbDatabases.Presenter = destinationPresenter.ComboBoxPresenter;
				// Reads the presenter's own ConnectionSupport and writes it back through the
				// connection control, which forwards the value to that same presenter.
				connectionControl.SetProperty(DestinationProperty.ConnectionSupport, DestinationPresenter.GetProperty(DestinationProperty.ConnectionSupport));

				if (destinationPresenter != null)
				{
					lbDatabase.Visible = cbDatabases.Visible = destinationPresenter.DatabaseVisible;
					// The label text follows the presenter's SchemaLabelText.
					lbDatabase.DataBindings.Add("Text", destinationPresenter, "SchemaLabelText", false, DataSourceUpdateMode.OnPropertyChanged);
				}
			}
		}

		public bool ShowConnections
		{
			get { return connectionControl.Visible; }
			set
			{
				connectionControl.Visible = value;
			}
		}

		public bool ShowServerVersion
		{
			get
			{
				return connectionControl.ShowServerVersion;
			}
			set
			{
				connectionControl.ShowServerVersion = value;
			}
		}

		#endregion properties

		#region ctor, dispose

		public DestinationDatabaseControl()
		{
			AutoSize = true;
			Dock = DockStyle.Fill;
			Margin = Padding.Empty;
			Name = "DestinationDatabaseControl";

			AutoSize = true;

			var tlpDatabaseMain = new DTableLayoutPanel { ColumnCount = 1, Name = "tlpDatabaseMain", RowCount = 3 };
			tlpDatabaseMain.SuspendLayout();

			tlpDatabaseMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpDatabaseMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpDatabaseMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpDatabaseMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			connectionControl = new DestinationConnectionControl { AutoSize = true, Name = "connectionControl" };
			connectionControl.BindablePropertyChanged += ConnectionControl_BindablePropertyChanged;
			tlpDatabaseMain.Controls.Add(connectionControl, 0, 0);

			lbDatabase = new DLabelControl { Name = "lbDatabase", Text = UIRes.DestinationDatabaseControl_lbDatabase_Text };
			tlpDatabaseMain.Controls.Add(lbDatabase, 0, 1);

			// The database combo starts disabled and is enabled only through SetConnectionSupport
			// or AllowChangeDatabase once a connection is known.
			cbDatabases = new DatabaseComboBox { CanBeEmpty = false, Dock = DockStyle.Fill, Enabled = false, ForceRefresh = true, Initialized = false, Name = "cbDatabases", ObjectsGetter = null };
			cbDatabases.EditValueChanged += cbDatabases_EditValueChanged;
			tlpDatabaseMain.Controls.Add(Paddings.Stick(cbDatabases, AnchorStyles.Top), 0, 2);
			tlpDatabaseMain.ResumeLayout();

			Controls.Add(tlpDatabaseMain);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (destinationPresenter != null)
				{
					destinationPresenter.BindablePropertyChanged -= presenter_BindablePropertyChanged;
				}
			}
			base.Dispose(disposing);
		}

		#endregion ctor, dispose

		#region methods

		void presenter_BindablePropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Only these three ids are re-raised from here; all other ids reach this control's
			// subscribers through the connection control's re-raise.
			switch (e.PropertyId)
			{
				case DestinationProperty.ConnectionSupport:
					RaiseBindablePropertyChanged(e.PropertyId);
					// The connection is read through the connection control's presenter, which is
					// the same object; the database combo is repointed only when the connection
					// actually differs, so repeated notifications leave it untouched.
					var connectionSupport = (IDataConnectionSupport)connectionControl.DestinationPresenter.GetProperty(DestinationProperty.ConnectionSupport);
					if (cbDatabases.ConnectionSupport != connectionSupport)
					{
						SetConnectionSupport(connectionSupport);
					}
					break;
				case DestinationProperty.UpdateConnection:
					// The connection combo is reloaded first; the database combo then follows the
					// presenter's ConnectionSupport, which may be null and in that case leaves the
					// database combo disabled.
					connectionControl.UpdateConnection();
					SetConnectionSupport(connectionControl.DestinationPresenter?.ConnectionSupport);
					RaiseBindablePropertyChanged(e.PropertyId);
					break;
				case DestinationProperty.Database:
					cbDatabases.Text = DestinationPresenter.DatabaseName;
					RaiseBindablePropertyChanged(e.PropertyId);
					break;
			}
		}

		void SetConnectionSupport(IDataConnectionSupport connectionSupport)
		{
			cbDatabases.Initialized = false;
			cbDatabases.ConnectionSupport = connectionSupport;
			// Example: with a connection set but DatabaseEnabled false, the combo is disabled, and
			// with no connection it is disabled whatever DatabaseEnabled says; visibility follows
			// DatabaseVisible alone.
			cbDatabases.Enabled = cbDatabases.ConnectionSupport != null && DestinationPresenter.DatabaseEnabled;
			cbDatabases.Visible = lbDatabase.Visible = DestinationPresenter.DatabaseVisible;
		}

		#endregion methods

		public override bool IsPropertySupported(DestinationProperty propertyId)
		{
			return DestinationPresenter.IsPropertySupported(propertyId);
		}

		public override object GetProperty(DestinationProperty propertyId)
		{
			return DestinationPresenter.GetProperty(propertyId);
		}

		public override void SetProperty(DestinationProperty propertyId, object value)
		{
			DestinationPresenter.SetProperty(propertyId, value);
		}

		public override bool CanCopy
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The presenter also implements IDestination, so validity, equality, copying and the
		/// provider check are all delegated to it.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				return ((IDestination)DestinationPresenter).IsValid;
			}
		}

		public override StorageTypes Type
		{
			get
			{
				return StorageTypes.Database;
			}
		}

		/// <summary>
		/// This destination is never busy, and UpdateProperty below does nothing for it.
		/// </summary>
		public override bool IsBusy => false;

		public override void UpdateProperty(DestinationProperty destinationProperty)
		{
		}

		public override bool NeedChangeProvider(IMetadataProvider provider)
		{
			return ((IDestination)DestinationPresenter).NeedChangeProvider(provider);
		}

		public override bool Equals(IDestination target)
		{
			return ((IDestination)DestinationPresenter).Equals(target);
		}

		public override void CopyFrom(IDestination source)
		{
			((IDestination)DestinationPresenter).CopyFrom(source);
		}

		/// <summary>
		/// The connection control re-raises every presenter event, so only ids the shared handler
		/// does not raise itself pass through; before a presenter is assigned, every id passes
		/// through.
		/// </summary>
		void ConnectionControl_BindablePropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
		{
			// These properties are already raised from the shared presenter's handler.
			if (destinationPresenter != null &&
				(e.PropertyId == DestinationProperty.ConnectionSupport ||
				 e.PropertyId == DestinationProperty.UpdateConnection ||
				 e.PropertyId == DestinationProperty.Database))
			{
				return;
			}
			RaiseBindablePropertyChanged(e.PropertyId);
		}

		/// <summary>
		/// The combo's text, not a selected item object, is what gets sent as the Database
		/// property.
		/// </summary>
		void cbDatabases_EditValueChanged(object sender, EventArgs e)
		{
			SetProperty(DestinationProperty.Database, cbDatabases.Text);
		}
	}

}
