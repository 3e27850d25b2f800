/*
 * A form control that collects a database folder, a repository name and a command-line
 * configuration preset, and hosts an embedded text editor. The constructor lays out the controls,
 * replaces their label texts with resource strings, then creates a RepositoryCommandLineViewModel
 * and binds each input to it. A path picked with the folder field's browse button is written into
 * that field, and its binding carries the value to the view model.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using EditorContracts;
using Presentation;
using ViewModels2;

namespace RepositoryEditor
{
  internal class RepositoryEditorCommandLine : ScalableControl, IRepositoryEditor
  {
  #region Fields

    private RepositoryCommandLineViewModel vmEditor;

    #endregion

  #region Controls

    private Devart.Shell.ITextEditor textEditor;
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.LabelControl labelControl2;
    private DevExpress.XtraEditors.TextEdit edRepositoryName;
    private System.Windows.Forms.TableLayoutPanel tlpRepositoryName;
    private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
    private System.Windows.Forms.TableLayoutPanel tlpMain;
    private DevExpress.XtraEditors.LabelControl lbDatabaseFolder;
    private DevExpress.XtraEditors.ButtonEdit edDatabaseFolder;
    private DevExpress.XtraEditors.LabelControl lbDatabaseFolderExample;
    private DevExpress.XtraEditors.LabelControl labelControl3;
    private DevExpress.XtraEditors.LabelControl lbConfig;
    private DevExpress.XtraEditors.ComboBoxEdit cbConfig;
    private DevExpress.XtraEditors.PanelControl xmlEditorPanel;
  #endregion

  #region Constructors

    public RepositoryEditorCommandLine(Devart.Shell.IIocContainer services)
    {
      this.InitializeComponent();

      // This must follow InitializeComponent, because it overwrites the label texts that method
      // sets.
      InitResources();

      // The bindings below need the view model to exist, so it is created before any of them.
      vmEditor = new RepositoryCommandLineViewModel(this);

      // The folder text and its error text both bind to the object from GetProvider, so errors
      // that object reports appear on the field.
      BindingHelper.Bind(this.edDatabaseFolder, "Text", vmEditor.GetProvider(), "Folder", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(this.edDatabaseFolder, "ErrorText", vmEditor.GetProvider(), "FolderErrorText", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(this.edRepositoryName, "Text", vmEditor.GetNameProvider(), "Name", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(this.edRepositoryName, "ErrorText", vmEditor.GetNameProvider(), "NameErrorText", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
      // The name field is disabled whenever IsNotModifyingExistingLink is false.
      BindingHelper.Bind(this.edRepositoryName, "Enabled", vmEditor, "IsNotModifyingExistingLink", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      // The presets are loaded before SelectedIndex is bound, so the bound index refers to items
      // that already exist.
      this.cbConfig.Properties.Items.AddRange(RepositoryCommandLineViewModel.RepositoryPresets);
      BindingHelper.Bind(this.cbConfig, "SelectedIndex", vmEditor, "PresetSelectedIndex", System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      // The editor comes from a shell service and is cast to Control so it can be docked to fill
      // xmlEditorPanel.
      textEditor = (Devart.Shell.ITextEditor) Devart.Shell.ServiceManager.TextEditors.CreateEditor(Devart.Shell.TextEditorType.TemplateCpp);
      textEditor.SetProperty("Inplaced", true);
      textEditor.SetProperty("AllowSplit", false);
      Control ctlTextEditor = (Control)textEditor;
      ctlTextEditor.Dock = DockStyle.Fill;
      ctlTextEditor.Parent = xmlEditorPanel;
    }

  #endregion
  #region Properties

    public ICommandLineViewModel ViewModel
    {
      get { return vmEditor; }
    }

    internal Devart.Shell.ITextEditor TextEditor
    {
      get { return textEditor; }
    }


  #endregion


  #region Event Handling

    private void edDatabaseFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
    {
      FolderBrowserDialogExtended folderDialog = new FolderBrowserDialogExtended();
      // Only an OK result changes the folder text, and a cancelled dialog leaves it as it was.
      DialogResult result = folderDialog.ShowDialog(this);

      if (result == DialogResult.OK)
      {
        // Setting Text here goes through the binding to the view model's Folder, the same as
        // typing.
        this.edDatabaseFolder.Text = folderDialog.DirectoryPath;
      }
    }


  #endregion

#region Component Designer generated code
/// <summary>
/// Releases the components container, if one exists, before the base class disposes.
/// </summary>
protected override void Dispose(bool disposing)
{
	if (disposing && (components != null))
	{
		components.Dispose();
	}
	base.Dispose(disposing);
}

private void InitializeComponent()
{
  this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
  this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
  this.tlpRepositoryName = new System.Windows.Forms.TableLayoutPanel();
  this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
  this.tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
  this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
  this.lbConfig = new DevExpress.XtraEditors.LabelControl();
  this.lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
  this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
  this.lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
  this.cbConfig = new DevExpress.XtraEditors.ComboBoxEdit();
  this.xmlEditorPanel = new DevExpress.XtraEditors.PanelControl();
  ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
  ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
  this.tlpRepositoryName.SuspendLayout();
  this.tlpMain.SuspendLayout();
  this.tlpDatabaseFolderAndName.SuspendLayout();
  ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
  ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
  ((System.ComponentModel.ISupportInitialize)(this.cbConfig)).BeginInit();
  ((System.ComponentModel.ISupportInitialize)(this.cbConfig.Properties)).BeginInit();
  ((System.ComponentModel.ISupportInitialize)(this.xmlEditorPanel)).BeginInit();
  this.SuspendLayout();
  // 
  // labelControl2
  // 
  this.labelControl2.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
  this.labelControl2.Location = new System.Drawing.Point(0, 8);
  this.labelControl2.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
  this.labelControl2.Name = "lbRepositoryName";
  this.labelControl2.Size = new System.Drawing.Size(85, 13);
  this.labelControl2.TabIndex = 3;
  this.labelControl2.Text = "Repository &name:";
  // 
  // edRepositoryName
  // 
  this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Bottom;
  this.edRepositoryName.Location = new System.Drawing.Point(0, 25);
  this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
  this.edRepositoryName.Name = "edRepositoryName";
  this.edRepositoryName.Size = new System.Drawing.Size(400, 20);
  this.edRepositoryName.TabIndex = 4;
  // 
  // tlpRepositoryName
  // 
  this.tlpRepositoryName.AutoSize = true;
  this.tlpRepositoryName.ColumnCount = 1;
  this.tlpRepositoryName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
  this.tlpRepositoryName.Controls.Add(this.labelControl2, 0, 0);
  this.tlpRepositoryName.Controls.Add(this.edRepositoryName, 0, 1);
  this.tlpRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
  this.tlpRepositoryName.Location = new System.Drawing.Point(0, 155);
  this.tlpRepositoryName.Margin = new System.Windows.Forms.Padding(0);
  this.tlpRepositoryName.Name = "tlpRepositoryName";
  this.tlpRepositoryName.RowCount = 2;
  this.tlpRepositoryName.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpRepositoryName.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpRepositoryName.Size = new System.Drawing.Size(400, 45);
  this.tlpRepositoryName.TabIndex = 3;
  // 
  // tlpMain
  // 
  this.tlpMain.ColumnCount = 1;
  this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
  this.tlpMain.Controls.Add(this.tlpDatabaseFolderAndName, 0, 0);
  this.tlpMain.Controls.Add(this.tlpRepositoryName, 0, 3);
  this.tlpMain.Controls.Add(this.xmlEditorPanel, 0, 2);
  this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
  this.tlpMain.Location = new System.Drawing.Point(0, 0);
  this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
  this.tlpMain.Name = "tlpMain";
  this.tlpMain.RowCount = 4;
  this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
  this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
  this.tlpMain.Size = new System.Drawing.Size(400, 200);
  this.tlpMain.TabIndex = 1;
  // 
  // tlpDatabaseFolderAndName
  // 
  this.tlpDatabaseFolderAndName.AutoSize = true;
  this.tlpDatabaseFolderAndName.ColumnCount = 2;
  this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
  this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
  this.tlpDatabaseFolderAndName.Controls.Add(this.labelControl3, 0, 4);
  this.tlpDatabaseFolderAndName.Controls.Add(this.lbConfig, 0, 2);
  this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolder, 0, 0);
  this.tlpDatabaseFolderAndName.Controls.Add(this.edDatabaseFolder, 0, 1);
  this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolderExample, 1, 0);
  this.tlpDatabaseFolderAndName.Controls.Add(this.cbConfig, 0, 3);
  this.tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Bottom;
  this.tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 0);
  this.tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
  this.tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
  this.tlpDatabaseFolderAndName.RowCount = 5;
  this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
  this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
  this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
  this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
  this.tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 107);
  this.tlpDatabaseFolderAndName.TabIndex = 8;
  // 
  // labelControl3
  // 
  this.tlpDatabaseFolderAndName.SetColumnSpan(this.labelControl3, 2);
  this.labelControl3.Location = new System.Drawing.Point(0, 93);
  this.labelControl3.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
  this.labelControl3.Name = "labelControl1";
  this.labelControl3.Size = new System.Drawing.Size(136, 13);
  this.labelControl3.TabIndex = 5;
  this.labelControl3.Text = "&Command line configuration:";
  // 
  // lbConfig
  // 
  this.tlpDatabaseFolderAndName.SetColumnSpan(this.lbConfig, 2);
  this.lbConfig.Location = new System.Drawing.Point(0, 53);
  this.lbConfig.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
  this.lbConfig.Name = "lbConfig";
  this.lbConfig.Size = new System.Drawing.Size(170, 13);
  this.lbConfig.TabIndex = 3;
  this.lbConfig.Text = "Command line configuration &preset:";
  // 
  // lbDatabaseFolder
  // 
  this.lbDatabaseFolder.Location = new System.Drawing.Point(0, 8);
  this.lbDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
  this.lbDatabaseFolder.Name = "lbDatabaseFolder";
  this.lbDatabaseFolder.Size = new System.Drawing.Size(81, 13);
  this.lbDatabaseFolder.TabIndex = 0;
  this.lbDatabaseFolder.Text = "Database &folder:";
  // 
  // edDatabaseFolder
  // 
  this.tlpDatabaseFolderAndName.SetColumnSpan(this.edDatabaseFolder, 2);
  this.edDatabaseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
  this.edDatabaseFolder.Location = new System.Drawing.Point(0, 25);
  this.edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
  this.edDatabaseFolder.Name = "edDatabaseFolder";
  this.edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton()});
  this.edDatabaseFolder.Size = new System.Drawing.Size(400, 20);
  this.edDatabaseFolder.TabIndex = 2;
  this.edDatabaseFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edDatabaseFolder_ButtonClick);
  // 
  // lbDatabaseFolderExample
  // 
  this.lbDatabaseFolderExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
  this.lbDatabaseFolderExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
  this.lbDatabaseFolderExample.Enabled = false;
  this.lbDatabaseFolderExample.Location = new System.Drawing.Point(85, 8);
  this.lbDatabaseFolderExample.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
  this.lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
  this.lbDatabaseFolderExample.Size = new System.Drawing.Size(106, 13);
  this.lbDatabaseFolderExample.TabIndex = 1;
  this.lbDatabaseFolderExample.Text = "(e.g. D:/MyDatabase)";
  // 
  // cbConfig
  // 
  this.tlpDatabaseFolderAndName.SetColumnSpan(this.cbConfig, 2);
  this.cbConfig.Dock = System.Windows.Forms.DockStyle.Top;
  this.cbConfig.Location = new System.Drawing.Point(0, 69);
  this.cbConfig.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
  this.cbConfig.Name = "cbConfig";
  this.cbConfig.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
  this.cbConfig.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
  this.cbConfig.Size = new System.Drawing.Size(400, 20);
  this.cbConfig.TabIndex = 4;
  // 
  // xmlEditorPanel
  // 
  this.xmlEditorPanel.Dock = DockStyle.Fill;
	this.xmlEditorPanel.Location = new System.Drawing.Point(0, 111);
	this.xmlEditorPanel.Margin = new Padding(0, 4, 0, 0);
	this.xmlEditorPanel.Name = "xmlEditorPanel";
	this.xmlEditorPanel.Size = new System.Drawing.Size(400, 44);
	this.xmlEditorPanel.TabIndex = 9;
  // 
  // RepositoryEditorCommandLine
  // 
  this.Controls.Add(this.tlpMain);
  this.Name = "RepositoryEditorCommandLine";
  this.Size = new System.Drawing.Size(400, 200);
  ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
  ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
  this.tlpRepositoryName.ResumeLayout(false);
  this.tlpRepositoryName.PerformLayout();
  this.tlpMain.ResumeLayout(false);
  this.tlpMain.PerformLayout();
  this.tlpDatabaseFolderAndName.ResumeLayout(false);
  this.tlpDatabaseFolderAndName.PerformLayout();
  ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
  ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
  ((System.ComponentModel.ISupportInitialize)(this.cbConfig.Properties)).EndInit();
  ((System.ComponentModel.ISupportInitialize)(this.cbConfig)).EndInit();
  ((System.ComponentModel.ISupportInitialize)(this.xmlEditorPanel)).EndInit();
  this.ResumeLayout(false);

}

/// <summary>
/// Replaces the hard-coded label texts with VersionControlRes strings.
/// </summary>
private void InitResources()
{
	this.labelControl2.Text = VersionControlRes.RepositoryEditorCommandLine_lbRepositoryName_Text;
	this.lbDatabaseFolder.Text = VersionControlRes.RepositoryEditorCommandLine_lbDatabaseFolder_Text;
	this.lbDatabaseFolderExample.Text = VersionControlRes.RepositoryEditorCommandLine_lbDatabaseFolderExample_Text;
	this.labelControl3.Text = VersionControlRes.RepositoryEditorCommandLine_lbConfiguration_Text;
	this.lbConfig.Text = VersionControlRes.RepositoryEditorCommandLine_lbConfig_Text;
}

#endregion

  }
}
