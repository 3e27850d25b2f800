/*
 * Lets the user edit a connection string builder through a property grid, shows the resulting
 * string in a read-only box, and can open a test connection through the vendor's provider factory.
 * The owner assigns Vendor and ConnectionStringBuilder and then calls RefreshState. After that,
 * grid edits, property resets and the display box's TextChanged all feed RaiseStateChanged, which
 * enables the Test button and reports the same flag to StateChanged listeners. IsDirty is set only
 * after a successful test.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
   internal class ConnectionAdvancedEditorFrame : UserControl
   {
	  private ComponentBase vendor;
	  protected DbConnectionStringBuilder connectionStringBuilder;
	  private bool isDirty;
	  private const string DescriptionKeyword = "Description";
	  private const string InvariantNameKeyword = "InvariantName";
	  internal const string ProviderKeyword = "Provider";
	  internal const string SuccessMessage = "Successfully connected.";
	  internal const string NotInitializedMessage = "ConnectionString property not initialized.";
	  internal const string NotInitializedHint = "The ConnectionString property has not been initialized.";
	  private IContainer components;
	  private ContextMenu propertyMenu;
	  private MenuItem resetMenuItem;
	  private MenuItem separatorMenuItem;
	  private MenuItem descriptionMenuItem;
	  private TabPage settingsTabPage;
	  private ToolTip toolTip;
	  internal TextBox connectionStringNameBox;
	  internal CheckBox includeInSettingsCheckBox;
	  internal ComboBox providerComboBox;
	  internal ListBox settingsListBox;
	  internal RichTextBox infoBox;
	  private Label providerLabel;
	  private Label settingsLabel;
	  protected PropertyGrid propertyGrid;
	  private Button testButton;
	  private TextBox connectionStringBox;

	  /// <summary>
	  /// Raised with a ConnectionChangedArgs built from the same flag that sets the Test button's
	  /// Enabled.
	  /// </summary>
	  public event ComponentEventHandler StateChanged;

	  public ConnectionAdvancedEditorFrame() => this.InitializeComponent();

	  public ConnectionAdvancedEditorFrame(ComponentBase vendor)
		 : this()
	  {
		 Check.ThrowIfNull((object)vendor, "vendor");
		 this.vendor = vendor;
	  }

	  internal void RefreshState()
	  {
		 try
		 {
			connectionStringBox.Text = this.GetDisplayConnectionString();
			// When no provider is selected, listeners first get false; the flag raised next, from
			// the connection string, is the one left in effect.
			if (providerComboBox.Items.Count == 0 || providerComboBox.SelectedItem == null)
			{
			   testButton.Enabled = false;
			   this.RaiseStateChanged(false);
			}
			// An empty display still counts as having a string when the builder's raw
			// ConnectionString is non-empty.
			bool hasConnectionString = !string.IsNullOrEmpty(connectionStringBox.Text);
			if (!hasConnectionString)
			   hasConnectionString = connectionStringBuilder != null && !string.IsNullOrEmpty(connectionStringBuilder.ConnectionString);
			this.RaiseStateChanged(hasConnectionString);
		 }
		 catch (Exception ex)
		 {
			MessageLog.ShowException(ex);
		 }
		 this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		 this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	  }

	  private void RaiseStateChanged(bool enabled)
	  {
		 testButton.Enabled = enabled;
		 if (StateChanged == null)
			return;
		 StateChanged((object)this, new ConnectionChangedArgs(enabled));
	  }

	  /// <summary>
	  /// Creates a connection from the vendor's factory, opens it with the builder's string and
	  /// lets the vendor act on the open connection. The finally block restores the cursor and
	  /// closes and disposes the connection whatever happens.
	  /// </summary>
	  private void TestConnection()
	  {
		 DbConnection dbConnection = null;
		 Cursor cursor = this.Cursor;
		 try
		 {
			this.Cursor = Cursors.WaitCursor;
			if (this.Vendor != null && this.ConnectionStringBuilder != null)
			{
			   dbConnection = this.Vendor.GetProviderFactory().CreateConnection();
			   string str = this.Vendor.GetDefaultDatabase(this.ConnectionStringBuilder);
			   // A non-empty string from GetDefaultDatabase stops the test before any open, and
			   // the catch below shows it as an exception message.
			   if (!string.IsNullOrEmpty(str))
				  throw new InvalidOperationException(str);
			   dbConnection.ConnectionString = this.ConnectionStringBuilder.ConnectionString;
			   dbConnection.Open();
			   this.Vendor.OnConnectionOpened(dbConnection);
			   MessageLog.ShowInfo("Successfully connected.");
			   this.IsDirty = true;
			}
		 }
		 catch (Exception ex)
		 {
			// Matches the NotInitializedMessage text exactly and replaces it with a plainer
			// message; any other failure is shown as it is.
			if (ex.Message == "ConnectionString property not initialized.")
			   MessageLog.ShowError("Connection properties are not properly initialized.");
			else
			   MessageLog.ShowException(ex);
		 }
		 finally
		 {
			if (dbConnection != null)
			{
			   dbConnection.Close();
			   dbConnection.Dispose();
			}
			infoBox.Text = string.Empty;
			this.Cursor = cursor;
		 }
	  }

	  /// <summary>
	  /// A null builder or null string gives empty text. Without a vendor the raw string is shown;
	  /// otherwise the result of the vendor's BuildConnectionString called with true is shown.
	  /// </summary>
	  private string GetDisplayConnectionString()
	  {
		 if (connectionStringBuilder == null || connectionStringBuilder.ConnectionString == null)
			return string.Empty;
		 if (vendor == null)
			return connectionStringBuilder.ConnectionString;
		 return vendor.BuildConnectionString(connectionStringBuilder.ConnectionString, true);
	  }

	  private void mnuResetProperty_Click(object sender, EventArgs e)
	  {
		 if (propertyGrid.SelectedObject == null)
			return;
		 // Resets the selected property on the builder itself, so the display string and its
		 // tooltip are rebuilt after it.
		 propertyGrid.SelectedGridItem.PropertyDescriptor.ResetValue(propertyGrid.SelectedObject);
		 connectionStringBox.Text = this.GetDisplayConnectionString();
		 toolTip.SetToolTip((Control)connectionStringBox, connectionStringBox.Text);
		 propertyGrid.Refresh();
	  }

	  private void mnuDescription_Click(object sender, EventArgs e)
	  {
		 propertyGrid.HelpVisible = !propertyGrid.HelpVisible;
		 descriptionMenuItem.Checked = propertyGrid.HelpVisible;
	  }

	  private void propertyGrid_SelectedGridItemChanged(
	object sender,
	SelectedGridItemChangedEventArgs e)
	  {
		 object selectedObject = propertyGrid.SelectedObject;
		 if (e.NewSelection.PropertyDescriptor != null)
		 {
			// Reset is offered only when ShouldSerializeValue reports the property as set; rows
			// without a descriptor leave it disabled.
			resetMenuItem.Enabled = e.NewSelection.PropertyDescriptor.ShouldSerializeValue(selectedObject);
		 }
		 else
		 {
			resetMenuItem.Enabled = false;
		 }
	  }

	  private void propertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
	  {
		 // The grid edits the builder in place, so reading it back here gives the updated string;
		 // setting the box text also fires edConnStr_TextChanged.
		 this.infoBox.Text = string.Empty;
		 this.connectionStringBox.Text = this.GetDisplayConnectionString();
		 toolTip.SetToolTip((Control)connectionStringBox, connectionStringBox.Text);
	  }

	  /// <summary>
	  /// Every display change re-evaluates the state: a non-empty string enables Test and is
	  /// reported to listeners.
	  /// </summary>
	  private void edConnStr_TextChanged(object sender, EventArgs e) => this.RaiseStateChanged(!string.IsNullOrEmpty(connectionStringBox.Text));

	  private void btTest_Click(object sender, EventArgs e) => this.TestConnection();

	  internal ComponentBase Vendor
	  {
		 get => vendor;
		 set => vendor = value;
	  }

	  internal DbConnectionStringBuilder ConnectionStringBuilder
	  {
		 get => connectionStringBuilder;
		 set
		 {
			// Assigning the same instance again does nothing. A new one becomes the grid's
			// selected object, which is what the grid then edits.
			if (connectionStringBuilder == value)
			   return;
			connectionStringBuilder = value;
			this.propertyGrid.SelectedObject = (object)connectionStringBuilder;
		 }
	  }

	  internal bool IsDirty
	  {
		 get => isDirty;
		 set => isDirty = value;
	  }

	  protected override void Dispose(bool disposing)
	  {
		 if (disposing && this.components != null)
			this.components.Dispose();
		 base.Dispose(disposing);
	  }

	  private void InitializeComponent()
	  {
		 this.components = new System.ComponentModel.Container();
		 this.propertyMenu = new System.Windows.Forms.ContextMenu();
		 this.resetMenuItem = new System.Windows.Forms.MenuItem();
		 this.separatorMenuItem = new System.Windows.Forms.MenuItem();
		 this.descriptionMenuItem = new System.Windows.Forms.MenuItem();
		 this.settingsTabPage = new System.Windows.Forms.TabPage();
		 this.settingsListBox = new System.Windows.Forms.ListBox();
		 this.connectionStringNameBox = new System.Windows.Forms.TextBox();
		 this.includeInSettingsCheckBox = new System.Windows.Forms.CheckBox();
		 this.settingsLabel = new System.Windows.Forms.Label();
		 this.toolTip = new System.Windows.Forms.ToolTip(this.components);
		 this.connectionStringBox = new System.Windows.Forms.TextBox();
		 this.providerComboBox = new System.Windows.Forms.ComboBox();
		 this.providerLabel = new System.Windows.Forms.Label();
		 this.propertyGrid = new System.Windows.Forms.PropertyGrid();
		 this.infoBox = new System.Windows.Forms.RichTextBox();
		 this.testButton = new System.Windows.Forms.Button();
		 this.settingsTabPage.SuspendLayout();
		 this.SuspendLayout();
		 this.propertyMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[3]
		 {
	  this.resetMenuItem,
	  this.separatorMenuItem,
	  this.descriptionMenuItem
		 });
		 this.resetMenuItem.Enabled = false;
		 this.resetMenuItem.Index = 0;
		 this.resetMenuItem.Text = "&Reset";
		 this.resetMenuItem.Click += new System.EventHandler(this.mnuResetProperty_Click);
		 this.separatorMenuItem.Index = 1;
		 this.separatorMenuItem.Text = "-";
		 this.descriptionMenuItem.Checked = true;
		 this.descriptionMenuItem.Index = 2;
		 this.descriptionMenuItem.Text = "&Description";
		 this.descriptionMenuItem.Click += new System.EventHandler(this.mnuDescription_Click);
		 this.settingsTabPage.Controls.Add((System.Windows.Forms.Control)this.settingsListBox);
		 this.settingsTabPage.Controls.Add((System.Windows.Forms.Control)this.connectionStringNameBox);
		 this.settingsTabPage.Controls.Add((System.Windows.Forms.Control)this.includeInSettingsCheckBox);
		 this.settingsTabPage.Controls.Add((System.Windows.Forms.Control)this.settingsLabel);
		 this.settingsTabPage.Location = new System.Drawing.Point(4, 22);
		 this.settingsTabPage.Name = "tpSettings";
		 this.settingsTabPage.Size = new System.Drawing.Size(288, 379);
		 this.settingsTabPage.TabIndex = 2;
		 this.settingsTabPage.Text = "Settings";
		 this.settingsListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.settingsListBox.IntegralHeight = false;
		 this.settingsListBox.Location = new System.Drawing.Point(0, 80);
		 this.settingsListBox.Name = "lbSettingsConnections";
		 this.settingsListBox.Size = new System.Drawing.Size(286, 296);
		 this.settingsListBox.TabIndex = 6;
		 this.connectionStringNameBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.connectionStringNameBox.Enabled = false;
		 this.connectionStringNameBox.Location = new System.Drawing.Point(24, 32);
		 this.connectionStringNameBox.Name = "tbConnectionStringName";
		 this.connectionStringNameBox.Size = new System.Drawing.Size(252, 20);
		 this.connectionStringNameBox.TabIndex = 5;
		 this.includeInSettingsCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.includeInSettingsCheckBox.Location = new System.Drawing.Point(8, 8);
		 this.includeInSettingsCheckBox.Name = "cbIncludeInSettings";
		 this.includeInSettingsCheckBox.Size = new System.Drawing.Size(264, 24);
		 this.includeInSettingsCheckBox.TabIndex = 4;
		 this.includeInSettingsCheckBox.Text = "Include into the application configuration file as";
		 this.settingsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.settingsLabel.AutoSize = true;
		 this.settingsLabel.Location = new System.Drawing.Point(8, 62);
		 this.settingsLabel.Name = "lblSettingsConnections";
		 this.settingsLabel.Size = new System.Drawing.Size(247, 13);
		 this.settingsLabel.TabIndex = 7;
		 this.settingsLabel.Text = "All connection strings from the application settings :";
		 this.toolTip.ShowAlways = true;
		 this.connectionStringBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.connectionStringBox.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.connectionStringBox.Location = new System.Drawing.Point(10, 374);
		 this.connectionStringBox.Name = "tbConnStr";
		 this.connectionStringBox.ReadOnly = true;
		 this.connectionStringBox.Size = new System.Drawing.Size(293, 21);
		 this.connectionStringBox.TabIndex = 5;
		 this.connectionStringBox.TextChanged += new System.EventHandler(this.edConnStr_TextChanged);
		 this.providerComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.providerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		 this.providerComboBox.Enabled = false;
		 this.providerComboBox.Location = new System.Drawing.Point(60, 10);
		 this.providerComboBox.Name = "cbProvider";
		 this.providerComboBox.Size = new System.Drawing.Size(243, 21);
		 this.providerComboBox.TabIndex = 3;
		 this.providerComboBox.Visible = false;
		 this.providerLabel.AutoSize = true;
		 this.providerLabel.Enabled = false;
		 this.providerLabel.Location = new System.Drawing.Point(7, 13);
		 this.providerLabel.Name = "lbConnection";
		 this.providerLabel.Size = new System.Drawing.Size(51, 13);
		 this.providerLabel.TabIndex = 0;
		 this.providerLabel.Text = "&Provider:";
		 this.providerLabel.Visible = false;
		 this.propertyGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.propertyGrid.ContextMenu = this.propertyMenu;
		 this.propertyGrid.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.propertyGrid.Location = new System.Drawing.Point(10, 3);
		 this.propertyGrid.Name = "propertyGrid";
		 this.propertyGrid.Size = new System.Drawing.Size(293, 365);
		 this.propertyGrid.TabIndex = 4;
		 this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
		 this.propertyGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.propertyGrid_SelectedGridItemChanged);
		 this.infoBox.Dock = System.Windows.Forms.DockStyle.Fill;
		 this.infoBox.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.infoBox.Location = new System.Drawing.Point(2, 2);
		 this.infoBox.Name = "edInfo";
		 this.infoBox.ReadOnly = true;
		 this.infoBox.Size = new System.Drawing.Size(284, 379);
		 this.infoBox.TabIndex = 0;
		 this.infoBox.Text = "";
		 this.infoBox.WordWrap = false;
		 this.testButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
		 this.testButton.Location = new System.Drawing.Point(10, 404);
		 this.testButton.Name = "btTest";
		 this.testButton.Size = new System.Drawing.Size(96, 23);
		 this.testButton.TabIndex = 6;
		 this.testButton.Text = "&Test Connection";
		 this.testButton.Click += new System.EventHandler(this.btTest_Click);
		 this.Controls.Add((System.Windows.Forms.Control)this.testButton);
		 this.Controls.Add((System.Windows.Forms.Control)this.connectionStringBox);
		 this.Controls.Add((System.Windows.Forms.Control)this.propertyGrid);
		 this.Controls.Add((System.Windows.Forms.Control)this.providerComboBox);
		 this.Controls.Add((System.Windows.Forms.Control)this.providerLabel);
		 this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.Name = "ConnectionAdvancedEditorFrame";
		 this.Size = new System.Drawing.Size(314, 437);
		 this.settingsTabPage.ResumeLayout(false);
		 this.settingsTabPage.PerformLayout();
		 this.ResumeLayout(false);
		 this.PerformLayout();
	  }
   }
}
