/*
 * Hosts a property grid bound to a DbConnectionStringBuilder, a read-only text box showing the
 * resulting connection string, and a button that opens a test connection through the vendor's
 * provider factory. A host sets the vendor and builder through SetVendor and
 * SetConnectionStringBuilder, subscribes with AddStatusListener, then calls UpdateState so
 * listeners learn whether a connection string is present. Edits in the grid rebuild the text box,
 * whose TextChanged handler raises the status event again, so the Test button and any listener
 * track whether the string is empty. A successful test marks the frame as modified, which the host
 * reads back through IsFrameModified.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data.Common;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  using Devart.SSIS;

  internal class ConnectionAdvancedEditorFrame : UserControl
  {
    internal const string ProviderKey = "Provider";
    /// <summary>
    /// Same text as the literal shown after a successful test in TestConnection.
    /// </summary>
    internal const string ConnectedMessage = "Successfully connected.";
    /// <summary>
    /// TestConnection compares an exception message with this same text and, on a match, shows a
    /// shorter error instead.
    /// </summary>
    internal const string NotInitializedMessage = "ConnectionString property not initialized.";
    internal const string NotInitializedHint = "The ConnectionString property has not been initialized.";

    #region Designer generated code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;
    private ContextMenu optionsMenu;
    private MenuItem resetMenu;
    private MenuItem separatorMenu;
    private MenuItem descriptionMenu;
    private TabPage tpInformation;
    private Label lblSettingsConnections;
    private ToolTip toolTip;
    internal TextBox ConnectionNameBox;
    internal CheckBox IncludeInSettingsBox;
    internal ListBox ConnectionsListBox;
    internal RichTextBox InfoBox;
    private TextBox tbConnStr;
    private Label lbConnection;
    protected PropertyGrid PropertyEditor;
    internal ComboBox ProviderComboBox;
    private Button btTest;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.optionsMenu = new System.Windows.Forms.ContextMenu();
      this.resetMenu = new System.Windows.Forms.MenuItem();
      this.separatorMenu = new System.Windows.Forms.MenuItem();
      this.descriptionMenu = new System.Windows.Forms.MenuItem();
      this.tpInformation = new System.Windows.Forms.TabPage();
      this.ConnectionsListBox = new System.Windows.Forms.ListBox();
      this.ConnectionNameBox = new System.Windows.Forms.TextBox();
      this.IncludeInSettingsBox = new System.Windows.Forms.CheckBox();
      this.lblSettingsConnections = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.tbConnStr = new System.Windows.Forms.TextBox();
      this.ProviderComboBox = new System.Windows.Forms.ComboBox();
      this.lbConnection = new System.Windows.Forms.Label();
      this.PropertyEditor = new System.Windows.Forms.PropertyGrid();
      this.InfoBox = new System.Windows.Forms.RichTextBox();
      this.btTest = new System.Windows.Forms.Button();
      this.tpInformation.SuspendLayout();
      this.SuspendLayout();

      this.optionsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.resetMenu, this.separatorMenu, this.descriptionMenu });

      this.resetMenu.Enabled = false;
      this.resetMenu.Index = 0;
      this.resetMenu.Text = "&Reset";
      this.resetMenu.Click += new EventHandler(this.resetMenu_Click);

      this.separatorMenu.Index = 1;
      this.separatorMenu.Text = "-";

      this.descriptionMenu.Checked = true;
      this.descriptionMenu.Index = 2;
      this.descriptionMenu.Text = "&Description";
      this.descriptionMenu.Click += new EventHandler(this.descriptionMenu_Click);

      this.tpInformation.Controls.Add(this.ConnectionsListBox);
      this.tpInformation.Controls.Add(this.ConnectionNameBox);
      this.tpInformation.Controls.Add(this.IncludeInSettingsBox);
      this.tpInformation.Controls.Add(this.lblSettingsConnections);
      this.tpInformation.Location = new System.Drawing.Point(4, 22);
      this.tpInformation.Name = "tpSettings";
      this.tpInformation.Size = new System.Drawing.Size(288, 379);
      this.tpInformation.TabIndex = 2;
      this.tpInformation.Text = "Settings";

      this.ConnectionsListBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
      this.ConnectionsListBox.IntegralHeight = false;
      this.ConnectionsListBox.Location = new System.Drawing.Point(0, 80);
      this.ConnectionsListBox.Name = "lbSettingsConnections";
      this.ConnectionsListBox.Size = new System.Drawing.Size(286, 296);
      this.ConnectionsListBox.TabIndex = 6;

      this.ConnectionNameBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.ConnectionNameBox.Enabled = false;
      this.ConnectionNameBox.Location = new System.Drawing.Point(24, 32);
      this.ConnectionNameBox.Name = "tbConnectionStringName";
      this.ConnectionNameBox.Size = new System.Drawing.Size(252, 20);
      this.ConnectionNameBox.TabIndex = 5;

      this.IncludeInSettingsBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.IncludeInSettingsBox.Location = new System.Drawing.Point(8, 8);
      this.IncludeInSettingsBox.Name = "cbIncludeInSettings";
      this.IncludeInSettingsBox.Size = new System.Drawing.Size(264, 24);
      this.IncludeInSettingsBox.TabIndex = 4;
      this.IncludeInSettingsBox.Text = "Include into the application configuration file as";

      this.lblSettingsConnections.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.lblSettingsConnections.AutoSize = true;
      this.lblSettingsConnections.Location = new System.Drawing.Point(8, 62);
      this.lblSettingsConnections.Name = "lblSettingsConnections";
      this.lblSettingsConnections.Size = new System.Drawing.Size(247, 13);
      this.lblSettingsConnections.TabIndex = 7;
      this.lblSettingsConnections.Text = "All connection strings from the application settings :";

      this.toolTip.ShowAlways = true;

      this.tbConnStr.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
      this.tbConnStr.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.tbConnStr.Location = new System.Drawing.Point(10, 374);
      this.tbConnStr.Name = "tbConnStr";
      this.tbConnStr.ReadOnly = true;
      this.tbConnStr.Size = new System.Drawing.Size(293, 21);
      this.tbConnStr.TabIndex = 5;
      this.tbConnStr.TextChanged += new EventHandler(this.tbConnStr_TextChanged);

      this.ProviderComboBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.ProviderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.ProviderComboBox.Enabled = false;
      this.ProviderComboBox.Location = new System.Drawing.Point(60, 10);
      this.ProviderComboBox.Name = "cbProvider";
      this.ProviderComboBox.Size = new System.Drawing.Size(243, 21);
      this.ProviderComboBox.TabIndex = 3;
      this.ProviderComboBox.Visible = false;

      this.lbConnection.AutoSize = true;
      this.lbConnection.Enabled = false;
      this.lbConnection.Location = new System.Drawing.Point(7, 13);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new System.Drawing.Size(51, 13);
      this.lbConnection.TabIndex = 0;
      this.lbConnection.Text = "&Provider:";
      this.lbConnection.Visible = false;

      this.PropertyEditor.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
      this.PropertyEditor.ContextMenu = this.optionsMenu;
      this.PropertyEditor.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.PropertyEditor.Location = new System.Drawing.Point(10, 3);
      this.PropertyEditor.Name = "propertyGrid";
      this.PropertyEditor.Size = new System.Drawing.Size(293, 365);
      this.PropertyEditor.TabIndex = 4;
      this.PropertyEditor.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
      this.PropertyEditor.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(this.OnSelectedGridItemChanged);

      this.InfoBox.Dock = DockStyle.Fill;
      this.InfoBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.InfoBox.Location = new System.Drawing.Point(2, 2);
      this.InfoBox.Name = "edInfo";
      this.InfoBox.ReadOnly = true;
      this.InfoBox.Size = new System.Drawing.Size(284, 379);
      this.InfoBox.TabIndex = 0;
      this.InfoBox.Text = "";
      this.InfoBox.WordWrap = false;

      this.btTest.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
      this.btTest.Location = new System.Drawing.Point(10, 404);
      this.btTest.Name = "btTest";
      this.btTest.Size = new System.Drawing.Size(96, 23);
      this.btTest.TabIndex = 6;
      this.btTest.Text = "&Test Connection";
      this.btTest.Click += new EventHandler(this.btTest_Click);

      this.Controls.Add(this.btTest);
      this.Controls.Add(this.tbConnStr);
      this.Controls.Add(this.PropertyEditor);
      this.Controls.Add(this.ProviderComboBox);
      this.Controls.Add(this.lbConnection);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(204)));
      this.Name = "ConnectionAdvancedEditorFrame";
      this.Size = new System.Drawing.Size(314, 437);
      this.tpInformation.ResumeLayout(false);
      this.tpInformation.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Supplies the provider factory, the displayed form of the connection string and the post-open
    /// hook; it stays null when only the parameterless constructor is used and SetVendor is never
    /// called.
    /// </summary>
    private ComponentDescriptor vendor;
    /// <summary>
    /// Object edited by the property grid; null until SetConnectionStringBuilder is called.
    /// </summary>
    protected DbConnectionStringBuilder connectionStringBuilder;
    /// <summary>
    /// Modified flag, set to true here only after a successful test connection and read through
    /// IsFrameModified.
    /// </summary>
    private bool scripterColumn;
    /// <summary>
    /// Multicast delegate replaced as a whole by AddStatusListener and RemoveStatusListener.
    /// </summary>
    private ConnectionChangedHandler connectionChanged;

    public ConnectionAdvancedEditorFrame()
    {
      InitializeComponent();
    }

    public ConnectionAdvancedEditorFrame(ComponentDescriptor vendor)
      : this()
    {
      Check.NotNull(vendor, "vendor");
      this.vendor = vendor;
    }

    /// <summary>
    /// Refreshes the text box and tells listeners whether there is a connection string. With no
    /// provider selected the status is first raised as false, but the final call always raises it
    /// again with the computed value, so listeners may see false and then true. The string counts
    /// as present if either the displayed text or the builder's raw ConnectionString is non-empty.
    /// </summary>
    internal void UpdateState()
    {
      try
      {
        this.tbConnStr.Text = GetCurrentConnectionString();
        if (this.ProviderComboBox.Items.Count == 0 || this.ProviderComboBox.SelectedItem == null)
        {
          this.btTest.Enabled = false;
          FireConnectionChanged(false);
        }

        bool enabledOK = !string.IsNullOrEmpty(this.tbConnStr.Text);
        if (!enabledOK)
          enabledOK = this.connectionStringBuilder != null && !string.IsNullOrEmpty(this.connectionStringBuilder.ConnectionString);
        FireConnectionChanged(enabledOK);
      }
      catch (Exception e)
      {
        ErrorReporter.ShowException(e);
      }

      // Scaling is set after the try block, so it runs even when the refresh failed and the error
      // was shown.
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
    }

    /// <summary>
    /// Adds a handler without a lock: it combines the current delegate with the new one and
    /// publishes it with CompareExchange, retrying when another thread replaced the field in
    /// between, so no concurrent addition is lost.
    /// </summary>
    public void AddStatusListener(ConnectionChangedHandler value)
    {
      ConnectionChangedHandler oldHandler;
      ConnectionChangedHandler handler = connectionChanged;

      do
      {
        oldHandler = handler;
        Delegate newHandler = Delegate.Combine(oldHandler, value);
        handler = Interlocked.CompareExchange<ConnectionChangedHandler>(ref this.connectionChanged, (ConnectionChangedHandler)newHandler, oldHandler);
      }
      while ((object)handler != (object)oldHandler);
    }

    /// <summary>
    /// Mirror of AddStatusListener, using Delegate.Remove inside the same compare-and-retry loop.
    /// </summary>
    public void RemoveStatusListener(ConnectionChangedHandler value)
    {
      ConnectionChangedHandler oldHandler;
      ConnectionChangedHandler handler = connectionChanged;

      do
      {
        oldHandler = handler;
        Delegate newHandler = Delegate.Remove(oldHandler, value);
        handler = Interlocked.CompareExchange<ConnectionChangedHandler>(ref this.connectionChanged, (ConnectionChangedHandler)newHandler, oldHandler);
      }
      while ((object)handler != (object)oldHandler);
    }

    /// <summary>
    /// Enables the Test button and notifies listeners with the same flag.
    /// </summary>
    private void FireConnectionChanged(bool enabled)
    {
      this.btTest.Enabled = enabled;
      if (connectionChanged != null)
        connectionChanged(this, new ConnectionChangedEventArgs(enabled));
    }

    /// <summary>
    /// Opens a connection with the builder's string to check it and reports the outcome in a
    /// message box; the finally block always closes and disposes the connection, clears the info
    /// box and restores the previous cursor. Nothing is attempted when the vendor or the builder is
    /// null.
    /// </summary>
    private void TestConnection()
    {
      DbConnection connection = null;
      Cursor cursor = Cursor;

      try
      {
        Cursor = Cursors.WaitCursor;
        if (GetVendor() != null && GetConnectionStringBuilder() != null)
        {
          connection = GetVendor().GetProviderFactory().CreateConnection();

          // A non-empty string returned here aborts the test before any connection is opened and
          // is reported as an exception.
          string error = GetVendor().GetDisplayName(GetConnectionStringBuilder());
          if (!string.IsNullOrEmpty(error))
            throw new InvalidOperationException(error);

          connection.ConnectionString = GetConnectionStringBuilder().ConnectionString;
          connection.Open();
          // The vendor hook runs only after Open succeeded, before the success message and before
          // the frame is marked modified.
          GetVendor().OnConnectionOpened(connection);
          ErrorReporter.ShowInfo("Successfully connected.");
          SetFrameModified(true);
        }
      }
      catch (Exception e)
      {
        // An exception with the not-initialized message gets a shorter error text; every other
        // exception is shown formatted in full.
        if (e.Message == "ConnectionString property not initialized.")
          ErrorReporter.ShowError("Connection properties are not properly initialized.");
        else
          ErrorReporter.ShowException(e);
      }

      finally
      {
        if (connection != null)
        {
          connection.Close();
          connection.Dispose();
        }
        this.InfoBox.Text = string.Empty;
        Cursor = cursor;
      }
    }

    /// <summary>
    /// Returns the builder's string passed through the vendor's BuildConnectionString when a vendor
    /// is set, the raw string when it is not, or an empty string when no builder exists.
    /// </summary>
    private string GetCurrentConnectionString()
    {
      if (this.connectionStringBuilder != null && this.connectionStringBuilder.ConnectionString != null)
      {
        return this.vendor == null
        ? this.connectionStringBuilder.ConnectionString
        : this.vendor.BuildConnectionString(this.connectionStringBuilder.ConnectionString, true);
      }

      return string.Empty;
    }

    /// <summary>
    /// Restores the selected property's default on the edited object, then refreshes the displayed
    /// string, its tooltip and the grid.
    /// </summary>
    private void resetMenu_Click(object sender, EventArgs e)
    {
      if (this.PropertyEditor.SelectedObject != null)
      {
        this.PropertyEditor.SelectedGridItem.PropertyDescriptor.ResetValue(this.PropertyEditor.SelectedObject);
        this.tbConnStr.Text = GetCurrentConnectionString();
        this.toolTip.SetToolTip(this.tbConnStr, this.tbConnStr.Text);
        this.PropertyEditor.Refresh();
      }
    }

    private void descriptionMenu_Click(object sender, EventArgs e)
    {
      this.PropertyEditor.HelpVisible = !this.PropertyEditor.HelpVisible;
      this.descriptionMenu.Checked = this.PropertyEditor.HelpVisible;
    }

    /// <summary>
    /// Reset is enabled only when ShouldSerializeValue reports that the selected property holds a
    /// value to persist; rows without a property descriptor, such as category rows, disable it.
    /// </summary>
    private void OnSelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
    {
      object connectionParameters = this.PropertyEditor.SelectedObject;
      if (e.NewSelection.PropertyDescriptor != null)
      {
        this.resetMenu.Enabled = e.NewSelection.PropertyDescriptor.ShouldSerializeValue(connectionParameters);
      }
      else
        this.resetMenu.Enabled = false;
    }

    private void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
      this.InfoBox.Text = string.Empty;
      // Setting the text triggers tbConnStr_TextChanged, which re-raises the status event.
      this.tbConnStr.Text = GetCurrentConnectionString();
      this.toolTip.SetToolTip(this.tbConnStr, this.tbConnStr.Text);
    }

    /// <summary>
    /// Keeps the Test button and listeners enabled only while the displayed string is non-empty.
    /// </summary>
    private void tbConnStr_TextChanged(object sender, EventArgs e)
    {
      FireConnectionChanged(!string.IsNullOrEmpty(this.tbConnStr.Text));
    }

    private void btTest_Click(object sender, EventArgs e)
    {
      TestConnection();
    }

    internal ComponentDescriptor GetVendor()
    {
      return this.vendor;
    }

    internal void SetVendor(ComponentDescriptor value)
    {
      this.vendor = value;
    }

    internal DbConnectionStringBuilder GetConnectionStringBuilder()
    {
      return this.connectionStringBuilder;
    }

    /// <summary>
    /// Rebinds the grid only when a different builder is passed, so passing the same instance again
    /// leaves the grid untouched.
    /// </summary>
    internal void SetConnectionStringBuilder(DbConnectionStringBuilder value)
    {
      if (this.connectionStringBuilder != value)
      {
        this.connectionStringBuilder = value;
        this.PropertyEditor.SelectedObject = this.connectionStringBuilder;
      }
    }

    internal bool IsFrameModified()
    {
      return this.scripterColumn;
    }

    internal void SetFrameModified(bool value)
    {
      this.scripterColumn = value;
    }
  }
}
