/*
 * Shows a profiled statement's execution plan as a read-only tree bound to the element's data,
 * with a description pane below it that is hidden whenever it holds no text. Selecting rows fills
 * the pane with the first selected row's description. Tree icons come from the same profiler and
 * server version, so SqlProfiler must be assigned before rows are selected or drawn, and ShowInfo
 * must set ProfilerResult. Selected rows can be copied as tab-separated text, and a right click or
 * the Apps key opens the shared profiler popup menu.
 */
namespace Devart.SytaTor {
  using System;
  using System.Data.SqlClient;
  using System.Drawing;
  using System.Windows.Forms;
  using System.IO;
  using System.Resources;

  using System.Data;
  using Devart.Shell;
  using System.ComponentModel;
  using System.Data.Common;

  using DevExpress.XtraEditors;
  using DevExpress.XtraEditors.Controls;
  using DevExpress.XtraTreeList;
  using DevExpress.XtraTreeList.Columns;
  using DevExpress.XtraTreeList.Nodes;
  using DevExpress.XtraTreeList.Nodes.Operations;
  using DevExpress.XtraTreeList.ViewInfo;

  public class ExecutionPlanControl : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser {
    protected TreeList treeList;
    private MemoEdit edDescription;
    private SplitContainerControl splitter;
    private System.ComponentModel.IContainer components;
    private string optionGroupId;
    protected SqlProfiler sqlProfiler;
    /// <summary>
    /// InitializeComponent must run first because it creates the controls used next; the final call
    /// hides the description pane, since the designer leaves it empty.
    /// </summary>
    public ExecutionPlanControl(string optionGroupId) {
      this.optionGroupId = optionGroupId;
      InitializeComponent();
      edDescription.Font = VisualStyleConstants.FontUI;
      InitializeTreeList();
      UpdateDescriptionVisibility();
    }

    protected override string OptionGroupId {
      get { return optionGroupId; }
    }

    /// <summary>
    /// Rows become a hierarchy by linking each row's ParentField value to another row's KeyField
    /// value.
    /// </summary>
    protected virtual void InitializeTreeList() {
      treeList.SelectImageList = ServiceManager.Images.ImageList;
      treeList.KeyFieldName = "KeyField";
      treeList.ParentFieldName = "ParentField";
      treeList.TreeLineStyle = LineStyle.Percent50;
    }

    internal SqlProfiler SqlProfiler {
      get { return sqlProfiler; }
      set { sqlProfiler = value; }
    }

    #region ProfilerResultBaseControl - Members

    public bool CanShowDescription() {
      return true;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    #endregion

    #region IProfilerElementView - Members

    #region IEditActions Members

    public bool CanSelectAll {
      get { return treeList.Nodes.Count > 0; }
    }

    public bool CanPrint {
      get { return true; }
    }

    public void Print() {
      Print(treeList);
    }

    /// <summary>
    /// The nodes iterator collects every node at every depth, including collapsed children, not
    /// just the top-level Nodes collection.
    /// </summary>
    public void SelectAll() {
      TreeListOperationAccumulateNodes op = new TreeListOperationAccumulateNodes();
      treeList.NodesIterator.DoOperation(op);

      if (op.Nodes.Count > 0)
        treeList.Selection.Set(op.Nodes);
    }

    #endregion

    public virtual void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText) {
      ProfilerResult = profilerResult;
      HeaderText = headerText;

      // Passing the same data object again only updates the result and header, leaving columns,
      // expansion and widths untouched.
      if (treeList.DataSource == element.Data)
        return;

      treeList.DataSource = element.Data;

      // Columns are rebuilt only for a DataTable source; any other source keeps the existing
      // columns.
      if (element.Data is DataTable) {
        treeList.PopulateColumns();

        foreach (TreeListColumn column in treeList.Columns) {
          column.OptionsColumn.AllowSort = false;
          column.OptionsColumn.AllowMove = false;
        }
      }

      treeList.ExpandAll();
      treeList.BestFitColumns();
    }

    public virtual void OnDeactivate() {
    }

    public bool CanCopy {
      // && binds tighter than ||, so copying is allowed when the focused tree has a selection, or
      // when the focused description has selected text.
      get { return treeList.Selection.Count > 0 && treeList.Focused || !string.IsNullOrEmpty(edDescription.SelectedText) && edDescription.Focused; }
    }

    public bool CanCut {
      get { return false; }
    }

    public bool CanPaste {
      get { return false; }
    }

    public void Copy() {
      Clipboard.SetText(GetSelection());
    }

    public void Cut() {
    }

    public void Paste() {
    }

    #endregion

    private void UpdateDescriptionVisibility() {
      // Any text shows both panels; empty text leaves only the tree.
      splitter.PanelVisibility = string.IsNullOrEmpty(edDescription.Text) ? SplitPanelVisibility.Panel1 : SplitPanelVisibility.Both;
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.treeList = new DevExpress.XtraTreeList.TreeList();
      this.splitter = new DevExpress.XtraEditors.SplitContainerControl();
      this.edDescription = new DevExpress.XtraEditors.MemoEdit();
      ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitter)).BeginInit();
      this.splitter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edDescription)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDescription.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // treeList
      // 
      this.treeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeList.Location = new System.Drawing.Point(0, 0);
      this.treeList.Name = "treeList";
      this.treeList.OptionsBehavior.Editable = false;
      this.treeList.OptionsBehavior.KeepSelectedOnClick = false;
      this.treeList.OptionsMenu.EnableColumnMenu = false;
      this.treeList.OptionsSelection.MultiSelect = true;
      this.treeList.OptionsView.AutoWidth = false;
      this.treeList.OptionsView.ShowIndicator = false;
      this.treeList.Size = new System.Drawing.Size(523, 243);
      this.treeList.TabIndex = 0;
      this.treeList.GetSelectImage += new DevExpress.XtraTreeList.GetSelectImageEventHandler(this.xtraTreeList_GetSelectImage);
      this.treeList.SelectionChanged += new System.EventHandler(this.treeList_SelectionChanged);
      this.treeList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.xtraTreeList_KeyUp);
      this.treeList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.xtraTreeList_MouseUp);
      // 
      // splitter
      // 
      this.splitter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitter.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
      this.splitter.Horizontal = false;
      this.splitter.Location = new System.Drawing.Point(0, 0);
      this.splitter.Name = "splitter";
      this.splitter.Panel1.Controls.Add(this.treeList);
      this.splitter.Panel2.Controls.Add(this.edDescription);
      this.splitter.Size = new System.Drawing.Size(523, 308);
      this.splitter.SplitterPosition = 60;
      this.splitter.TabIndex = 0;
      // 
      // edDescription
      // 
      this.edDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edDescription.EditValue = "";
      this.edDescription.Location = new System.Drawing.Point(0, 0);
      this.edDescription.Name = "edDescription";
      this.edDescription.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.edDescription.Properties.ReadOnly = true;
      this.edDescription.Size = new System.Drawing.Size(523, 60);
      this.edDescription.TabIndex = 0;
      this.edDescription.UseOptimizedRendering = true;
      this.edDescription.TextChanged += new System.EventHandler(this.edDescription_TextChanged);
      // 
      // ExecutionPlanControl
      // 
      this.Controls.Add(this.splitter);
      this.Name = "ExecutionPlanControl";
      this.Size = new System.Drawing.Size(523, 308);
      ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitter)).EndInit();
      this.splitter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.edDescription.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDescription)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Reads the server version from ProfilerResult, so it depends on both ShowInfo and the
    /// SqlProfiler property having been set.
    /// </summary>
    protected virtual string GetEntityDescription(object entity) {
      return SqlProfiler.GenerateItemPlanDescription(ProfilerResult.ServerVersionNumber, entity);
    }

    protected virtual int GetEntityImageIndex(object entity) {
      return SqlProfiler.GetItemPlanImageIndex(entity);
    }

    /// <summary>
    /// Focused description text takes priority; otherwise rows are joined by NewLine and cells by
    /// tabs, in selection and column order. For example, two rows over columns A and B give
    /// "a1\ta2" NewLine "b1\tb2", and an empty selection gives an empty string.
    /// </summary>
    private string GetSelection() {
      if (edDescription.Focused)
        return edDescription.SelectedText;

      using (StringWriter wr = new StringWriter()) {

        bool firstRow = true;

        foreach (TreeListNode node in treeList.Selection) {
          if (firstRow)
            firstRow = false;
          else
            wr.Write(Environment.NewLine);

          bool firstCol = true;

          foreach (TreeListColumn col in treeList.Columns) {
            if (firstCol)
              firstCol = false;
            else
              wr.Write('\t');

            wr.Write(node.GetDisplayText(col));
          }
        }

        return wr.GetStringBuilder().ToString();
      }
    }

    private void treeList_SelectionChanged(object sender, System.EventArgs e) {
      // Only the first selected node is described; clearing the text raises TextChanged, which
      // collapses the pane.
      edDescription.Text = treeList.Selection.Count > 0 ? GetEntityDescription(treeList.GetDataRecordByNode(treeList.Selection[0])) : (edDescription.Text = string.Empty);
    }

    private void edDescription_TextChanged(object sender, System.EventArgs e) {
      UpdateDescriptionVisibility();
    }

    private void xtraTreeList_MouseUp(object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Right) {
        this.Focus();
        ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, null);
      }
    }

    private void xtraTreeList_GetSelectImage(object sender, GetSelectImageEventArgs e) {
      e.NodeImageIndex = GetEntityImageIndex(treeList.GetDataRecordByNode(e.Node));
    }

    private void xtraTreeList_KeyUp(object sender, KeyEventArgs e) {
      // The Apps key opens the same menu at the bottom-left corner of the focused cell, converted
      // to screen coordinates; both a focused node and a focused column are needed to find that
      // cell.
      if (e.KeyCode == Keys.Apps && treeList.FocusedNode != null && treeList.FocusedColumn != null) {
        Rectangle rect = treeList.ViewInfo.RowsInfo[treeList.FocusedNode].Cells[treeList.FocusedColumn.AbsoluteIndex].Bounds;
        Point point = new Point(rect.Left, rect.Bottom);
        ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", treeList.PointToScreen(point), null);
      }
    }
  }
}
