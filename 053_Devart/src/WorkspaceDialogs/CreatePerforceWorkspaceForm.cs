using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Control = System.Windows.Forms.Control;
using Devart.SytaTor;

namespace WorkspaceDialogs
{
  internal class CreatePerforceWorkspaceForm : SizeableDialog
  {
    private TableLayoutPanel tlpMain;
    private LabelControl lbName;
    private TextEdit edName;
    private LabelControl lbDepot;
    private TextEdit edDepot;
    private LabelControl lbFolder;
    private ButtonEdit edFolder;
    private SimpleButton btOk;
    private SimpleButton btCancel;
    private wI.NewPerforceWorkspaceViewModel m_viewModel;

    public CreatePerforceWorkspaceForm()
    {
      // Localization must follow InitializeComponent, which sets the default captions it
      // overwrites.
      InitializeComponent();
      LocalizeComponent();
    }

    public void SetViewModel(wI.NewPerforceWorkspaceViewModel viewModel)
    {
      // Rebinding runs only for a different view model; passing the same instance again adds no
      // duplicate bindings.
      if (m_viewModel != viewModel)
      {
        m_viewModel = viewModel;
        InitBindings();
      }
    }

    protected override string HelpKeyword
    {
      get { return GSh7ompThVUs5l9x7G.HelpKeywords.NewWorkspaceFormName; }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      // Size the dialog to the layout panel's preferred size only once the handle exists, so
      // localized label widths set in the constructor are already measured.
      this.ClientSize = tlpMain.PreferredSize;
      // The fitted size becomes the minimum, and the height is fixed at that value, so only the
      // width can grow, up to 700.
      this.MinimumSize = this.Size;
      this.MaximumSize = new System.Drawing.Size(700, this.Height);
    }

    #region Binding

    private void InitBindings()
    {
      BindingHelper.Bind(edName, x => x.Text, m_viewModel, x => x.Workspace);
      BindingHelper.Bind(edName, x => x.ErrorText, m_viewModel, x => x.WorkspaceNameErrorText);
      BindingHelper.Bind(edDepot, x => x.Text, m_viewModel, x => x.Depot);
      BindingHelper.Bind(edDepot, x => x.ErrorText, m_viewModel, x => x.DepotNameErrorText);
      // The folder editor binds to the view model's directory locator, not to the view model
      // itself.
      BindingHelper.Bind(edFolder, x => x.Text, m_viewModel.GetDirectoryLocator(), x => x.Folder);
    }

    #endregion

    #region Component initialization

    private void InitializeComponent()
    {
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.edFolder = new DevExpress.XtraEditors.ButtonEdit();
      this.lbFolder = new DevExpress.XtraEditors.LabelControl();
      this.edDepot = new DevExpress.XtraEditors.TextEdit();
      this.edName = new DevExpress.XtraEditors.TextEdit();
      this.lbName = new DevExpress.XtraEditors.LabelControl();
      this.lbDepot = new DevExpress.XtraEditors.LabelControl();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btOk = new DevExpress.XtraEditors.SimpleButton();
      this.tlpMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edFolder)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFolder.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDepot)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDepot.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // tlpMain
      // 
      this.tlpMain.ColumnCount = 4;
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpMain.Controls.Add(this.edFolder, 1, 2);
      this.tlpMain.Controls.Add(this.lbFolder, 0, 2);
      this.tlpMain.Controls.Add(this.edDepot, 1, 1);
      this.tlpMain.Controls.Add(this.edName, 1, 0);
      this.tlpMain.Controls.Add(this.lbName, 0, 0);
      this.tlpMain.Controls.Add(this.lbDepot, 0, 1);
      this.tlpMain.Controls.Add(this.btCancel, 3, 3);
      this.tlpMain.Controls.Add(this.btOk, 2, 3);
      this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point(0, 0);
      this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 4;
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.Size = new System.Drawing.Size(272, 129);
      this.tlpMain.TabIndex = 22;
      // 
      // edFolder
      // 
      this.tlpMain.SetColumnSpan(this.edFolder, 3);
      this.edFolder.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edFolder.Location = new System.Drawing.Point(46, 64);
      this.edFolder.Margin = new System.Windows.Forms.Padding(4, 8, 8, 0);
      this.edFolder.Name = "edFolder";
      this.edFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton()});
      this.edFolder.Size = new System.Drawing.Size(218, 20);
      this.edFolder.TabIndex = 6;
      this.edFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edFolder_ButtonClick);
      // 
      // lbFolder
      // 
      this.lbFolder.Location = new System.Drawing.Point(8, 67);
      this.lbFolder.Margin = new System.Windows.Forms.Padding(8, 11, 0, 0);
      this.lbFolder.Name = "lbFolder";
      this.lbFolder.Size = new System.Drawing.Size(34, 13);
      this.lbFolder.TabIndex = 5;
      this.lbFolder.Text = "&Folder:";
      // 
      // edDepot
      // 
      this.tlpMain.SetColumnSpan(this.edDepot, 3);
      this.edDepot.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edDepot.Location = new System.Drawing.Point(46, 36);
      this.edDepot.Margin = new System.Windows.Forms.Padding(4, 8, 8, 0);
      this.edDepot.Name = "edDepot";
      this.edDepot.Size = new System.Drawing.Size(218, 20);
      this.edDepot.TabIndex = 4;
      // 
      // edName
      // 
      this.tlpMain.SetColumnSpan(this.edName, 3);
      this.edName.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edName.Location = new System.Drawing.Point(46, 8);
      this.edName.Margin = new System.Windows.Forms.Padding(4, 8, 8, 0);
      this.edName.Name = "edName";
      this.edName.Size = new System.Drawing.Size(218, 20);
      this.edName.TabIndex = 2;
      // 
      // lbName
      // 
      this.lbName.Location = new System.Drawing.Point(8, 11);
      this.lbName.Margin = new System.Windows.Forms.Padding(8, 11, 0, 0);
      this.lbName.Name = "lbName";
      this.lbName.Size = new System.Drawing.Size(31, 13);
      this.lbName.TabIndex = 1;
      this.lbName.Text = "&Name:";
      // 
      // lbDepot
      // 
      this.lbDepot.Location = new System.Drawing.Point(8, 39);
      this.lbDepot.Margin = new System.Windows.Forms.Padding(8, 11, 0, 0);
      this.lbDepot.Name = "lbDepot";
      this.lbDepot.Size = new System.Drawing.Size(33, 13);
      this.lbDepot.TabIndex = 3;
      this.lbDepot.Text = "&Depot:";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(189, 92);
      this.btCancel.Margin = new System.Windows.Forms.Padding(4, 8, 8, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 21;
      this.btCancel.Text = "Cancel";
      // 
      // btOk
      // 
      this.btOk.Location = new System.Drawing.Point(110, 92);
      this.btOk.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 20;
      this.btOk.Text = "OK";
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // CreatePerforceWorkspaceForm
      // 
      this.AcceptButton = this.btOk;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(272, 129);
      this.Controls.Add(this.tlpMain);
      this.HelpButton = true;
      this.Name = "CreatePerfoceWorkspaceForm";
      this.Text = "New Workspace";
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edFolder.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFolder)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDepot.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDepot)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    #region Localization

    private void LocalizeComponent()
    {
      lbName.Text = VersionControlRes.CreatePerfoceWorkspaceForm_lbName_Text;
      lbDepot.Text = VersionControlRes.CreatePerfoceWorkspaceForm_lbDepot_Text;
      lbFolder.Text = VersionControlRes.CreatePerfoceWorkspaceForm_lbFolder_Text;
      btOk.Text = VersionControlRes.CreatePerfoceWorkspaceForm_btOk_Text;
      btCancel.Text = VersionControlRes.CreatePerfoceWorkspaceForm_btCancel_Text;
      Text = VersionControlRes.CreatePerfoceWorkspaceForm_this_Text;
    }
    #endregion

    #region Event handlers

    private void edFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
    {
      m_viewModel.BrowseFolder(this);
    }

    private void btOk_Click(object sender, EventArgs e)
    {
      // No DialogResult is set when saving fails, so the dialog stays open and the bound error
      // texts remain visible.
      if (m_viewModel.SaveSettings())
        DialogResult=DialogResult.OK;
    }

    #endregion
  }
}
