/*
 * A user control for entering a repository's connection settings: server URL, an optional existing
 * local clone folder, and a repository name. The constructor builds the layout, replaces the
 * designer's texts with resource strings, creates a RepositoryEditorViewModel from the IoC
 * container, and ties the editors' text, checked and enabled states to view-model properties
 * through BindingHelper. The URL combo's drop-down is refilled from the view model's recent URIs
 * each time it opens, and the browse button writes the chosen folder into edLocal. If
 * MercurialClient.HasHgInstallied is false, all content is replaced by a centered message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

using DevExpress.Utils;
using DevExpress.XtraEditors;

using Devart.SytaTor.VersionControl.ViewModels;
using ViewModels;
using RepositoryViewModels;
using ConnectionTesting;

namespace RepositoryEditors
{
  internal class RepositoryEditorMercurial: ScalableControl, IViewModelHolder
  {
    public RepositoryEditorMercurial(IIocContainer container)
    {
      InitializeComponent();
      // Must follow InitializeComponent, because it writes to the label and checkbox fields that
      // method creates.
      InitializeLocalization();
      // Created before the Bind calls below, which all read from it.
      viewModel = new RepositoryEditorViewModel(container);
      
      BindingHelper.Bind(cbServerUrl, (ComboBoxEdit c) => c.Text, viewModel, (RepositoryEditorViewModel m) => m.ServerUri);
      BindingHelper.Bind(cbServerUrl, (ComboBoxEdit c) => c.Enabled, viewModel, (RepositoryEditorViewModel m) => m.IsNotUsingLocalRepository);
      BindingHelper.Bind(chkUseExisting, (CheckEdit c) => c.Checked, viewModel, (RepositoryEditorViewModel m) => m.IsUsingLocalRepository);
      BindingHelper.Bind(edLocal, (ButtonEdit c) => c.Enabled, viewModel, (RepositoryEditorViewModel m) => m.IsEdLocalEnabled);
      BindingHelper.Bind(edLocal, (ButtonEdit c) => c.Text, viewModel, (RepositoryEditorViewModel m) => m.LocalFolder);
      
      // Name and its error text bind to a separate view model returned by GetNameViewModel, not to
      // the editor view model itself.
      BindingHelper.Bind(edRepositoryName, (TextEdit c) => c.Text, viewModel.GetNameViewModel(), (RepositoryNameViewModel m) => m.Name);
      BindingHelper.Bind(edRepositoryName, (TextEdit c) => c.ErrorText, viewModel.GetNameViewModel(), (RepositoryNameViewModel m) => m.NameErrorText);
      
      // Runs last, so that when hg is missing it clears controls that have already been built and
      // bound.
      CheckHgInstalled();
    }
    
    public ConnectionViewModelBase ViewModel
    {
      get
      {
        return viewModel;
      }
    }
    
    private void cbServerUrl_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Cleared first so each opening shows only the current recent list, without entries left
      // from earlier openings.
      cbServerUrl.Properties.Items.Clear();
      foreach (string n in viewModel.GetRecentServerUris())
      {
        cbServerUrl.Properties.Items.Add(n);
      }
    }
    
    private void edLocal_ButtonClick(object sender, System.EventArgs args)
    {
      using (FolderBrowserDialogExtended e = new FolderBrowserDialogExtended())
      {
        bool cond = e.ShowDialog(this) == DialogResult.OK;
        // Only an OK result changes the text; cancelling leaves the current folder as it is.
        if (cond)
        {
        	edLocal.Text = e.DirectoryPath;
        }
      }
    }
    
    private void CheckHgInstalled()
    {
      if (!MercurialClient.HasHgInstallied)
      {
      	// Removes tlpMain and everything inside it; the view model and its bindings remain, but no
      	// editor is visible.
      	Controls.Clear();
      	LabelControl label = new LabelControl();
      	label.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      	label.Dock = DockStyle.Fill;
      	label.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
      	label.Appearance.TextOptions.VAlignment = VertAlignment.Center;
      	label.Appearance.Options.UseTextOptions = true;
      	label.Text = VersionControlSR.NoHg;
      	Controls.Add(label);
      }
    }
    
    protected override void Dispose(bool disposing)
    {
      // The null check is needed because InitializeComponent never assigns components.
      if (disposing && components != null)
      {
      	components.Dispose();
      }
      base.Dispose(disposing);
    }
    private RepositoryEditorViewModel viewModel;
	  private System.ComponentModel.IContainer components;
	  private LabelControl lbRepositoryName;
	  private TextEdit edRepositoryName;
	  private System.Windows.Forms.TableLayoutPanel tlpServer;
	  private LabelControl lbServerUrl;
	  private ComboBoxEdit cbServerUrl;
	  private LabelControl lbServerUrlExample;
	  private System.Windows.Forms.TableLayoutPanel tlpLocal;
	  private ButtonEdit edLocal;
	  private CheckEdit chkUseExisting;
	  private System.Windows.Forms.TableLayoutPanel tlpRepositoryName;
	  private System.Windows.Forms.TableLayoutPanel tlpMain;
	  private void InitializeComponent()
	  {
	    this.lbRepositoryName = new LabelControl();
	    this.edRepositoryName = new TextEdit();
	    this.tlpServer = new System.Windows.Forms.TableLayoutPanel();
	    this.lbServerUrl = new LabelControl();
	    this.cbServerUrl = new ComboBoxEdit();
	    this.lbServerUrlExample = new LabelControl();
	    this.tlpLocal = new System.Windows.Forms.TableLayoutPanel();
	    this.edLocal = new ButtonEdit();
	    this.chkUseExisting = new CheckEdit();
	    this.tlpRepositoryName = new System.Windows.Forms.TableLayoutPanel();
	    this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
	    ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
	    this.tlpServer.SuspendLayout();
	    ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
	    this.tlpLocal.SuspendLayout();
	    ((System.ComponentModel.ISupportInitialize)(this.edLocal)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.edLocal.Properties)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.chkUseExisting)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.chkUseExisting.Properties)).BeginInit();
	    this.tlpRepositoryName.SuspendLayout();
	    this.tlpMain.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // lbRepositoryName
	    // 
	    this.lbRepositoryName.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
	    this.lbRepositoryName.Location = new System.Drawing.Point(0, 8);
	    this.lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
	    this.lbRepositoryName.Name = "lbRepositoryName";
	    this.lbRepositoryName.Size = new System.Drawing.Size(85, 13);
	    this.lbRepositoryName.TabIndex = 3;
	    this.lbRepositoryName.Text = "Repository &name:";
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
	    // tlpServer
	    // 
	    this.tlpServer.AutoSize = true;
	    this.tlpServer.ColumnCount = 2;
	    this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	    this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpServer.Controls.Add(this.lbServerUrl, 0, 0);
	    this.tlpServer.Controls.Add(this.cbServerUrl, 0, 1);
	    this.tlpServer.Controls.Add(this.lbServerUrlExample, 1, 0);
	    this.tlpServer.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.tlpServer.Location = new System.Drawing.Point(0, 0);
	    this.tlpServer.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpServer.Name = "tlpServer";
	    this.tlpServer.RowCount = 2;
	    this.tlpServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpServer.Size = new System.Drawing.Size(400, 37);
	    this.tlpServer.TabIndex = 1;
	    // 
	    // lbServerUrl
	    // 
	    this.lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.lbServerUrl.Location = new System.Drawing.Point(0, 0);
	    this.lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
	    this.lbServerUrl.Name = "lbServerUrl";
	    this.lbServerUrl.Size = new System.Drawing.Size(58, 13);
	    this.lbServerUrl.TabIndex = 0;
	    this.lbServerUrl.Text = "Server &URL:";
	    // 
	    // cbServerUrl
	    // 
	    this.tlpServer.SetColumnSpan(this.cbServerUrl, 2);
	    this.cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.cbServerUrl.Location = new System.Drawing.Point(0, 17);
	    this.cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
	    this.cbServerUrl.Name = "cbServerUrl";
	    this.cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
	                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
	    this.cbServerUrl.Size = new System.Drawing.Size(400, 20);
	    this.cbServerUrl.TabIndex = 1;
	    this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbServerUrl_QueryPopUp);
	    // 
	    // lbServerUrlExample
	    // 
	    this.lbServerUrlExample.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.lbServerUrlExample.Enabled = false;
	    this.lbServerUrlExample.Location = new System.Drawing.Point(62, 0);
	    this.lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
	    this.lbServerUrlExample.Name = "lbServerUrlExample";
	    this.lbServerUrlExample.Size = new System.Drawing.Size(214, 13);
	    this.lbServerUrlExample.TabIndex = 2;
	    this.lbServerUrlExample.Text = "(e.g. https://user@bitbucket.org/user/repo)";
	    // 
	    // tlpLocal
	    // 
	    this.tlpLocal.AutoSize = true;
	    this.tlpLocal.ColumnCount = 3;
	    this.tlpLocal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	    this.tlpLocal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpLocal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	    this.tlpLocal.Controls.Add(this.edLocal, 1, 0);
	    this.tlpLocal.Controls.Add(this.chkUseExisting, 0, 0);
	    this.tlpLocal.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.tlpLocal.Location = new System.Drawing.Point(0, 37);
	    this.tlpLocal.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpLocal.Name = "tlpLocal";
	    this.tlpLocal.RowCount = 1;
	    this.tlpLocal.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpLocal.Size = new System.Drawing.Size(400, 28);
	    this.tlpLocal.TabIndex = 2;
	    // 
	    // edLocal
	    // 
	    this.edLocal.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.edLocal.Location = new System.Drawing.Point(160, 8);
	    this.edLocal.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
	    this.edLocal.Name = "edLocal";
	    this.edLocal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
	                new DevExpress.XtraEditors.Controls.EditorButton()});
	    this.edLocal.Size = new System.Drawing.Size(240, 20);
	    this.edLocal.TabIndex = 2;
	    this.edLocal.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edLocal_ButtonClick);
	    // 
	    // chkUseExisting
	    // 
	    this.chkUseExisting.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.chkUseExisting.Location = new System.Drawing.Point(0, 8);
	    this.chkUseExisting.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
	    this.chkUseExisting.Name = "chkUseExisting";
	    this.chkUseExisting.Properties.AutoWidth = true;
	    this.chkUseExisting.Properties.Caption = "Use &existing local clone";
	    this.chkUseExisting.Size = new System.Drawing.Size(156, 19);
	    this.chkUseExisting.TabIndex = 1;
	    // 
	    // tlpRepositoryName
	    // 
	    this.tlpRepositoryName.AutoSize = true;
	    this.tlpRepositoryName.ColumnCount = 1;
	    this.tlpRepositoryName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpRepositoryName.Controls.Add(this.lbRepositoryName, 0, 0);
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
	    this.tlpMain.Controls.Add(this.tlpLocal, 0, 1);
	    this.tlpMain.Controls.Add(this.tlpServer, 0, 0);
	    this.tlpMain.Controls.Add(this.tlpRepositoryName, 0, 3);
	    this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.tlpMain.Location = new System.Drawing.Point(0, 0);
	    this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpMain.Name = "tlpMain";
	    this.tlpMain.RowCount = 4;
	    this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    this.tlpMain.Size = new System.Drawing.Size(400, 200);
	    this.tlpMain.TabIndex = 1;
	    // 
	    // RepositoryEditorMercurial
	    // 
	    this.Controls.Add(this.tlpMain);
	    this.Name = "RepositoryEditorMercurial";
	    this.Size = new System.Drawing.Size(400, 200);
	    ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
	    this.tlpServer.ResumeLayout(false);
	    this.tlpServer.PerformLayout();
	    ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
	    this.tlpLocal.ResumeLayout(false);
	    ((System.ComponentModel.ISupportInitialize)(this.edLocal.Properties)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.edLocal)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.chkUseExisting.Properties)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.chkUseExisting)).EndInit();
	    this.tlpRepositoryName.ResumeLayout(false);
	    this.tlpRepositoryName.PerformLayout();
	    this.tlpMain.ResumeLayout(false);
	    this.tlpMain.PerformLayout();
	    this.ResumeLayout(false);
	  }
	  private void InitializeLocalization()
	  {
	    this.lbRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorMercurial_lbRepositoryName_Text;
	    this.lbServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorMercurial_lbServerUrl_Text;
	    this.lbServerUrlExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorMercurial_lbServerUrlExample_Text;
	    this.chkUseExisting.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorMercurial_chkUseExisting_Properties_Caption;
	  }
  }
}
