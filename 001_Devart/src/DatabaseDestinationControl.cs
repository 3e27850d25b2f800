/*
 * Adds a database selector under the connection picker and exposes its choice as the Schema
 * destination property. The selected name is held in databaseName. SetProperty, user edits in the
 * combo box, ShowConnection and the combo's Initialize event write it. IsValid, NeedChangeProvider
 * and ContentEquals read it. When a DatabaseMetadataProvider change is raised,
 * RaisePropertyChanged gives the new connection support to the combo box and reselects the
 * database, then raises a follow-up Schema change if the name moved. Programmatic combo updates
 * run between BeginSuspend and EndSuspend so that cbDatabase_EditValueChanged does not treat them
 * as user edits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.Controls;

public class DatabaseDestinationControl : DestinationControl
{
  private DatabaseComboBox cbDatabase;
  private LabelControl lbDatabase;
  private string databaseName;
  private bool disposed;

  public DatabaseDestinationControl() : base()
  {
    // The combo box must exist before InitializeComponent, which configures and adds this
    // instance. The virtual factory runs from this constructor, so an override executes before the
    // derived class's own constructor body.
    this.cbDatabase = this.CreateDatabaseComboBox();
    this.InitializeComponent();
    this.ApplyResources();
  }

  protected override void Dispose(bool disposing)
  {
    if (!this.disposed && disposing)
      this.disposed = true;
    base.Dispose(disposing);
  }

  protected DatabaseComboBox GetDatabaseComboBox()
  {
    return this.cbDatabase;
  }

  protected LabelControl GetDatabaseLabel()
  {
    return this.lbDatabase;
  }

  public override bool IsValid
  {
    get
    {
      // Both a usable connection and a database name are required; null and "" both count as no
      // name.
      return base.IsValid && !string.IsNullOrEmpty(this.databaseName);
    }
  }

  public void SetDatabaseLabelText(string value)
  {
    this.lbDatabase.Text = value;
  }

  public override bool IsPropertySupported(DestinationProperty property)
  {
    // Schema is the only property added here; every other property falls through to the base.
    if (property == DestinationProperty.Schema)
      return true;
    return base.IsPropertySupported(property);
  }

  public override object GetProperty(DestinationProperty property)
  {
    if (property == DestinationProperty.Schema)
      return (object) this.databaseName;
    return base.GetProperty(property);
  }

  public override void SetProperty(DestinationProperty property, object value)
  {
    bool flag = false;
    if (property == DestinationProperty.Schema)
    {
      string str = value as string;
      // Only a different string does any work, so setting the same name again raises no event. The
      // combo box is cleared and refilled while suspended, which keeps cbDatabase_EditValueChanged
      // from overwriting databaseName and raising a second Schema change.
      if (this.databaseName != str)
      {
        this.cbDatabase.Clear();
        this.databaseName = str;
        this.BeginSuspend();
        try
        {
          this.cbDatabase.SetValue((object) this.databaseName);
        }
        finally
        {
          this.EndSuspend();
        }
        flag = true;
      }
    }
    else
      base.SetProperty(property, value);
    // flag is only set on the Schema path; base.SetProperty raises its own events, so nothing is
    // raised twice.
    bool flag1 = !flag;
    if (flag1)
      return;
    this.RaisePropertyChanged(new DestinationPropertyEventArgs(property));
  }

  public override void UpdateProperty(DestinationProperty property)
  {
    bool flag = property != DestinationProperty.Schema;
    if (!flag)
    {
      // The name is read back from the combo box only when there is a connection, a name is
      // already set and the connection support is open; otherwise the stored name is kept.
      flag = this.GetConnection() == null || string.IsNullOrEmpty(this.databaseName) || !this.GetConnectionSupport().IsOpen;
      if (!flag)
      {
        this.BeginSuspend();
        try
        {
          this.databaseName = this.cbDatabase.GetSelectedDatabase();
        }
        finally
        {
          this.EndSuspend();
        }
      }
    }
    else
      base.UpdateProperty(property);
  }

  public override bool IsShown()
  {
    return base.IsShown();
  }

  public override void SetShown(bool value)
  {
    if (value != this.IsShown())
    {
      // Shifts only on a real change of the shown state, checked before base.SetShown updates it.
      // Hiding moves the label from 102 to 82 and the combo box from 119 to 99; showing moves them
      // back by 20.
      this.lbDatabase.Top = value ? this.lbDatabase.Top + 20 : this.lbDatabase.Top - 20;
      this.cbDatabase.Top = value ? this.cbDatabase.Top + 20 : this.cbDatabase.Top - 20;
    }
    base.SetShown(value);
  }

  protected string GetDatabaseName()
  {
    return this.databaseName;
  }

  protected virtual DatabaseComboBox CreateDatabaseComboBox()
  {
    return new DatabaseComboBox();
  }

  protected override void ClearContent()
  {
    base.ClearContent();
    this.cbDatabase.Clear();
    // An empty name makes IsValid false, just as null does.
    this.databaseName = string.Empty;
  }

  protected override void ClearConnection()
  {
    // After the base drops the connection there is nothing to list databases from, so the selector
    // is emptied and disabled.
    base.ClearConnection();
    ((ComboBoxEdit) this.cbDatabase).SelectedItem = (object) null;
    ((Control) this.cbDatabase).Enabled = false;
  }

  protected internal override void RaisePropertyChanged(DestinationPropertyEventArgs e)
  {
    // The whole reaction is suspended so that the combo box changes below do not re-enter
    // cbDatabase_EditValueChanged.
    this.BeginSuspend();
    try
    {
      base.RaisePropertyChanged(e);
      this.lbDatabase.Enabled = true;
      // Further work happens only for DatabaseMetadataProvider changes; any other property returns
      // here after the base has notified listeners.
      bool flag1 = e.DestinationProperty != DestinationProperty.DatabaseMetadataProvider;
      if (flag1)
        return;
      IDataConnectionSupport dataConnectionSupport = this.GetConnection() == null ? (IDataConnectionSupport) null : this.GetConnection().ConnectionSupport;
      // Reselection is skipped when the combo box already holds this connection support and either
      // there is no connection or the name equals the connection's default database.
      bool flag2 = dataConnectionSupport == this.cbDatabase.GetConnectionSupport() && (this.GetConnection() == null || this.databaseName == this.GetConnection().ConnectionSupport.Database);
      flag1 = flag2;
      if (flag1)
        return;
      string name = this.databaseName;
      this.cbDatabase.SetConnectionSupport(dataConnectionSupport);
      // SelectDatabase returns the name that is actually selected, which can differ from the
      // requested one.
      this.databaseName = this.cbDatabase.SelectDatabase(name);
      this.cbDatabase.Enabled = this.GetConnection() != null;
      // A changed name raises Schema through this same method. That nested call exits at the
      // DatabaseMetadataProvider check, so it does not recurse further.
      flag1 = this.databaseName != name;
      if (flag1)
        this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Schema));
    }
    finally
    {
      this.EndSuspend();
    }
  }

  protected override void ShowConnection(IDataConnection dataConnection)
  {
    base.ShowConnection(dataConnection);
    // Marking the combo box uninitialized makes it load its list again. The connection's default
    // database is used as the name, and an empty default becomes null.
    this.cbDatabase.Initialized = false;
    if (!string.IsNullOrEmpty(dataConnection.ConnectionSupport.Database))
      this.databaseName = dataConnection.ConnectionSupport.Database;
    else
      this.databaseName = (string) null;
  }

  private void InitializeComponent()
  {
    this.lbDatabase = new LabelControl();
    ((ISupportInitialize) ((ComboBoxEdit) this.cbDatabase).Properties).BeginInit();
    this.SuspendLayout();
    this.lbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    this.lbDatabase.AutoSize = true;
    this.lbDatabase.Enabled = false;
    this.lbDatabase.Location = new System.Drawing.Point(0, 102);
    this.lbDatabase.Name = "lbServerVersion";
    this.lbDatabase.Size = new System.Drawing.Size(53, 13);
    this.lbDatabase.TabIndex = 5;
    this.lbDatabase.Text = "&Database:";
    this.cbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.cbDatabase.Enabled = false;
    this.cbDatabase.Location = new System.Drawing.Point(0, 119);
    this.cbDatabase.Name = "cbDatabase";
    this.cbDatabase.Size = new System.Drawing.Size(214, 21);
    this.cbDatabase.TabIndex = 6;
    this.cbDatabase.Initialized = false;
    ((RepositoryItem) ((ComboBoxEdit) this.cbDatabase).Properties).BorderStyle = BorderStyles.Default;
    ((RepositoryItemButtonEdit) ((ComboBoxEdit) this.cbDatabase).Properties).Buttons.AddRange(new EditorButton[1]{ new EditorButton(ButtonPredefines.Combo) });
    ((RepositoryItemButtonEdit) ((ComboBoxEdit) this.cbDatabase).Properties).TextEditStyle = TextEditStyles.HideTextEditor;
    ((RepositoryItemTextEdit) ((ComboBoxEdit) this.cbDatabase).Properties).MaxLength = 128;
    this.cbDatabase.Initialize += new CancelEventHandler(this.cbDatabase_Initialize);
    ((BaseEdit) this.cbDatabase).EditValueChanged += new EventHandler(this.cbDatabase_EditValueChanged);
    this.cbDatabase.AddDatabasesLoadedHandler(new EventHandler<DatabaseItemEventArgs>(this.cbDatabase_DatabasesLoaded));
    this.Controls.Add((Control) this.cbDatabase);
    this.Controls.Add((Control) this.lbDatabase);
    ((ISupportInitialize) ((ComboBoxEdit) this.cbDatabase).Properties).EndInit();
    this.Name = "DatabaseDestinationControl";
    this.Size = new System.Drawing.Size(214, 130);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  private void ApplyResources()
  {
    this.lbDatabase.Text = CommonRes.DatabaseDestinationControl_lbSchema_Text;
  }

  private void cbDatabase_EditValueChanged(object sender, EventArgs e)
  {
    if (this.IsSuspended())
      return;
    // A user choice replaces the stored name with the selected item and raises Schema.
    this.databaseName = (string) ((ComboBoxEdit) this.cbDatabase).SelectedItem;
    this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Schema));
  }

  private void cbDatabase_DatabasesLoaded(object sender, DatabaseItemEventArgs e)
  {
    // A failed database load still raises Schema so that listeners re-read the current state; the
    // name itself is left unchanged.
    if (!e.IsSucceeded())
      this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Schema));
  }

  private void cbDatabase_Initialize(object sender, CancelEventArgs e)
  {
    // Takes the combo box text as the name without raising any event.
    this.databaseName = this.cbDatabase.Text;
  }

  public override bool NeedChangeProvider(IMetadataProvider provider)
  {
    // Providers of another type always need replacing; a database provider also needs replacing
    // when its SchemaName differs from the selected name.
    if (provider == null || provider.Type != StorageTypes.DatabaseMetadataProvider)
      return true;
    return base.NeedChangeProvider(provider) || provider.SchemaName != this.databaseName;
  }

  public override bool ContentEquals(IDestination destination)
  {
    // Extends the base connection identity check with an ordinal string comparison of the Schema
    // values.
    return base.ContentEquals(destination) && this.databaseName == (string) destination.GetProperty(DestinationProperty.Schema);
  }

  public override void SetupContent(IDestination destination)
  {
    base.SetupContent(destination);
    // The base copies the connection first, then the schema goes through SetProperty, which raises
    // Schema only if the name differs.
    this.SetProperty(DestinationProperty.Schema, destination.GetProperty(DestinationProperty.Schema));
  }
}
