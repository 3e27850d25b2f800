/*
 * Table destination control that adds a schema picker below the base layout. The constructor
 * places a label and a combo box in rows 6 and 7 of the base table layout. Changing the database
 * fills the combo with that database's schemas through a cached metadata provider and selects dbo.
 * Picking a schema writes it to the schema-aware presenter, raises a Schema change and refreshes
 * the contents. SetProperty and GetProperty route Schema to the presenter and every other property
 * to the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Collections;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using Devart.SytaTor.Compare;
using Devart.Shell;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.SqlServer
{
	internal class TableDestinationControlWithSchema : TableDestinationControl
	{
		private ITableDestinationWithSchemaPresenter tableDestinationWithSchemaPresenter = null;
		private ComboBoxEdit cbSchema;
		private LabelControl lbSchema;
		private Dictionary<string, IDatabaseMetadataProvider> providers = new Dictionary<string, IDatabaseMetadataProvider>();

		public TableDestinationControlWithSchema()
			: base(false)
		{
			this.InitializeComponent();
			this.InitializeStrings();

			tlpLayout.SuspendLayout();
			SuspendLayout();

			tlpLayout.RowStyles[5].SizeType = SizeType.AutoSize;
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowCount = 8;

			// Controls below row 5 move down two rows to free rows 6 and 7; for example, a control
			// in row 6 ends up in row 8.
			foreach (Control control in tlpLayout.Controls)
			{
				int row = tlpLayout.GetRow(control);
				if (row > 5)
					tlpLayout.SetRow(control, row + 2);
			}

			tlpLayout.Controls.Add(this.lbSchema, 0, 6);
			tlpLayout.Controls.Add(this.cbSchema, 0, 7);
			// The schema combo's row takes all remaining height.
			tlpLayout.RowStyles[7].SizeType = SizeType.Percent;
			tlpLayout.RowStyles[7].Height = 100;

			tlpLayout.ResumeLayout(false);
			tlpLayout.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		public override IDestinationPresenter DestinationPresenter
		{
			get
			{
				return this.tableDestinationWithSchemaPresenter;
			}
			set
			{
				// The base setter must run as well, because the base keeps its own presenter
				// reference. The cast throws for a non-null presenter that lacks schema support.
				base.DestinationPresenter = value;
				this.tableDestinationWithSchemaPresenter = (ITableDestinationWithSchemaPresenter)value;
			}
		}

		public override void SetProperty(DestinationProperty property, object value)
		{
			if (property == DestinationProperty.Schema)
			{
				this.tableDestinationWithSchemaPresenter.Schema = value.ToString();
				// The combo is updated between BeginUpdate and EndUpdate, and the property change
				// is raised once afterwards.
				this.BeginUpdate();

				try
				{
					this.cbSchema.EditValue = this.tableDestinationWithSchemaPresenter.Schema;
				}
				finally
				{
					this.EndUpdate();
				}

				this.OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(property));
				return;
			}
			base.SetProperty(property, value);
		}

		public override object GetProperty(DestinationProperty property)
		{
			if (property == DestinationProperty.Schema)
				return this.tableDestinationWithSchemaPresenter.Schema;
			return base.GetProperty(property);
		}

		protected override void InitDestinationPresenter(Guid provider)
		{
			// Resolves the presenter only once, and never for an empty provider id.
			if (this.DestinationPresenter != null || provider == Guid.Empty)
				return;
			this.DestinationPresenter = ServiceManager.GetContainer(provider).Resolve<ITableDestinationWithSchemaPresenter>();
		}

		protected internal override void OnPropertyChanged(PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Provider, Schema and Database changes run inside BeginInit and EndInit. EndInit sits
			// in finally so the pair stays balanced when a handler throws. The schema list is
			// reloaded only after the base class has handled a Database change.
			if (e.PropertyId == DestinationProperty.Provider || e.PropertyId == DestinationProperty.Schema
				|| e.PropertyId == DestinationProperty.Database)
				this.BeginInit();

			try
			{
				base.OnPropertyChanged(e);

				if (e.PropertyId == DestinationProperty.Database)
					this.OnDatabaseChanged();
			}
			finally
			{
				if (e.PropertyId == DestinationProperty.Provider || e.PropertyId == DestinationProperty.Schema
					|| e.PropertyId == DestinationProperty.Database)
					this.EndInit();
			}
		}

		protected virtual void OnDatabaseChanged()
		{
			string database = this.Database;
			if (string.IsNullOrEmpty(database))
			{
				((IList)this.cbSchema.Properties.Items).Clear();
				return;
			}

			IComparisonService sqlComparisonService = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IComparisonService>();
			// One metadata provider is kept per database name and reused when the user switches
			// back to that database.
			if (!this.providers.ContainsKey(database))
			{
				IDatabaseMetadataProvider metadataProvider = sqlComparisonService.Container.Resolve<IDatabaseMetadataProvider>();
				metadataProvider.ConnectionSupport = this.tableDestinationPresenter.ConnectionSupport;
				metadataProvider.SchemaName = database;
				providers[database] = metadataProvider;
			}

			ISchemaMetadataProvider metadataProviderObject =(ISchemaMetadataProvider)this.providers[database];

			this.cbSchema.Properties.Items.BeginUpdate();
			try
			{
				((IList)this.cbSchema.Properties.Items).Clear();

				IDictionary<string, string> schemas = metadataProviderObject.GetSchemas(true);
				// With no schema list the method returns early, leaving the combo empty and not
				// selecting dbo.
				if (schemas == null)
					return;

				foreach (string schema in schemas.Keys)
					this.cbSchema.Properties.Items.Add(schema);
			}
			finally
			{
				this.cbSchema.Properties.Items.EndUpdate();
			}
			this.cbSchema.SelectedItem = "dbo";
		}


		/// <summary>
		/// Only builds the label and the combo. The constructor places them in the layout, and
		/// InitializeStrings replaces the label text with the localized one.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbSchema = new ComboBoxEdit();
			this.lbSchema = new LabelControl();
			this.SuspendLayout();

			// lbSchema
			this.lbSchema.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			this.lbSchema.Margin = new Padding(0, 8, 0, 4);
			this.lbSchema.AutoSize = true;
			this.lbSchema.Text = "Sc&hema:";
			this.lbSchema.Name = "lbSchema";
			this.lbSchema.TabIndex = 7;

			// cbSchema
			this.cbSchema.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbSchema.Margin = new Padding(0, 0, 0, 8);
			this.cbSchema.Name = "cbSchema";
			this.cbSchema.TabIndex = 8;
			this.cbSchema.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			this.cbSchema.Properties.MaxLength = 128;
			this.cbSchema.SelectedValueChanged += new EventHandler(this.cbSchema_SelectedValueChanged);

			// TableDestinationControlWithSchema
			ResumeLayout(false);
			PerformLayout();
		}

		private void InitializeStrings()
		{
			this.lbSchema.Text = MsSqlRes.TableDestinationControlWithSchema_lbSchema_Text;
		}

		/// <summary>
		/// The chosen schema is written to the presenter before the change is raised, so listeners
		/// read the new value.
		/// </summary>
		private void cbSchema_SelectedValueChanged(object sender, EventArgs e)
		{
			tableDestinationWithSchemaPresenter.Schema = this.cbSchema.SelectedItem.ToString();
			this.OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.Schema));
			RefreshContents();
		}
	}
}
