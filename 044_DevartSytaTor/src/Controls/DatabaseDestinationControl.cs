/*
 * Extends the destination picker with a database combobox and its label, and keeps the chosen
 * database name in a database-destination presenter that must be assigned before most members run.
 * Names flow both ways. SetProperty and connection events push a name from the presenter into the
 * combobox. The combobox's EditValueChanged, Refreshed and Initialize events copy the selection
 * back into the presenter and raise PropertyChanged for DatabaseName. Validity, provider matching
 * and content equality each also compare the database name.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
using Devart.SytaTor;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Represents a controls for selecting database and schema of destination.
  /// </summary>
  public class DatabaseDestinationControl : DestinationControl
  {
    /// <summary>
    /// Represents a presentation logic of database destination.
    /// </summary>
    protected IDatabaseDestinationPresenter databaseDestinationPresenter;
    /// <summary>
    /// Represents a combobox for selecting database.
    /// </summary>
    private DatabaseComboBox cbDatabase;
    private LabelControl lbSchema;

    private bool disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="DatabaseDestinationControl"/> class.
    /// </summary>
    public DatabaseDestinationControl()
    {
      // The combobox is built through the virtual factory before InitializeComponent, because
      // InitializeComponent configures cbDatabase's Properties and adds it to the layout. A
      // derived control can return its own combobox type here.
      cbDatabase = CreateDatabaseCombobox();

      // In Buffered mode the connection editor raises EditValueChanged only after input has been
      // idle for the 1000 ms delay, not on every keystroke.
      ConnectionControl.Properties.EditValueChangedDelay = 1000;
      ConnectionControl.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;

      InitializeComponent();
      InitializeStrings();

      // The label stays blank until an assigned presenter supplies its SchemaLabelText.
      SchemaLabelText = string.Empty;

      // The handler returns early until a presenter exists, so it is safe to subscribe before
      // DestinationPresenter is set.
      DatabaseComboBox.FormatEditValue += new ConvertEditValueEventHandler(cbDatabase_FormatEditValue);      
    }

    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      if (disposing)
      {
        disposed = true;
      }

      base.Dispose(disposing);
    }

    #region Properties

    /// <summary>
    /// Presentation logic of database destination.
    /// </summary>
    /// <remarks>Set to destination any non-<b>null</b> value supported by the control.</remarks>
    public override IDestinationPresenter DestinationPresenter
    {
      get
      {
        return databaseDestinationPresenter;
      }
      set
      {
        // The base setter runs first. The cast then throws InvalidCastException for any presenter
        // that is not an IDatabaseDestinationPresenter. A null value fails when ComboBoxPresenter
        // is read on the next lines.
        base.DestinationPresenter = value;
        databaseDestinationPresenter = (IDatabaseDestinationPresenter)value;

        DatabaseComboBox.Presenter = databaseDestinationPresenter.ComboBoxPresenter;
        SchemaLabelText = databaseDestinationPresenter.SchemaLabelText;
      }
    }

    /// <summary>
    /// Specifies whether user can change database.
    /// </summary>
    /// <value><b>true</b> if user can change database; <b>false</b> otherwise.</value>
    public bool AllowChangeDatabase
    {
      get
      {
        // Buttons[0] is the Combo button added in InitializeComponent. Only that button's Enabled
        // state is read or written; the combobox's own Enabled property is left alone.
        return DatabaseComboBox.Properties.Buttons[0].Enabled;
      }
      set
      {
        DatabaseComboBox.Properties.Buttons[0].Enabled = value;
      }
    }

    /// <summary>
    /// Specifies whether database combobox is visible.
    /// </summary>
    /// <value><b>true</b> if database combobox is visible; <b>false</b> otherwise.</value>
    public bool ShowDatabase
    {
      get
      {
        return this.DatabaseComboBox.Visible;
      }
      set
      {
        // Hides or shows the label and combobox together, while the getter reads only the
        // combobox.
        this.DatabaseComboBox.Visible = lbSchema.Visible = value;
      }
    }

    /// <summary>
    /// Gets the database combobox.
    /// </summary>
    /// <value>The database combobox.</value>
    protected DatabaseComboBox DatabaseComboBox
    {
      get { return cbDatabase; }
    }

    /// <summary>
    /// Gets the schema label.
    /// </summary>
    /// <value>The schema label.</value>
    protected LabelControl SchemaLabel
    {
      get { return lbSchema; }
    }

    /// <summary>
    /// Indicates whether selected values is valid.
    /// </summary>
    public override bool IsValid
    {
      get
      {
        // The control is valid only when the base checks pass and the presenter holds a non-empty
        // database name, so a null or empty name is invalid.
        return base.IsValid
          && !string.IsNullOrEmpty(databaseDestinationPresenter.DatabaseName);
      }
    }

    /// <summary>
    /// Sets the schema label text.
    /// </summary>
    /// <value>The schema label text.</value>
    public string SchemaLabelText
    {
      set
      {
        lbSchema.Text = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Determines whether the destination has the specified property.
    /// </summary>
    /// <param name="property">Destination's property.</param>
    /// <returns>
    /// 	<b>true</b> if the specified property is supported; <b>false</b> otherwise.
    /// </returns>
    public override bool IsPropertySupported(DestinationProperty property)
    {
      // Only these three database properties are answered here; every other property falls through
      // to the base.
      switch (property)
      {
        case DestinationProperty.DatabaseName:
        case DestinationProperty.DatabaseComboboxEnabled:
        case DestinationProperty.DatabaseComboboxVisible:
          return true;
      }
      return base.IsPropertySupported(property);
    }

    /// <summary>
    /// Returns the property value.
    /// </summary>
    /// <param name="property">Destination's property.</param>
    /// <returns>Property value.</returns>
    public override object GetProperty(DestinationProperty property)
    {
      switch (property)
      {
        case DestinationProperty.DatabaseName:
          return databaseDestinationPresenter.DatabaseName;
        case DestinationProperty.DatabaseComboboxEnabled:
          return AllowChangeDatabase;
        case DestinationProperty.DatabaseComboboxVisible:
          return ShowDatabase;
      }
      return base.GetProperty(property);
    }

    /// <summary>
    /// Sets the property value.
    /// </summary>
    /// <param name="property">Destination's property.</param>
    /// <param name="value">Property value.</param>
    public override void SetProperty(DestinationProperty property, object value)
    {
      // Only a real change of DatabaseName raises PropertyChanged here. The Enabled and Visible
      // cases apply their value silently.
      var needToFireEvent = false;
      switch (property)
      {
        case DestinationProperty.DatabaseName:
          // The presenter may rewrite the value. Any non-string result becomes null through the
          // 'as' cast below.
          value = databaseDestinationPresenter.ValidateDatabaseName(value);
          var databaseName = value as string;

          // Example: if the current name is "A" and "A" is set, nothing happens. If "B" is set,
          // the presenter, the combobox and the event all update.
          if (databaseDestinationPresenter.DatabaseName != databaseName)
          {
            needToFireEvent = true;
            databaseDestinationPresenter.DatabaseName = databaseName;
            BeginUpdate();
            try
            {
              // The combobox is cleared and refilled with the new name inside
              // BeginUpdate/EndUpdate, so the reset counts as an update made by code.
              DatabaseComboBox.Clear();
              DatabaseComboBox.SetValue(databaseDestinationPresenter.DatabaseName);              
            }
            finally
            {
              EndUpdate();
            }
          }

          break;
        case DestinationProperty.DatabaseComboboxEnabled:
          // A non-bool value throws InvalidCastException on the unboxing cast.
          AllowChangeDatabase = (bool)value;
          break;
        case DestinationProperty.DatabaseComboboxVisible:
          ShowDatabase = (bool)value;
          break;
        default:
          base.SetProperty(property, value);
          break;
      }
      if (needToFireEvent)
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(property));
    }      

    /// <summary>
    /// Updates the selected value of property if current selected value is invalid.
    /// </summary>
    /// <param name="destinationProperty">Destination's property.</param>
    public override void UpdateProperty(DestinationProperty destinationProperty)
    {
      if (destinationProperty == DestinationProperty.DatabaseName)
      {
        // The database list is refreshed only when a connection exists, a name is already chosen
        // and the connection is open. The name RefreshDatabases returns then replaces the
        // presenter's name.
        if (databaseDestinationPresenter.Connection != null && !string.IsNullOrEmpty(databaseDestinationPresenter.DatabaseName) && databaseDestinationPresenter.ConnectionSupport.IsOpen)
        {
          BeginUpdate();
          try
          {
            databaseDestinationPresenter.DatabaseName = DatabaseComboBox.RefreshDatabases();
          }
          finally
          {
            EndUpdate();
          }
        }         
      }
      else
        base.UpdateProperty(destinationProperty);      
    }

    #region Protected

    /// <summary>
    /// Gets the selected database.
    /// </summary>
    /// <value>The database.</value>
    protected string Database
    {
      get
      {
        return databaseDestinationPresenter.DatabaseName;
      }
    }

    /// <summary>
    /// Creates the database combobox.
    /// </summary>
    /// <returns>Database combobox.</returns>
    protected virtual DatabaseComboBox CreateDatabaseCombobox()
    {
      return new DatabaseComboBox();
    }

    #region Connections

    /// <summary>
    /// Initializes the destination presenter.
    /// </summary>
    /// <param name="provider">Provider.</param>
    protected override void InitDestinationPresenter(Guid provider)
    {
      // The presenter is resolved once: only when none is assigned and the provider id is not
      // empty. Assigning it through the property wires the combobox and label.
      if (DestinationPresenter == null && provider != Guid.Empty)
        this.DestinationPresenter = ServiceManager.GetContainer(provider).Resolve<IDatabaseDestinationPresenter>();
    }

    protected override void ClearControls()
    {
      base.ClearControls();
      DatabaseComboBox.Clear();
      // The presenter's name is reset to empty rather than null, so IsValid becomes false.
      databaseDestinationPresenter.DatabaseName = string.Empty;
    }

    /// <summary>
    /// Is called after delete connection.
    /// </summary>
    protected override void OnConnectionDeleted()
    {
      base.OnConnectionDeleted();
      // With the connection gone, the selection is dropped and the combobox is disabled until a
      // new connection enables it.
      cbDatabase.SelectedItem = null;
      cbDatabase.Enabled = false;
    }

    /// <summary>
    /// Raises the <see cref="E:PropertyChanged"/> event.
    /// </summary>
    /// <param name="e">The <see cref="Devart.Shell.PropertyChangedEventArgs"/> instance containing the event data.</param>
    protected internal override void OnPropertyChanged(PropertyChangedEventArgs<DestinationProperty> e)
    {
      BeginUpdate();
      try
      {
        // Re-enables the label, which InitializeComponent creates disabled.
        SchemaLabel.Enabled = true;

        if (e.PropertyId == DestinationProperty.Connection)
        {
          // A missing connection is treated as null support, which later disables the combobox.
          var support = databaseDestinationPresenter.Connection == null ? null : databaseDestinationPresenter.Connection.ConnectionSupport;
          var connectionSupportChanged = support != cbDatabase.ConnectionSupport;
          var databaseNameChanged = support != null && databaseDestinationPresenter.DatabaseName != support.Database;

          // The method returns early when the connection support is the same object the combobox
          // already uses and the name matches the support's database; the finally block still
          // calls EndUpdate. Example: same support, presenter "db1", support "db1" gives no
          // notification. Support "db2" goes ahead.
          if (!connectionSupportChanged && !databaseNameChanged)
            return;

          base.OnPropertyChanged(e);

          cbDatabase.Enabled = AllowChangeDatabase && support != null;

          DatabaseComboBox.ConnectionSupport = support;

          // Keeps the previous name if the combobox can restore it under the new connection,
          // otherwise takes whatever the combobox returns.
          databaseDestinationPresenter.DatabaseName = DatabaseComboBox.TryRestoreSelectedDatabase(databaseDestinationPresenter.DatabaseName);

          // Recursing with DatabaseName takes the else branch, so listeners also learn the
          // database may have changed.
          OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.DatabaseName));
        }
        else
          base.OnPropertyChanged(e);
      }
      finally
      {
        EndUpdate();
      }
    }

    protected override void OnConnectionInitialized(IDataConnection connection)
    {
      base.OnConnectionInitialized(connection);
      // Resets the combobox's Initialized flag, which InitializeComponent also starts as false.
      this.DatabaseComboBox.Initialized = false;
      // An empty default database on the new connection becomes a null name rather than an empty
      // string.
      if (!string.IsNullOrEmpty(connection.ConnectionSupport.Database))
        databaseDestinationPresenter.DatabaseName = connection.ConnectionSupport.Database;
      else
        databaseDestinationPresenter.DatabaseName = null;
    }
    #endregion
    #endregion

    #endregion

    #region Component designer generated code
    /// <summary>
    /// Adds the label and combobox as rows 4 and 5 of the inherited layout, raising its row count
    /// to six. HideTextEditor with the Combo button makes the value selectable but not typed, with
    /// names capped at 128 characters.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbSchema = new LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
      this.tlpLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlpLayout
      // 
      this.tlpLayout.Controls.Add(this.lbSchema, 0, 4);
      this.tlpLayout.Controls.Add(this.cbDatabase, 0, 5);
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowCount = 6;
      // 
      // lbSchema
      // 
      this.lbSchema.Anchor = AnchorStyles.Left;
      this.lbSchema.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbSchema.AutoSize = true;
      this.lbSchema.Enabled = false;
      this.lbSchema.Location = new System.Drawing.Point(0, 102);
      this.lbSchema.Name = "lbSchema";
      this.lbSchema.Size = new System.Drawing.Size(53, 13);
      this.lbSchema.TabIndex = 5;
      this.lbSchema.Text = "&Database:";
      // 
      // cbDatabase
      // 
      this.cbDatabase.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.cbDatabase.Enabled = false;
      this.cbDatabase.Margin = new System.Windows.Forms.Padding(0, 4, 0, 2);
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.TabIndex = 6;
      this.cbDatabase.Initialized = false;
      this.cbDatabase.Properties.BorderStyle = BorderStyles.Default;
      this.cbDatabase.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
      this.cbDatabase.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
      this.cbDatabase.Properties.MaxLength = 128;
      this.cbDatabase.Initialize += new CancelEventHandler(cbDatabase_Initialize);
      this.cbDatabase.EditValueChanged += new EventHandler(cbDatabase_EditValueChanged);
      this.cbDatabase.Refreshed += new EventHandler<RefreshEventArgs>(cbDatabase_Refreshed);
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();            
      // 
      // DatabaseDestinationControl
      // 
      this.Name = "DatabaseDestinationControl";
      this.Size = new System.Drawing.Size(220, 151);
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    /// <summary>
    /// Initializes the strings.
    /// </summary>
    private void InitializeStrings()
    {
      // Replaces the designer's literal label text with the resource string.
      this.lbSchema.Text = UIRes.DatabaseDestinationControl_lbSchema_Text;
    }

    private void cbDatabase_FormatEditValue(object sender, ConvertEditValueEventArgs e)
    {
      // Formatting can be requested before a presenter is assigned, so the value is left untouched
      // in that case.
      if (DestinationPresenter == null) return;

      var value = e.Value;
      // Handled is whatever the presenter returns, telling the editor whether the presenter's
      // formatted value replaces the default text.
      e.Handled = databaseDestinationPresenter.FormatEditValue(ref value);
      e.Value = value;
    }

    /// <summary>
    /// Handles the EditValueChanged event of the cbDatabase control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void cbDatabase_EditValueChanged(object sender, EventArgs e)
    {
      // Edits made while IsInnerChanging is true are not copied into the presenter and do not
      // raise PropertyChanged.
      if (IsInnerChanging)
        return;

      // A null selection gives a null name; a non-string item would throw on the cast.
      databaseDestinationPresenter.DatabaseName = (string)cbDatabase.SelectedItem;
      OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.DatabaseName));
    }

    private void cbDatabase_Refreshed(object sender, RefreshEventArgs e)
    {
      // A DatabaseName notification is raised only when the refresh reports that the selection did
      // not change.
      if (!e.SelectedChanged)
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.DatabaseName));
    }

    private void cbDatabase_Initialize(object sender, CancelEventArgs e)
    {
      // Takes the combobox's current text as the presenter's name when the combobox raises
      // Initialize; the event is never cancelled here.
      databaseDestinationPresenter.DatabaseName = DatabaseComboBox.Text;
    }

    public override bool NeedChangeProvider(IMetadataProvider provider)
    {
      // A null provider or a non-database provider always requires a change.
      if (provider == null || provider.Type != StorageTypes.Database)
        return true;

      var dbProvider = (IDatabaseMetadataProvider) provider;
      
      // For database providers a change is also needed when the provider's SchemaName differs from
      // the selected database. Example: SchemaName "sales" with selected name "hr" gives true.
      return base.NeedChangeProvider(provider)
        || dbProvider.SchemaName != databaseDestinationPresenter.DatabaseName;
    }

    public override bool ContentEquals(IDestination target)
    {
      // Beyond the base comparison, the target's DatabaseName must equal this control's name; a
      // non-string value from the target throws on the cast.
      return base.ContentEquals(target)
        && databaseDestinationPresenter.DatabaseName == (string) target.GetProperty(DestinationProperty.DatabaseName);
    }
  }
}
