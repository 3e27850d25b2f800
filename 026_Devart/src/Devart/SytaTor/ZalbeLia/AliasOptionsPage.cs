/*
 * Edits one option group for alias generation: three check boxes plus a grid of condition and
 * action rules, bound through a BindingSource to a working list. LoadToControls starts an edit of
 * the group named by groupId and fills the controls through UpdateFromGroup. ApplyChanges writes
 * the controls and the non-empty rules back and finishes the edit with commit, while
 * DiscardChanges finishes it without commit, so one of them should follow each load. Empty cells
 * are recorded as errors in a nested collection keyed by column handle and row handle. Cell
 * drawing, tooltips, focusing and live edits all read that collection, and every move, removal or
 * delete clears it because row handles then shift.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.ZalbeLia
{
  public class AliasOptionsPage : BaseOptionsControl
  {
    public AliasOptionsPage(string groupId)
      : this(groupId, false)
    {
    }

    /// <summary>
    /// The order matters: InitializeComponent must create the controls before the resource
    /// captions, grid columns and images are set on them. With forbidAsClauseGeneration the
    /// AS-clause check box is only hidden; its value is still loaded and saved.
    /// </summary>
    public AliasOptionsPage(string groupId, bool forbidAsClauseGeneration)
    {
      InitializeComponent();
      InitializeResourceStrings();
      InitControls();

      barManager.Images = ServiceManager.Images.ImageList;
      miEdit.ImageIndex = ServiceManager.Images.GetImageIndex(20);
      btMoveUp.ImageList = ServiceManager.Images.ImageList;
      miMoveUp.ImageIndex =
        btMoveUp.ImageIndex = ServiceManager.Images.GetImageIndex(67);
      btMoveDown.ImageList = ServiceManager.Images.ImageList;
      miMoveDown.ImageIndex =
        btMoveDown.ImageIndex = ServiceManager.Images.GetImageIndex(66);
      btRemove.ImageList = ServiceManager.Images.ImageList;
      miRemove.ImageIndex =
        btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(9);

      this.groupId = groupId;
      cbGenerateASClause.Visible = !forbidAsClauseGeneration;
      lbAliasCaption.Visible = lbConditions.Visible = true;
    }

    /// <summary>
    /// Walks every visible cell of every data row and records an error for each null or empty
    /// value. A non-string cell value becomes null through the as cast and so also counts as empty.
    /// The base check runs only when no cell error was found, because of the short-circuit. For
    /// example, two rules where row 1 has no action give one entry, focus moves to that cell, and
    /// the result is false.
    /// </summary>
    public override bool ValidateControls()
    {
      errorProvider.ClearCells();
      for (int i = 0; i < gvAliases.RowCount; i++)
      {
        int rowHandle = gvAliases.GetVisibleRowHandle(i);
        if (!gvAliases.IsDataRow(rowHandle))
        {
          continue;
        }

        for (int j = 0; j < gvAliases.VisibleColumns.Count; j++)
        {
          GridColumn column = gvAliases.VisibleColumns[j];
          string value = gvAliases.GetRowCellValue(rowHandle, column) as string;
          string error = GetError(column.FieldName, value);
          if (!string.IsNullOrEmpty(error))
          {
            errorProvider.SetCellValue(column.ColumnHandle, rowHandle, error);
          }
        }
      }
      SetFocusControl();
      return errorProvider.GetCount() == 0 && base.ValidateControls();
    }

    /// <summary>
    /// Returns the empty-cell message for a null or empty string and null otherwise. The cast means
    /// value must be a string or null.
    /// </summary>
    private string GetError(string fieldName, object value)
    {
      string error = null;
      if (string.IsNullOrEmpty((string) value))
      {
        error = ZalbeLiaSR.AliasCellValueEmpty;
      }
      return error;
    }

    /// <summary>
    /// The collection keeps insertion order, so First is the earliest cell recorded, which is row
    /// by row in ValidateControls. If its column is no longer visible, only the grid gets selected.
    /// </summary>
    private void SetFocusControl()
    {
      if (errorProvider.GetCount() > 0)
      {
        AliasCell item = errorProvider.First();
        gcAliases.Select();
        foreach (GridColumn column in gvAliases.VisibleColumns)
        {
          if (column.ColumnHandle == item.Column)
          {
            gvAliases.FocusedColumn = column;
            gvAliases.FocusedRowHandle = item.GetRowHandle();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Sorting and filtering are turned off because Move and remove_Click treat a row handle as the
    /// index into aliasActions, which holds only while display order matches list order. The action
    /// combo box lists a single entry, the no-alias text.
    /// </summary>
    private void InitControls()
    {
      colCondition = gvAliases.Columns.AddVisible("Condition", ZalbeLiaRes.AliasOptionsPage_gvAliases_ConditionColumn);
      colCondition.OptionsColumn.AllowSort = DefaultBoolean.False;
      colCondition.OptionsFilter.AllowFilter = false;

      colAction = gvAliases.Columns.AddVisible("Action", ZalbeLiaRes.AliasOptionsPage_gvAliases_ActionColumn);
      colAction.OptionsColumn.AllowSort = DefaultBoolean.False;
      RepositoryItemComboBox cbAction = new RepositoryItemComboBox();
      cbAction.Items.Add(ZalbeLiaRes.AliasOptionsPage_noAlias);
      colAction.ColumnEdit = cbAction;
      colAction.OptionsFilter.AllowFilter = false;
    }

    /// <summary>
    /// Treats a handle with no AliasAction behind it the same as a rule whose Empty flag is set.
    /// </summary>
    private bool IsRowIsEmpty(int rowHandle)
    {
      AliasAction row = gvAliases.GetRow(rowHandle) as AliasAction;
      return row == null || row.Empty;
    }

    /// <summary>
    /// Lists the four option names that ApplyChanges writes back.
    /// </summary>
    private IEnumerable<string> CalcPageOptions()
    {
      return new List<string> {
                 "EnableAliasGenerator",
                 "GenerateAliasesInUpperCase",
                 "GenerateASClause",
                 "AliasMap"
      };
    }

    public override bool IsPageAvailable
    {
      get { return true; }
    }

    public override string NotificationText
    {
      get
      {
        return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.FreeForStudents);
      }
    }

    public override string HelpKeyword
    {
      get
      {
        return ZalbeLiaHelpTopics.ZalbeLiaOptionKeys.AliasOptionsKey;
      }
    }

    public override bool CanResetPageDefaults
    {
      get { return true; }
    }

    public override string OptionGroupId
    {
      get { return groupId; }
    }

    /// <summary>
    /// Builds the list on first access and caches it in pageOptions.
    /// </summary>
    public override IEnumerable<string> PageOptions
    {
      get
      {
        if (pageOptions == null)
        {
          pageOptions = CalcPageOptions();
        }
        return pageOptions;
      }
    }

    /// <summary>
    /// The cast throws if the group is of another type. The new List copies only references, so the
    /// grid reorders a separate list while cell edits change the same AliasAction objects that the
    /// group holds.
    /// </summary>
    public override void UpdateFromGroup(IOptionGroup group)
    {
      base.UpdateFromGroup(group);
      ZalbeLiaOptionGroup ZalbeLiaGroup = (ZalbeLiaOptionGroup) group;

      cbEnableAliasGenerator.Checked = ZalbeLiaGroup.EnableAliasGenerator;
      cbGenerateAliasesInUpperCase.Checked = ZalbeLiaGroup.GenerateAliasesInUpperCase;
      cbGenerateASClause.Checked = ZalbeLiaGroup.GenerateASClause;
      aliasActions = new List<AliasAction>(ZalbeLiaGroup.AliasMap.Actions);
      bindingSource.DataSource = aliasActions;
    }

    /// <summary>
    /// Keeps the group returned by StartEditGroup in the group field. ApplyChanges writes into that
    /// object, so it must run after this.
    /// </summary>
    public override void LoadToControls()
    {
      group = (ZalbeLiaOptionGroup) ServiceManager.Options.StartEditGroup(groupId);
      UpdateFromGroup(group);
    }

    /// <summary>
    /// A null or empty link id falls back to the product home site string.
    /// </summary>
    public override void PerformLinkAction(string linkId)
    {
      if (string.IsNullOrEmpty(linkId))
      {
        linkId = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.HomeSite);
      }
      MiscUtils.OpenLinkNewWindow(linkId);
    }

    /// <summary>
    /// Replaces the whole rule list rather than merging, so removed, reordered and emptied rules
    /// all take effect, then commits the edit.
    /// </summary>
    public override void ApplyChanges()
    {
      base.ApplyChanges();

      group.EnableAliasGenerator = cbEnableAliasGenerator.Checked;
      group.GenerateAliasesInUpperCase = cbGenerateAliasesInUpperCase.Checked;
      group.GenerateASClause = cbGenerateASClause.Checked;
      group.AliasMap.Actions.Clear();
      group.AliasMap.Actions.AddRange(GetNotEmptyAliasActions());

      ServiceManager.Options.FinishEditGroup(groupId, true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();

      ServiceManager.Options.FinishEditGroup(groupId, false);
    }

    /// <summary>
    /// Drops rules marked Empty and blanks the Alias of any NoAlias rule in place. For example, a
    /// NoAlias rule with alias "t" is saved with an empty alias.
    /// </summary>
    private List<AliasAction> GetNotEmptyAliasActions()
    {
      List<AliasAction> result = new List<AliasAction>();
      foreach (AliasAction action in aliasActions)
      {
        if (action.Empty)
        {
          continue;
        }
        if (action.Type == AliasActionType.NoAlias)
        {
          action.Alias = string.Empty;
        }
        result.Add(action);
      }
      return result;
    }

    /// <summary>
    /// The ref parameter is needed because names is replaced with a new list. The list is filled
    /// with the first column of every table row as text.
    /// </summary>
    private void LoadNames(DataTable table, ref List<string> names)
    {
      names = new List<string>();
      foreach (DataRow row in table.Rows)
      {
        names.Add(row[0].ToString());
      }
    }

    /// <summary>
    /// Both the source and the target must lie below RowCount - 1, and the new item row can never
    /// move. For example, with RowCount 4 and focus on row 2, moving down targets 3 and 3 &lt; 3
    /// fails, while moving up from row 0 targets -1 and fails.
    /// </summary>
    private bool CanMove(int rowHandle, int targetListIndex)
    {
      return rowHandle < gvAliases.RowCount - 1 &&
             targetListIndex >= 0 &&
             targetListIndex < gvAliases.RowCount - 1 &&
             !gvAliases.IsNewItemRow(rowHandle);
    }

    /// <summary>
    /// Swaps the two list entries and does not shift the rows between them. Stored errors are
    /// cleared because their row handles would now point at the swapped rows. Focus is set to
    /// targetListIndex, which assumes row handles equal list indices.
    /// </summary>
    private void Move(int rowHandle, int targetListIndex)
    {
      if (!CanMove(rowHandle, targetListIndex))
      {
        return;
      }

      AliasAction action = (AliasAction)gvAliases.GetRow(rowHandle);
      int listIndex = aliasActions.IndexOf(action);
      AliasAction tempAction = aliasActions[listIndex];
      aliasActions[listIndex] = aliasActions[targetListIndex];
      aliasActions[targetListIndex] = tempAction;

      errorProvider.ClearCells();
      gvAliases.RefreshData();
      gvAliases.FocusedRowHandle = targetListIndex;
    }

    /// <summary>
    /// Remove is enabled only for a handle inside the list bounds. Move up and move down ask
    /// CanMove with the data-source index minus or plus one, so the buttons match what Move will
    /// accept.
    /// </summary>
    private void gvAliases_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      miRemove.Enabled = btRemove.Enabled = e.FocusedRowHandle >= 0 &&
                                            e.FocusedRowHandle < aliasActions.Count;
      miMoveUp.Enabled = btMoveUp.Enabled =
        CanMove(e.FocusedRowHandle, gvAliases.GetDataSourceRowIndex(e.FocusedRowHandle) - 1);
      miMoveDown.Enabled = btMoveDown.Enabled =
        CanMove(e.FocusedRowHandle, gvAliases.GetDataSourceRowIndex(e.FocusedRowHandle) + 1);
    }

    /// <summary>
    /// Swaps the help caption and samples between alias text for the action column and condition
    /// text for any other column.
    /// </summary>
    private void gvAliases_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
    {
      lbAliasCaption.Text = e.FocusedColumn != colAction ? ZalbeLiaRes.AliasOptionsPage_lbMaskCaption_Condition : ZalbeLiaRes.AliasOptionsPage_lbMaskCaption_Alias;
      lbConditions.Text = e.FocusedColumn != colAction ? ZalbeLiaRes.AliasOptionsPage_lbMaskSamples_Condition : ZalbeLiaRes.AliasOptionsPage_lbMaskSamples_Alias;
    }

    private void gvAliases_HiddenEditor(object sender, EventArgs e)
    {
      int rowHandle = gvAliases.FocusedRowHandle;
      if (gvAliases.FocusedRowHandle == gvAliases.RowCount - 1 && !IsRowIsEmpty(gvAliases.RowCount - 1))
      {
        gvAliases.FocusedRowHandle = rowHandle;
      }
    }

    /// <summary>
    /// Re-checks only cells that already carry an error. A fresh empty cell is not flagged until
    /// ValidateControls runs. The error is removed once the cell is filled and updated otherwise.
    /// </summary>
    private void gvAliases_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      if (errorProvider.GetCellValue(e.Column.ColumnHandle, e.RowHandle) == null)
      {
        return;
      }
      string error = GetError(e.Column.FieldName, e.Value);
      if (string.IsNullOrEmpty(error))
      {
        errorProvider.RemoveCell(e.Column.ColumnHandle, e.RowHandle);
      }
      else
      {
        errorProvider.SetCellValue(e.Column.ColumnHandle, e.RowHandle, error);
      }
    }

    /// <summary>
    /// Edit is enabled only when the focused cell can open an editor. The click point is converted
    /// from grid to screen coordinates for the menu.
    /// </summary>
    private void gvAliases_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
    {
      miEdit.Enabled = gvAliases.CanShowEditor;
      popupMenu.ShowPopup(barManager, gcAliases.PointToScreen(e.Point));
    }

    /// <summary>
    /// Rows with negative handles and cells without error text keep default drawing. Otherwise the
    /// cell background is filled, the error icon is placed 5 pixels from the left and centred
    /// vertically, and the text is drawn after it. For example, a 20 pixel cell with a 16 pixel
    /// icon puts the icon 2 pixels down, and the text width is the cell width minus the icon width
    /// minus 10.
    /// </summary>
    private void gvAliases_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
      GridCellInfo cellInfo = (GridCellInfo) e.Cell;
      if (cellInfo.RowHandle < 0)
      {
        return;
      }

      if (string.IsNullOrEmpty(errorProvider.GetCellValue(cellInfo.Column.ColumnHandle, cellInfo.RowHandle)))
      {
        return;
      }

      e.Handled = true;
      e.Appearance.FillRectangle(e.Cache, e.Bounds);
      Rectangle bounds = new Rectangle(e.Bounds.Left + 5, e.Bounds.Top + (e.Bounds.Height - BaseEdit.DefaultErrorIcon.Height) / 2, BaseEdit.DefaultErrorIcon.Width, BaseEdit.DefaultErrorIcon.Height);
      e.Graphics.DrawImage(BaseEdit.DefaultErrorIcon, bounds);

      Rectangle newBounds = new Rectangle(bounds.Right + 5, e.Bounds.Top, e.Bounds.Width - bounds.Width - 10, e.Bounds.Height);
      e.Appearance.DrawString(e.Cache, cellInfo.CellValue == null ? string.Empty : cellInfo.CellValue.ToString(), newBounds);
    }

    /// <summary>
    /// Supplies a tooltip only when the mouse is over the error area of a data row. The text comes
    /// from the stored error for the hovered cell, and the key joins the hit-test name with the
    /// focused row handle.
    /// </summary>
    private void gvAliases_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      if (e.SelectedControl != gcAliases)
        return;

      ToolTipControlInfo res = null;
      GridView grid = gcAliases.GetViewAt(e.ControlMousePosition) as GridView;
      if (grid == null)
        return;

      GridHitInfo hitrowColumn = grid.CalcHitInfo(e.ControlMousePosition);
      if ((hitrowColumn.RowHandle >= 0) && hitrowColumn.HitTest == GridHitTest.EditorError)
      {
        string key = hitrowColumn.HitTest.ToString() + grid.FocusedRowHandle.ToString();
        string error = errorProvider.GetCellValue(hitrowColumn.Column.ColumnHandle, hitrowColumn.RowHandle);
        res = new ToolTipControlInfo(key, error);
      }
      if (res != null)
        e.Info = res;
    }

    /// <summary>
    /// Delete while no editor is open removes the first selected row unless it is the last grid
    /// row. Errors are cleared first because row handles shift after the delete.
    /// </summary>
    private void gcAliases_ProcessGridKey(object sender, KeyEventArgs e)
    {
      if (gvAliases.IsEditing || e.KeyCode != Keys.Delete)
        return;

      if (gvAliases.SelectedRowsCount > 0)
      {
        int rowHandle = gvAliases.GetSelectedRows()[0];
        if (rowHandle != gvAliases.RowCount - 1)
        {
          errorProvider.ClearCells();
          gvAliases.DeleteRow(rowHandle);
        }
      }
    }

    /// <summary>
    /// Targets the row one below in data-source order. Move checks the bounds.
    /// </summary>
    private void move_Down_Click(object sender, EventArgs e)
    {
      Move(gvAliases.FocusedRowHandle, gvAliases.GetFocusedDataSourceRowIndex() + 1);
    }

    private void move_Up_Click(object sender, EventArgs e)
    {
      Move(gvAliases.FocusedRowHandle, gvAliases.GetFocusedDataSourceRowIndex() - 1);
    }

    /// <summary>
    /// Removes by focused handle, relying on the handle equalling the list index. The focus handler
    /// is called directly so the button states reflect the shorter list even when the focused
    /// handle stays the same.
    /// </summary>
    private void remove_Click(object sender, EventArgs e)
    {
      aliasActions.RemoveAt(gvAliases.FocusedRowHandle);
      errorProvider.ClearCells();
      gvAliases.RefreshData();
      gvAliases_FocusedRowChanged(sender, new FocusedRowChangedEventArgs(0, gvAliases.FocusedRowHandle));
    }

    private void edit_Click(object sender, ItemClickEventArgs e)
    {
      gvAliases.ShowEditor();
    }

    /// <summary>
    /// Holds one error record: the grid column handle, the row handle and the message. The
    /// two-argument constructor leaves the message null.
    /// </summary>
    class AliasCell
    {
      public AliasCell(int column, int rowHandle)
      {
        Column = column;
        SetRowHandle(rowHandle);
      }

      public AliasCell(int column, int rowHandle, string value)
      {
        Column = column;
        SetRowHandle(rowHandle);
        SetValue(value);
      }

      public int Column { get; private set; }

      public int GetRowHandle()
      {
        return rowHandle;
      }

      private void SetRowHandle(int value)
      {
        rowHandle = value;
      }

      public string GetValue()
      {
        return value;
      }

      public void SetValue(string value)
      {
        this.value = value;
      }

      private int rowHandle;
      private string value;
    }

    /// <summary>
    /// SetCellValue updates an existing entry for a column and row pair before it appends, which
    /// keeps at most one entry per cell. The stored row handles are not adjusted when rows move,
    /// which is why callers clear the collection.
    /// </summary>
    class AliasCellCollection : IEnumerable<AliasCell>
    {
      #region public

      /// <summary>
      /// Returns null when the cell has no entry.
      /// </summary>
      public string GetCellValue(int column, int rowHandle)
      {
        AliasCell error = FindCell(column, rowHandle);
        return error == null ? null : error.GetValue();
      }

      public void SetCellValue(int column, int rowHandle, string value)
      {
        AliasCell error = FindCell(column, rowHandle);
        if (error == null)
        {
          list.Add(new AliasCell(column, rowHandle, value));
        }
        else
        {
          error.SetValue(value);
        }
      }

      public int GetCount()
      {
        return list.Count;
      }

      #endregion

      #region private

      private AliasCell FindCell(int column, int rowHandle)
      {
        return list.Find(cell => Check(cell, column, rowHandle));
      }

      private bool Check(AliasCell cell, int column, int rowHandle)
      {
        return cell.Column == column && cell.GetRowHandle() == rowHandle;
      }

      #endregion

      #region interfaces

      public void ClearCells()
      {
        list.Clear();
      }

      /// <summary>
      /// Removes every entry for that cell, which is at most one given how SetCellValue adds them.
      /// </summary>
      public void RemoveCell(int column, int rowHandle)
      {
        list.RemoveAll(delegate(AliasCell cell) { return Check(cell, column, rowHandle); });
      }

      public IEnumerator<AliasCell> GetEnumerator()
      {
        return list.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return list.GetEnumerator();
      }
      #endregion

      private List<AliasCell> list = new List<AliasCell>();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code (Protected)

    private void InitializeComponent()
    {
      this.ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
      this.cbEnableAliasGenerator = new DevExpress.XtraEditors.CheckEdit();
      this.cbGenerateAliasesInUpperCase = new DevExpress.XtraEditors.CheckEdit();
      this.cbGenerateASClause = new DevExpress.XtraEditors.CheckEdit();
      this.gcAliases = new Devart.Shell.Controls.CustomGridControl();
      this.gvAliases = new Devart.Shell.Controls.CustomGridView();
      this.bindingSource = new System.Windows.Forms.BindingSource();
      this.lbConditions = new DevExpress.XtraEditors.LabelControl();
      this.lbAliasCaption = new DevExpress.XtraEditors.LabelControl();
      this.btMoveDown = new DevExpress.XtraEditors.SimpleButton();
      this.btMoveUp = new DevExpress.XtraEditors.SimpleButton();
      this.spButtons = new System.Windows.Forms.FlowLayoutPanel();
      this.btRemove = new DevExpress.XtraEditors.SimpleButton();
      this.components = new System.ComponentModel.Container();
      this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.miRemove = new DevExpress.XtraBars.BarButtonItem();
      this.miEdit = new DevExpress.XtraBars.BarButtonItem();
      this.miMoveDown = new DevExpress.XtraBars.BarButtonItem();
      this.miMoveUp = new DevExpress.XtraBars.BarButtonItem();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 45F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.cbEnableAliasGenerator, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.cbGenerateAliasesInUpperCase, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.cbGenerateASClause, 0, 3);
      this.tableLayoutPanel.Controls.Add(this.spButtons, 1, 4);
      this.tableLayoutPanel.Controls.Add(this.gcAliases, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.lbAliasCaption, 0, 5);
      this.tableLayoutPanel.Controls.Add(this.lbConditions, 0, 6);
      this.tableLayoutPanel.TabIndex = 0;
      // 
      // spButtons
      // 
      this.spButtons.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
      this.spButtons.Name = "spButtons";
      this.spButtons.Width = 30;
      this.spButtons.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.spButtons.Controls.Add(this.btMoveUp);
      this.spButtons.Controls.Add(this.btMoveDown);
      this.spButtons.Controls.Add(this.btRemove);
      // 
      // btRemove
      // 
      this.btRemove.Width = 23;
      this.btRemove.Enabled = false;
      this.btRemove.ToolTip = "Delete rule";
      this.btRemove.Name = "btRemove";
      this.btRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.btRemove.Click += new System.EventHandler(this.remove_Click);
      // 
      // btMoveUp
      // 
      this.btMoveUp.Width = 23;
      this.btMoveUp.Enabled = false;
      this.btMoveUp.ToolTip = "Move rule up";
      this.btMoveUp.Name = "btMoveUp";
      this.btMoveUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.btMoveUp.Click += new System.EventHandler(this.move_Up_Click);
      // 
      // btMoveDown
      // 
      this.btMoveDown.Width = 23;
      this.btMoveDown.Enabled = false;
      this.btMoveDown.ToolTip = "Move rule down";
      this.btMoveDown.Name = "btMoveDown";
      this.btMoveDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.btMoveDown.Click += new System.EventHandler(this.move_Down_Click);
      // 
      // ohGeneralSettings
      // 
      this.tableLayoutPanel.SetColumnSpan(this.ohGeneralSettings, 2);
      this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.ohGeneralSettings.LineVisible = true;
      this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
      this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(2, 0, 0, 4);
      this.ohGeneralSettings.Name = "ohGeneralSettings";
      this.ohGeneralSettings.TabIndex = 1;
      this.ohGeneralSettings.Text = "Settings";
      // 
      // cbEnableAliasGenerator
      // 
      this.cbEnableAliasGenerator.Margin = new System.Windows.Forms.Padding(8, 2, 0, 4);
      this.cbEnableAliasGenerator.Name = "cbEnableAliasGenerator";
      this.cbEnableAliasGenerator.Properties.AutoWidth = true;
      this.cbEnableAliasGenerator.TabIndex = 2;
      this.cbEnableAliasGenerator.Properties.Caption = "&Generate alias on commit";
      // 
      // cbGenerateAliasesInUpperCase
      // 
      this.cbGenerateAliasesInUpperCase.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
      this.cbGenerateAliasesInUpperCase.Name = "cbGenerateAliasesInUpperCase";
      this.cbGenerateAliasesInUpperCase.Properties.AutoWidth = true;
      this.cbGenerateAliasesInUpperCase.TabIndex = 3;
      this.cbGenerateAliasesInUpperCase.Properties.Caption = "Generate aliases in UPPER &case";
      // 
      // cbGenerateASClause
      // 
      this.cbGenerateASClause.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
      this.cbGenerateASClause.Name = "cbGenerateASClause";
      this.cbGenerateASClause.Properties.AutoWidth = true;
      this.cbGenerateASClause.TabIndex = 4;
      this.cbGenerateASClause.Properties.Caption = "Automatically generate &AS clause";
      // 
      // gcAliases
      // 
      this.gcAliases.Name = "gcAliases";
      this.gcAliases.Margin = new System.Windows.Forms.Padding(10, 6, 0, 0);
      this.gcAliases.Width = 424;
      this.gcAliases.MaximumSize = new Size(424, 200);
      this.gcAliases.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gcAliases.DataSource = this.bindingSource;
      this.gcAliases.MainView = this.gvAliases;
      this.gcAliases.ToolTipController = new DevExpress.Utils.ToolTipController(this.components);
      this.gcAliases.ToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.gvAliases_GetActiveObjectInfo);
      this.gcAliases.ProcessGridKey += new System.Windows.Forms.KeyEventHandler(this.gcAliases_ProcessGridKey);
      // 
      // barManager
      // 
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                                                                         this.miEdit,
                                                                         this.miRemove,
                                                                         this.miMoveUp,
                                                                         this.miMoveDown});
      // 
      // popupMenu
      // 
      this.popupMenu.Name = "popupMenu";
      this.popupMenu.ItemLinks.AddRange(new DevExpress.XtraBars.BarItem[] {
                                                                              this.miEdit,
                                                                              this.miRemove,
                                                                              this.miMoveUp,
                                                                              this.miMoveDown});
      // 
      // miEdit
      // 
      this.miEdit.Name = "miEdit";
      this.miEdit.Caption = "Edit";
      this.miEdit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.edit_Click);
      // 
      // miRemove
      // 
      this.miRemove.Name = "miDelete";
      this.miRemove.Caption = "&Delete";
      this.miRemove.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.remove_Click);
      // 
      // miMoveUp
      // 
      this.miMoveUp.Name = "miMoveUp";
      this.miMoveUp.Caption = "Move &Up";
      this.miMoveUp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.move_Up_Click);
      // 
      // miMoveDown
      // 
      this.miMoveDown.Name = "miMoveDown";
      this.miMoveDown.Caption = "Move &Down";
      this.miMoveDown.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.move_Down_Click);
      // 
      // gvAliases
      // 
      gvAliases.AllowEditorNullInput = false;
      gvAliases.OptionsNavigation.UseTabKey = true;
      gvAliases.OptionsMenu.EnableColumnMenu = false;
      gvAliases.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
      gvAliases.OptionsView.ShowGroupPanel = false;
      gvAliases.OptionsView.ShowIndicator = false;
      gvAliases.OptionsSelection.EnableAppearanceFocusedCell = false;
      gvAliases.OptionsSelection.EnableAppearanceFocusedRow = true;
      gvAliases.OptionsSelection.MultiSelect = false;
      gvAliases.OptionsView.ShowVerticalLines = DefaultBoolean.False;
      gvAliases.OptionsBehavior.EditorShowMode = EditorShowMode.Click;

      gvAliases.GridControl = gcAliases;
      gvAliases.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;

      gvAliases.OptionsView.ShowVerticalLines = DefaultBoolean.True;

      gvAliases.HiddenEditor += gvAliases_HiddenEditor;
      gvAliases.FocusedColumnChanged += gvAliases_FocusedColumnChanged;
      gvAliases.FocusedRowChanged += gvAliases_FocusedRowChanged;
      gvAliases.PopupMenuShowing += gvAliases_PopupMenuShowing;
      gvAliases.CustomDrawCell += gvAliases_CustomDrawCell;
      gvAliases.CellValueChanged += gvAliases_CellValueChanged;
      // 
      // lbAliasCaption
      // 
      this.lbAliasCaption.Text = "";
      this.lbAliasCaption.Margin = new System.Windows.Forms.Padding(10, 4, 0, 0);
      this.lbAliasCaption.Name = "lbAliasCaption";
      // 
      // lbConditions
      // 
      this.tableLayoutPanel.SetColumnSpan(this.lbConditions, 2);
      this.lbConditions.Margin = new System.Windows.Forms.Padding(10, 4, 4, 8);
      this.lbConditions.Padding = new System.Windows.Forms.Padding(8);
      this.lbConditions.Name = "lbConditions";
      this.lbConditions.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbConditions.AllowHtmlString = true;
      this.lbConditions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.lbConditions.Appearance.BorderColor = System.Drawing.Color.Silver;
      this.lbConditions.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      // 
      // ZalbeLiaAliasOptionsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "ZalbeLiaAliasOptionsPage";
      this.Size = new System.Drawing.Size(392, 309);
      tableLayoutPanel.ResumeLayout(false);
      tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    /// <summary>
    /// Runs after InitializeComponent and replaces the literal captions and tooltips set there with
    /// resource strings.
    /// </summary>
    private void InitializeResourceStrings()
    {
      ohGeneralSettings.Text = ZalbeLiaRes.AliasOptionsPage_ohGeneralSettings_Text;
      btMoveUp.ToolTip = ZalbeLiaRes.AliasOptionsPage_btMoveUp_ToolTip;
      btMoveDown.ToolTip = ZalbeLiaRes.AliasOptionsPage_btMoveDown_ToolTip;
      btRemove.ToolTip = ZalbeLiaRes.AliasOptionsPage_btRemove_ToolTip;
      cbEnableAliasGenerator.Properties.Caption = ZalbeLiaRes.AliasOptionsPage_cbEnableAliasGenerator_Properties_Caption;
      cbGenerateAliasesInUpperCase.Properties.Caption = ZalbeLiaRes.AliasOptionsPage_cbGenerateAliasesInUpperCase_Properties_Caption;
      cbGenerateASClause.Properties.Caption = ZalbeLiaRes.AliasOptionsPage_cbGenerateASClause_Properties_Caption;
      miEdit.Caption = ZalbeLiaRes.AliasOptionsPage_miEdit_Caption;
      miRemove.Caption = ZalbeLiaRes.AliasOptionsPage_miRemove_Caption;
      miMoveUp.Caption = ZalbeLiaRes.AliasOptionsPage_miMoveUp_Caption;
      miMoveDown.Caption = ZalbeLiaRes.AliasOptionsPage_miMoveDown_Caption;
    }

    private System.ComponentModel.IContainer components;
    private Devart.Shell.Controls.CustomGridView gvAliases;
    private DevExpress.XtraEditors.CheckEdit cbEnableAliasGenerator;
    private DevExpress.XtraEditors.CheckEdit cbGenerateAliasesInUpperCase;
    private DevExpress.XtraEditors.CheckEdit cbGenerateASClause;
    private Devart.Shell.Controls.CustomGridControl gcAliases;
    private DevExpress.XtraEditors.LabelControl ohGeneralSettings;
    private System.Windows.Forms.BindingSource bindingSource;
    private DevExpress.XtraEditors.LabelControl lbConditions;
    private DevExpress.XtraEditors.LabelControl lbAliasCaption;
    private System.Windows.Forms.FlowLayoutPanel spButtons;
    private DevExpress.XtraEditors.SimpleButton btMoveUp;
    private DevExpress.XtraEditors.SimpleButton btMoveDown;
    private DevExpress.XtraEditors.SimpleButton btRemove;
    private DevExpress.XtraBars.PopupMenu popupMenu;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarButtonItem miEdit;
    private DevExpress.XtraBars.BarButtonItem miRemove;
    private DevExpress.XtraBars.BarButtonItem miMoveUp;
    private DevExpress.XtraBars.BarButtonItem miMoveDown;

    /// <summary>
    /// Stays null until LoadToControls runs.
    /// </summary>
    private ZalbeLiaOptionGroup group;
    private string groupId;
    /// <summary>
    /// Working copy of the rules that the grid is bound to. Move and remove_Click index it directly
    /// by row handle.
    /// </summary>
    private List<AliasAction> aliasActions;
    private GridColumn colCondition, colAction;
    private IEnumerable<string> pageOptions;
    /// <summary>
    /// Records cell errors in this nested collection, not in a WinForms ErrorProvider.
    /// </summary>
    private AliasCellCollection errorProvider = new AliasCellCollection();
  }
}
