using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace SchemaSelector
{
    /// <summary>
    /// Represents a destination control for table destination object with schema support
    /// </summary>
    internal class SchemaDestinationControl : TableDestinationControl
        {
        #region Fields
        
		private ComboBoxEdit cbSchema;
        private LabelControl lbSchema;
		private string schemaName = string.Empty;
		private Dictionary<string, IDatabaseMetadataProvider> metadataProviders = new Dictionary<string, IDatabaseMetadataProvider>();

		#endregion

		#region Method

		/// <summary>
        /// Creates a new instance of SchemaDestinationControl object
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SchemaDestinationControl()
            : base()
        {
            // Set before InitializeComponent so the base control resolves its services from the
            // data provider module.
            SetProperty(DestinationProperty.ComparisonOrientation, ModuleGuids.ModuleIds.ModuleIdDataProvider);

            //
            // The Designer requires this call to be an invocation of the initialization routine for each component.
            //
            InitializeComponent();
            LocalizeComponent();

            tlpLayout.SuspendLayout();
            SuspendLayout();

            //
            // Modify default TableLayoutPanel representation to support Schema Name edit box.
            //
            tlpLayout.RowStyles[5].SizeType = SizeType.AutoSize;
            // Two extra rows are appended so the shifted controls still have rows to land in; with
            // RowCount 8, the last index is 7.
            tlpLayout.RowStyles.Add(new RowStyle());
            tlpLayout.RowStyles.Add(new RowStyle());
            tlpLayout.RowCount = 8;

            //
            //  Place inherited labels and editors to another grid rows.
            //
            int iRow;
            foreach (Control ctl in tlpLayout.Controls)
            {
                iRow = tlpLayout.GetRow(ctl);
                // Rows 6 and 7 are freed for the schema label and combo; every inherited control
                // below row 5 shifts down by two.
                if (iRow > 5)
                {
                    //move controls to the next row. 2 rows needed: the first for the label, the second for an edit box
                    tlpLayout.SetRow(ctl, iRow + 2);
                }
            }

            //
            // Add Schema Name edit box
            //
            tlpLayout.Controls.Add(lbSchema, 0, 6);
            tlpLayout.Controls.Add(cbSchema, 0, 7);

            //
            // Make editors occupy the whole form layout
            //
            tlpLayout.RowStyles[7].SizeType = SizeType.Percent;
            tlpLayout.RowStyles[7].Height = 100;

            tlpLayout.ResumeLayout(false);
            tlpLayout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

		/// <summary>
		/// Sets a new value to destination property
		/// </summary>
		/// <param name="propId">Destination property to modify</param>
		/// <param name="value">New value of destination property</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperty(DestinationProperty propId, object value)
        {
			if (propId == DestinationProperty.Schema)
			{
				// value must not be null; ToString is called on it directly.
				schemaName = value.ToString();
				// The update bracket keeps the combo change from being processed until schemaName
				// is already set; the explicit PropertyChanged below then reports it once.
				BeginUpdate(); //disable event fetching until all properties are set
				try
				{
					cbSchema.EditValue = schemaName;
				}
				finally
				{
					EndUpdate();
				}
                OnPropertyChanged(
                    new Devart.Shell.PropertyChangedEventArgs<DestinationProperty>(propId));
				return;
			}

			base.SetProperty(propId, value);
        }


		/// <summary>
		/// Receives a value of destination property
		/// </summary>
		/// <param name="propId">Destination property to request a value</param>
		/// <returns>Value of specified destination property</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object GetProperty(DestinationProperty propId)
		{
			if (propId == DestinationProperty.Schema)
				return schemaName;
            else
			    return base.GetProperty(propId);
		}

		/// <summary>
		/// Raises <see cref="DestinationControl.PropertyChanged"/> event.
		/// </summary>
		/// <remarks>
		/// This method can be overriden in classes derived from <b>SchemaDestinationControl</b>
		/// to extend processing of the event. When overriding <see cref="OnPropertyChanged">OnPropertyChanged</see>
		/// in a derived class, be sure to call the base class's <see cref="OnPropertyChanged">OnPropertyChanged</see> method.
		/// </remarks>
		/// <param name="e">Information about the destination property that was changed and old and new values.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPropertyChanged(Devart.Shell.PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Database, Schema and ConnectionSupport changes are wrapped in BeginInit/EndInit so
			// the cascade of updates they trigger is applied as one batch.
			if (e.PropertyId == DestinationProperty.Database
				|| e.PropertyId == DestinationProperty.Schema
                || e.PropertyId == DestinationProperty.ConnectionSupport)
				BeginInit();

			try
			{
                base.OnPropertyChanged(e);
                // A connection or database change reloads the schema list here; the base handler is
                // called first so Database and ConnectionSupport are current when the list is
                // rebuilt.
                if (e.PropertyId == DestinationProperty.ConnectionSupport
                    || e.PropertyId == DestinationProperty.Database)
                {
                    if (e.PropertyId == DestinationProperty.ConnectionSupport)
                        metadataProviders.Clear();
                    OnDatabaseChanged();
                }
			}
			finally
			{
				// The same three properties must be tested as above so every BeginInit is paired
				// with exactly one EndInit, even when the base handler throws.
				if (e.PropertyId == DestinationProperty.Database 
					|| e.PropertyId == DestinationProperty.Schema
                    || e.PropertyId == DestinationProperty.ConnectionSupport)
					EndInit();
			}
		}
        /// <summary>
        /// Reloads the list of schemas of the current database and refreshes the contents.
        /// </summary>
        /// <remarks>
        /// This method can be overriden in classes derived from <b>SchemaDestinationControl</b>
        /// to extend processing. When overriding <p>OnDatabaseChanged</p>
        /// in a derived class, be sure to call the base class's <p>OnDatabaseChanged</p> method.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDatabaseChanged()
        {
            string database = Database;
            if (string.IsNullOrEmpty(database))
            {
                // With no database selected the list is emptied but schemaName keeps its last
                // value.
                cbSchema.Properties.Items.Clear();
            }
            else
            {
                Devart.SytaTor.Compare.IComparisonService comparisonService = Devart.Shell.ServiceManager.GetContainer(ModuleGuids.ModuleIds.ModuleIdDataProvider)
                                                                  .Resolve<IComparisonService>();

                IDatabaseMetadataProvider metadataProvider;
                // Providers are cached per database name for the current connection, so revisiting
                // a database reuses its provider until the connection changes.
                if (!metadataProviders.ContainsKey(database))
                {
                    metadataProvider = comparisonService.Container.Resolve<IDatabaseMetadataProvider>();
                    metadataProvider.ConnectionSupport = ConnectionSupport;
                    metadataProvider.SchemaName = database;
                    metadataProviders[database] = metadataProvider;
                }

                // The cache holds IDatabaseMetadataProvider, so this cast fails at runtime if the
                // resolved provider does not also implement ISchemaMetadataProvider.
                ISchemaMetadataProvider serverMetadataProvider = (ISchemaMetadataProvider)metadataProviders[database];

                cbSchema.Properties.Items.BeginUpdate();

                try
                {
                    cbSchema.Properties.Items.Clear();

                    // An empty item list is left in place when no schemas come back; the return
                    // also skips selecting "dbo" and the refresh below.
                    IDictionary<string, string> schemas = serverMetadataProvider.GetSchemas(true);
                    if (schemas == null)
                        return;

                    foreach (string name in schemas.Keys)
                    {
                        cbSchema.Properties.Items.Add(name);
                    }
                }
                finally
                {
                    cbSchema.Properties.Items.EndUpdate();
                }

                // Selecting "dbo" raises SelectedValueChanged, which stores it as the current
                // schema; if the list has no "dbo", the previous schemaName stays.
                cbSchema.SelectedItem = "dbo";
            }
            RefreshContents();
        }


		/// <summary>
		/// Returns an object name from the specified database obeject aiming at displaying it in a table destination object
		/// of Database Comparison report.
		/// </summary>
		/// <param name="dbObject">Database obeject to return a name of</param>
		/// <returns>Name of specified database object, or <B>null</B> if such an object does not belong to the selected schema.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetObjectName(Devart.SytaTor.IDbObject dbObject)
		{
			// Ordinal comparison is case-sensitive, so "DBO" and "dbo" name different schemas
			// here; objects from any other schema are hidden by returning null.
			if (string.CompareOrdinal(dbObject.SchemaName, schemaName) == 0)
                return dbObject.Name;//will be displayed as "[CompareDatabase].[Schema].[Table]"

			else
				return null;
		}

		/// <summary>
		/// Builds a full object name from a simple object name
		/// </summary>
		/// <param name="objectName">Object name</param>
		/// <returns>Fully qualified object name</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetNewObjectName(string objectName)
        {
            // Each part is validated separately before joining, e.g. database "Db", schema "dbo"
            // and table "T" yield a three-part name for the new table.
            return NameConverter.Build(
                NameConverter.Validate(Database, ValidateOptions.DbSchema | ValidateOptions.NameExposure),
                NameConverter.Validate(schemaName, ValidateOptions.DbSchema | ValidateOptions.NameExposure),
                NameConverter.Validate(objectName, ValidateOptions.DbSchema | ValidateOptions.NameExposure));
        }

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.cbSchema = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbSchema = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            //
            // lbSchema
            //
            this.lbSchema.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.lbSchema.Margin = new Padding(0, 8, 0, 4);
            this.lbSchema.AutoSize = true;
            this.lbSchema.Text = "Sc&hema:";
            this.lbSchema.Name = "lbSchema";
            this.lbSchema.TabIndex = 7;
            //
            // cbSchema
            //
            this.cbSchema.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.cbSchema.Margin = new Padding(0, 0, 0, 8);
            this.cbSchema.Name = "cbSchema";
            this.cbSchema.TabIndex = 8;
            this.cbSchema.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbSchema.Properties.MaxLength = 128;
            //
            // SchemaDestinationControl
            //
            this.cbSchema.SelectedValueChanged += new EventHandler(cbSchema_SelectedValueChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LocalizeComponent()
        {
            // Replaces the designer text with the localized resource string; must run after
            // InitializeComponent creates lbSchema.
            this.lbSchema.Text = MsSqlRes.TableDestinationControlWithSchema_lbSchema_Text;
        }

		#endregion

		#region Event Handling

        /// <summary>
        /// When the schema combo box has been changed, stores the selected schema name.
        /// </summary>
        /// <remarks>
        /// This is done to respond when a schema name has been changed via UI editors.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbSchema_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedItem is assumed non-null here; an empty selection would throw.
            schemaName = cbSchema.SelectedItem.ToString(); 
            OnPropertyChanged(new Devart.Shell.PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.Schema));
            RefreshContents();
        }

		#endregion
    }
}
