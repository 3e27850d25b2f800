/*
 * Lets the user view and edit the alias-generation settings of one option group. LoadToControls
 * opens an edit session on the group named by groupId through ServiceManager.Options, and
 * UpdateFromGroup copies the group's flags into the check boxes. It also copies the group's two
 * name lists into single-column DataTables that the grids are bound to. ApplyChanges writes the
 * controls and tables back into the group and closes the session with true, while DiscardChanges
 * closes it with false. The CheckedChanged handlers keep the dependent controls enabled only while
 * their check box is checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace Devart.SytaTor.ZalbeLia
{
  public class ZalbeLiaAliasOptionsPage : BaseOptionsControl
  {
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.CheckEdit cbEnableAliasGenerator;
    private DevExpress.XtraEditors.CheckEdit cbGenerateAliasesInUpperCase;
    private DevExpress.XtraEditors.CheckEdit cbGenerateASClause;
    private CheckEdit cbExcludeNames;
    private CustomGridControl gcExcludeNames;
    private GridView gvExcludeNames;
    private SplitContainer splitContainer1;
    private CheckEdit cbExcludeNamePrefixes;
    private CustomGridControl gcExcludeNamePrefixes;
    private GridView gvExcludeNamePrefixes;
    /// <summary>
    /// FillTable names the table's only column after TableName, so this name is also the column the
    /// grid shows; grid edits go straight into this table.
    /// </summary>
    private DataTable dtExcludeNames = new DataTable(Devart.SytaTor.SR.ZalbeLiaAliasOptionsPage_ExcludeNames);
    private DataTable dtExcludeNamePrefixes = new DataTable(Devart.SytaTor.SR.ZalbeLiaAliasOptionsPage_ExcludeNamePrefixes);
    private LabelControl lbSettings;
    private LineControl lbSettingsPan;
    /// <summary>
    /// Assigned only in LoadToControls; ApplyChanges writes into it, so it needs LoadToControls to
    /// have run first.
    /// </summary>
    private ZalbeLiaOptionGroup group;
    /// <summary>
    /// Used to start and finish the edit session and returned as OptionGroupId.
    /// </summary>
    private string groupId;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbEnableAliasGenerator = new DevExpress.XtraEditors.CheckEdit();
      this.cbGenerateAliasesInUpperCase = new DevExpress.XtraEditors.CheckEdit();
      this.cbGenerateASClause = new DevExpress.XtraEditors.CheckEdit();
      this.cbExcludeNames = new DevExpress.XtraEditors.CheckEdit();
      this.gcExcludeNames = new Devart.Shell.Controls.CustomGridControl();
      this.gvExcludeNames = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.splitContainer1 = new SplitContainer();
      this.cbExcludeNamePrefixes = new DevExpress.XtraEditors.CheckEdit();
      this.gcExcludeNamePrefixes = new Devart.Shell.Controls.CustomGridControl();
      this.gvExcludeNamePrefixes = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.lbSettings = new DevExpress.XtraEditors.LabelControl();
      this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
      ((System.ComponentModel.ISupportInitialize)(this.gcExcludeNames)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvExcludeNames)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gcExcludeNamePrefixes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvExcludeNamePrefixes)).BeginInit();
      this.SuspendLayout();
      // 
      // cbEnableAliasGenerator
      // 
      this.cbEnableAliasGenerator.Properties.AutoWidth = true;
      this.cbEnableAliasGenerator.Location = new System.Drawing.Point(16, 16);
      this.cbEnableAliasGenerator.Name = "cbEnableAliasGenerator";
      this.cbEnableAliasGenerator.Size = new System.Drawing.Size(146, 18);
      this.cbEnableAliasGenerator.TabIndex = 1;
      this.cbEnableAliasGenerator.Text = "&Generate alias on commit";
      this.cbEnableAliasGenerator.CheckedChanged += new EventHandler(cbEnableAliasGenerator_CheckedChanged);
      // 
      // cbGenerateAliasesInUpperCase
      // 
      this.cbGenerateAliasesInUpperCase.Properties.AutoWidth = true;
      this.cbGenerateAliasesInUpperCase.Location = new System.Drawing.Point(16, 38);
      this.cbGenerateAliasesInUpperCase.Name = "cbGenerateAliasesInUpperCase";
      this.cbGenerateAliasesInUpperCase.Size = new System.Drawing.Size(146, 18);
      this.cbGenerateAliasesInUpperCase.TabIndex = 2;
      this.cbGenerateAliasesInUpperCase.Text = "Generate aliases in UPPER &case";
      // 
      // cbGenerateASClause
      // 
      this.cbGenerateASClause.Properties.AutoWidth = true;
      this.cbGenerateASClause.Location = new System.Drawing.Point(16, 60);
      this.cbGenerateASClause.Name = "cbGenerateASClause";
      this.cbGenerateASClause.Size = new System.Drawing.Size(186, 18);
      this.cbGenerateASClause.TabIndex = 3;
      this.cbGenerateASClause.Text = "Automatically generate &AS clause";
      // 
      // cbExcludeNames
      // 
      this.cbExcludeNames.Properties.AutoWidth = true;
      this.cbExcludeNames.Location = new System.Drawing.Point(0, 0);
      this.cbExcludeNames.Name = "cbExcludeNames";
      this.cbExcludeNames.Size = new System.Drawing.Size(142, 18);
      this.cbExcludeNames.TabIndex = 4;
      this.cbExcludeNames.Text = "Exclude following &names";
      this.cbExcludeNames.CheckedChanged += new EventHandler(cbExcludeNames_CheckedChanged);
      // 
      // gcExcludeNames
      // 
      this.gcExcludeNames.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.gcExcludeNames.Location = new System.Drawing.Point(0, 26);
      this.gcExcludeNames.MainView = this.gvExcludeNames;
      this.gcExcludeNames.Name = "gcExcludeNames";
      this.gcExcludeNames.Size = new System.Drawing.Size(177, 196);
      this.gcExcludeNames.TabIndex = 5;
      this.gcExcludeNames.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvExcludeNames});
      // 
      // gvExcludeNames
      // 
      this.gvExcludeNames.GridControl = this.gcExcludeNames;
      this.gvExcludeNames.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gvExcludeNames.Name = "gvExcludeNames";
      this.gvExcludeNames.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvExcludeNames.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvExcludeNames.OptionsCustomization.AllowColumnMoving = false;
      this.gvExcludeNames.OptionsCustomization.AllowColumnResizing = false;
      this.gvExcludeNames.OptionsCustomization.AllowFilter = false;
      this.gvExcludeNames.OptionsCustomization.AllowGroup = false;
      this.gvExcludeNames.OptionsCustomization.AllowQuickHideColumns = false;
      this.gvExcludeNames.OptionsCustomization.AllowSort = false;
      this.gvExcludeNames.OptionsFilter.AllowColumnMRUFilterList = false;
      this.gvExcludeNames.OptionsFilter.AllowFilterEditor = false;
      this.gvExcludeNames.OptionsFilter.AllowMRUFilterList = false;
      this.gvExcludeNames.OptionsMenu.EnableColumnMenu = false;
      this.gvExcludeNames.OptionsMenu.EnableFooterMenu = false;
      this.gvExcludeNames.OptionsMenu.EnableGroupPanelMenu = false;
      this.gvExcludeNames.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
      this.gvExcludeNames.OptionsMenu.ShowGroupSortSummaryItems = false;
      this.gvExcludeNames.OptionsView.ShowGroupPanel = false;
      this.gvExcludeNames.OptionsView.ShowIndicator = false;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.IsSplitterFixed = true;
      this.splitContainer1.Location = new System.Drawing.Point(16, 81);
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.gcExcludeNames);
      this.splitContainer1.Panel1.Controls.Add(this.cbExcludeNames);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.cbExcludeNamePrefixes);
      this.splitContainer1.Panel2.Controls.Add(this.gcExcludeNamePrefixes);
      this.splitContainer1.Size = new System.Drawing.Size(373, 224);
      this.splitContainer1.SplitterDistance = 183;
      this.splitContainer1.TabIndex = 10;
      // 
      // cbExcludeNamePrefixes
      // 
      this.cbExcludeNamePrefixes.Properties.AutoWidth = true;
      this.cbExcludeNamePrefixes.Location = new System.Drawing.Point(0, 0);
      this.cbExcludeNamePrefixes.Name = "cbExcludeNamePrefixes";
      this.cbExcludeNamePrefixes.Size = new System.Drawing.Size(179, 17);
      this.cbExcludeNamePrefixes.TabIndex = 6;
      this.cbExcludeNamePrefixes.Text = "Exclude following name &prefixes";
      this.cbExcludeNamePrefixes.CheckedChanged += new EventHandler(cbExcludeNamePrefixes_CheckedChanged);
      // 
      // gcExcludeNamePrefixes
      // 
      this.gcExcludeNamePrefixes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.gcExcludeNamePrefixes.Location = new System.Drawing.Point(0, 26);
      this.gcExcludeNamePrefixes.MainView = this.gvExcludeNamePrefixes;
      this.gcExcludeNamePrefixes.Name = "gcExcludeNamePrefixes";
      this.gcExcludeNamePrefixes.Size = new System.Drawing.Size(180, 195);
      this.gcExcludeNamePrefixes.TabIndex = 7;
      this.gcExcludeNamePrefixes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvExcludeNamePrefixes});
      // 
      // gvExcludeNamePrefixes
      // 
      this.gvExcludeNamePrefixes.GridControl = this.gcExcludeNamePrefixes;
      this.gvExcludeNamePrefixes.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gvExcludeNamePrefixes.Name = "gvExcludeNamePrefixes";
      this.gvExcludeNamePrefixes.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvExcludeNamePrefixes.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowColumnMoving = false;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowColumnResizing = false;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowFilter = false;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowGroup = false;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowQuickHideColumns = false;
      this.gvExcludeNamePrefixes.OptionsCustomization.AllowSort = false;
      this.gvExcludeNamePrefixes.OptionsFilter.AllowColumnMRUFilterList = false;
      this.gvExcludeNamePrefixes.OptionsFilter.AllowFilterEditor = false;
      this.gvExcludeNamePrefixes.OptionsFilter.AllowMRUFilterList = false;
      this.gvExcludeNamePrefixes.OptionsMenu.EnableColumnMenu = false;
      this.gvExcludeNamePrefixes.OptionsMenu.EnableFooterMenu = false;
      this.gvExcludeNamePrefixes.OptionsMenu.EnableGroupPanelMenu = false;
      this.gvExcludeNamePrefixes.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
      this.gvExcludeNamePrefixes.OptionsMenu.ShowGroupSortSummaryItems = false;
      this.gvExcludeNamePrefixes.OptionsView.ShowGroupPanel = false;
      this.gvExcludeNamePrefixes.OptionsView.ShowIndicator = false;
      // 
      // lbSettings
      // 
      this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbSettings.Location = new System.Drawing.Point(8, 0);
      this.lbSettings.Name = "lbSettings";
      this.lbSettings.Size = new System.Drawing.Size(46, 13);
      this.lbSettings.TabIndex = 8;
      this.lbSettings.Text = "Settings";
      // 
      // lbSettingsPan
      // 
      this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
      this.lbSettingsPan.TabIndex = 9;
      // 
      // ZalbeLiaAliasOptionsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lbSettings);
      this.Controls.Add(this.lbSettingsPan);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.cbGenerateASClause);
      this.Controls.Add(this.cbGenerateAliasesInUpperCase);
      this.Controls.Add(this.cbEnableAliasGenerator);
      this.Name = "ZalbeLiaAliasOptionsPage";
      this.Size = new System.Drawing.Size(392, 309);
      ((System.ComponentModel.ISupportInitialize)(this.gcExcludeNames)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvExcludeNames)).EndInit();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gcExcludeNamePrefixes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvExcludeNamePrefixes)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Runs after InitializeComponent in the constructor, so these resource texts replace the
    /// literal texts set by the designer.
    /// </summary>
    private void ReloadResources()
    {
      cbEnableAliasGenerator.Text          = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_cbEnableAliasGenerator_Text;
      cbGenerateASClause.Text              = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_cbGenerateASClause_Text;
      cbExcludeNames.Text                  = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_cbExcludeNames_Text;
      cbExcludeNamePrefixes.Text           = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_cbExcludeNamePrefixes_Text;
      lbSettings.Text                      = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_lbSettings_Text;
      cbGenerateAliasesInUpperCase.Text    = ZalbeLiaRes.ZalbeLiaAliasOptionsPage_cbGenerateAliasesInUpperCase_Text;
    }

    public ZalbeLiaAliasOptionsPage(string groupId)
      : this(groupId, false)
    {
    }

    /// <summary>
    /// When forbidAsClauseGeneration is true, only the AS clause check box is hidden; its Checked
    /// value is still loaded from and written back to the group.
    /// </summary>
    public ZalbeLiaAliasOptionsPage(string groupId, bool forbidAsClauseGeneration)
    {
      InitializeComponent();
      ReloadResources();
      this.groupId = groupId;
      cbGenerateASClause.Visible = !forbidAsClauseGeneration;
    }

    /// <summary>
    /// Option keys this page edits, exposed through PageOptions.
    /// </summary>
    private IEnumerable<string> GetOptions()
    {
      List<string> options = new List<string>();
      options.Add("EnableAliasGenerator");
      options.Add("GenerateAliasesInUpperCase");
      options.Add("GenerateASClause");
      options.Add("UseExcludeNamesList");
      options.Add("UseExcludeNamePrefixesList");
      options.Add("ExcludeNames");
      options.Add("ExcludeNamePrefixes");
      return options;
    }


    #region Public Properties

    public override bool IsPageAvailable
    {
      get { return true; }
    }

    public override string NotificationText
    {
      get { return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.DefaultPageNotification); }
    }

    public override string HelpKeyword
    {
      get { return U3FA.OptionsPageKeys.Alias; }
    }

    public override bool CanResetPageDefaults
    {
      get { return true; }
    }

    public override string OptionGroupId
    {
      get 
	  {
		return groupId;
      }
    }
	
    /// <summary>
    /// Built on first read of PageOptions and reused afterwards.
    /// </summary>
    private IEnumerable<string> pageOptions;
    public override IEnumerable<string> PageOptions
    {
      get 
	  {
        if (pageOptions == null)
        {
          pageOptions = this.GetOptions();
        }
        return pageOptions;
      }
    }
    #endregion

    public override void UpdateFromGroup(IOptionGroup group)
    {
      base.UpdateFromGroup(group);
      // The cast throws InvalidCastException if the group is not a ZalbeLiaOptionGroup.
      ZalbeLiaOptionGroup zalbeLiaGroup = (ZalbeLiaOptionGroup)group;

      cbEnableAliasGenerator.Checked = zalbeLiaGroup.EnableAliasGenerator;
      // The handlers ignore their arguments, so they are called with nulls to make the enabled
      // state follow the loaded values.
      cbEnableAliasGenerator_CheckedChanged(null, null);
      cbGenerateAliasesInUpperCase.Checked = zalbeLiaGroup.GenerateAliasesInUpperCase;
      cbGenerateASClause.Checked = zalbeLiaGroup.GenerateASClause;
      cbExcludeNames.Checked = zalbeLiaGroup.UseExcludeNamesList;
      cbExcludeNames_CheckedChanged(null, null);
      cbExcludeNamePrefixes.Checked = zalbeLiaGroup.UseExcludeNamePrefixesList;
      cbExcludeNamePrefixes_CheckedChanged(null, null);
      // FillTable clears columns and rows first, so reloading replaces the lists instead of
      // appending to them.
      FillTable(dtExcludeNames, zalbeLiaGroup.ExcludeNames);
      FillTable(dtExcludeNamePrefixes, zalbeLiaGroup.ExcludeNamePrefixes);

      gcExcludeNames.DataSource = dtExcludeNames;
      gcExcludeNamePrefixes.DataSource = dtExcludeNamePrefixes;

      SetGridOptions(gvExcludeNames);
      SetGridOptions(gvExcludeNamePrefixes);
      // Columns[0] is the grid column built from the table's single column, which gets the
      // delete-button editor.
      SetGridColumn(gvExcludeNames.Columns[0]);
      SetGridColumn(gvExcludeNamePrefixes.Columns[0]);
    }

    public override void LoadToControls()
    {
      // The session opened here is closed by FinishEditGroup in ApplyChanges or DiscardChanges.
      group = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(groupId);
      UpdateFromGroup(group);
    }

    public override void PerformLinkAction(string linkId)
    {
      // A null or empty linkId falls back to the product's default page link.
      if (String.IsNullOrEmpty(linkId))
      {
        linkId = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.SimplePage1Link);
      }
      MiscUtils.OpenLinkNewWindow(linkId);
    }

    private void FillTable(DataTable dataTable, IList<string> names)
    {
      dataTable.Columns.Clear();
      dataTable.Rows.Clear();
      dataTable.Columns.Add(dataTable.TableName);

      foreach (string item in names)
      {
        dataTable.Rows.Add(new object[]{item});
      }
    }

    private void SetGridOptions(GridView gv)
    {
      // Puts the new-item row at the bottom for appending entries; Tab leaves the grid instead of
      // moving between cells.
      gv.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
      gv.OptionsBehavior.FocusLeaveOnTab = true;
      gv.OptionsNavigation.UseTabKey = false;
    }

    private void SetGridColumn(DevExpress.XtraGrid.Columns.GridColumn col)
    {
      col.OptionsColumn.AllowEdit = true;
      col.OptionsColumn.ReadOnly = false;
      RepositoryItemButtonEdit rep = new RepositoryItemButtonEdit();
      // Each entry is limited to 128 characters in the editor, and the editor's delete button runs
      // RemoveItem.
      rep.MaxLength = 128;
      rep.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Delete;
      rep.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(RemoveItem);
      col.ColumnEdit = rep;
    }

    private void RemoveItem(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
    {
      // The names grid is used unless the prefixes grid holds focus. For example, pressing delete
      // on the third prefix row removes row index 2 of dtExcludeNamePrefixes.
      GridView gv = gvExcludeNames;
      DataTable table = dtExcludeNames;
      if (gcExcludeNamePrefixes.ContainsFocus)
      {
        gv = gvExcludeNamePrefixes;
        table = dtExcludeNamePrefixes;
      }
      // Negative handles, such as the new-item row, are not table rows. The handle is used as the
      // table index, which lines up because sorting, grouping and filtering are disabled.
      if (gv.FocusedRowHandle >= 0)
      {

        table.Rows.RemoveAt(gv.FocusedRowHandle);
        gv.CloseEditor();
      }
    }

    public override void ApplyChanges()
    {
		
      base.ApplyChanges();
      group.EnableAliasGenerator = cbEnableAliasGenerator.Checked;
      group.GenerateAliasesInUpperCase = cbGenerateAliasesInUpperCase.Checked;
      group.GenerateASClause = cbGenerateASClause.Checked;
      group.UseExcludeNamesList = cbExcludeNames.Checked;
      group.UseExcludeNamePrefixesList = cbExcludeNamePrefixes.Checked;
	   
      // Commits any cell still being edited, so the last typed value is included when the tables
      // are read.
      CloseEdit();

      // CreateList always returns a new list. row[0].ToString() turns an empty DBNull cell into an
      // empty string.
      List<string> names = null, prefixes = null;
      CreateList(dtExcludeNames, ref names);
      CreateList(dtExcludeNamePrefixes, ref prefixes);
      group.ExcludeNames = names;
      group.ExcludeNamePrefixes = prefixes;

      // Passing true keeps the edited values.
      ServiceManager.Options.FinishEditGroup(groupId, true);
    }

    private void CloseEdit()
    {
      if (gvExcludeNames.IsEditing)
      {
        gvExcludeNames.CloseEditor();
        gcExcludeNames.RefreshDataSource();
      }
      if (gvExcludeNamePrefixes.IsEditing)
      {
        gvExcludeNamePrefixes.CloseEditor();
        gcExcludeNamePrefixes.RefreshDataSource();
      }
    }

    private void CreateList(DataTable table, ref List<string> exludeNames)
    {
      exludeNames = new List<string>();
      foreach (DataRow row in table.Rows)
      {
        exludeNames.Add(row[0].ToString());
      }
    }

    #region Event Handlers
    private void cbEnableAliasGenerator_CheckedChanged(object sender, EventArgs e)
    {
      // Unchecking the main box disables both lists by disabling the whole split container. Their
      // own check boxes keep their states.
      cbGenerateAliasesInUpperCase.Enabled = cbGenerateASClause.Enabled = splitContainer1.Enabled = cbEnableAliasGenerator.Checked;
    }
    
    private void cbExcludeNames_CheckedChanged(object sender, EventArgs e)
    {
      // Only the grid is disabled. Its rows stay in the table and are still saved by ApplyChanges.
      gcExcludeNames.Enabled = cbExcludeNames.Checked;
    }

    private void cbExcludeNamePrefixes_CheckedChanged(object sender, EventArgs e)
    {
      gcExcludeNamePrefixes.Enabled = cbExcludeNamePrefixes.Checked;
    }
    #endregion

    #region Public Methods

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      // Passing false ends the edit session without keeping the edited values.
      ServiceManager.Options.FinishEditGroup(groupId, false);
    }

    #endregion

  }
}
