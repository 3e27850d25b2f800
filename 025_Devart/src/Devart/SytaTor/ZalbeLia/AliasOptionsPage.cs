/*
 * An options page for the alias generator: three check boxes for generator settings and an
 * editable grid of Condition/Action rules, bound through bsAliases to aliasMap, a working list.
 * LoadToControls opens the option group for editing and fills the controls. ApplyChanges writes
 * the check box states and the non-empty rules back and finishes the edit with true;
 * DiscardChanges finishes it with false. ValidateControls records per-cell messages in a
 * CellErrorList, which the custom cell drawing and the tooltip handler read. Row moves, removals
 * and deletions clear that list. The focus and move handlers read aliasMap, so UpdateFromGroup
 * must run before the grid is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraBars;

using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common.Utils.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Controls.GridHelpers;
using Devart.Shell.Controls.GridHelpers.Columns;
using Devart.SytaTor;


namespace Devart.SytaTor.ZalbeLia
{
    public class AliasOptionsPage : BaseOptionsControl
    {
        #region Inner classes

        #region CellHandle

        /// <summary>
        /// Identifies cell with its Column's and Row's handles and stores associated value.
        /// </summary>
        private class CellHandle
        {
            /// <summary>
            /// Leaves Value null, which CellErrorList's indexer reports the same way as a cell that
            /// has no entry.
            /// </summary>
            public CellHandle(int colHandle, int rowHandle)
            {
                Column = colHandle;
                Row = rowHandle;
            }
            /// <summary>
            /// The constructor the CellErrorList indexer uses when it records a message for a cell
            /// it does not yet hold.
            /// </summary>
            public CellHandle(int colHandle, int rowHandle, string value)
            {
                Column = colHandle;
                Row = rowHandle;
                Value = value;
            }

            /// <summary>
            /// Returns column's handle.
            /// </summary>
            public int Column { get; private set; }
            /// <summary>
            /// Returns row's handle.
            /// </summary>
            public int Row { get; private set; }
            /// <summary>
            /// Returns or sets value, associated with cell, specified by column's and row's handles. 
            /// </summary>
            public string Value { get; set; }
        }

        #endregion
        #region CellErrorList

        /// <summary>
        /// Contains all cells, which has some errors. Allows showing errors as tooltips. Property "Value" stores validation message for appropriate cell.
        /// Public members are common to list semantics. 
        /// </summary>
        private class CellErrorList : IEnumerable<CellHandle>
        {
            /// <summary>
            /// Holds entries in the order they were added, so the first entry belongs to the first
            /// failing cell that the row-by-row scan in ValidateControls reaches. The indexer never
            /// adds a second entry for the same column and row pair.
            /// </summary>
            private List<CellHandle> innerList = new List<CellHandle>();

            /// <summary>
            /// Gets or sets validation message of cell, specified by column's and row's handles.
            /// </summary>
            /// <param name="columnHandle"></param>
            /// <param name="rowHandle"></param>
            /// <returns></returns>
            public string this[int columnHandle, int rowHandle]
            {
                // Returns null for an unknown cell; callers treat null and empty as "no error".
                get
                {
                    CellHandle handle = FindHandle(columnHandle, rowHandle);
                    return (handle == null) ? null : handle.Value;
                }
                // Updates the entry if one exists and adds one otherwise. Assigning null keeps the
                // entry with a null message, and reading it back then gives the same result as a
                // missing cell.
                set
                {
                    CellHandle handle = FindHandle(columnHandle, rowHandle);
                    if (handle == null)
                        innerList.Add(new CellHandle(columnHandle, rowHandle, value));
                    else
                        handle.Value = value;
                }
            }
            /// <summary>
            /// A linear search over all entries, matching both column and row handle.
            /// </summary>
            private CellHandle FindHandle(int columnHandle, int rowHandle)
            {
                return innerList.Find(delegate(CellHandle cell) { return EqualCellHandle(cell, columnHandle, rowHandle); });
            }

            #region List semantics

            /// <summary>
            /// Returns count items in list.
            /// </summary>
            public int Count { get { return innerList.Count; } }
            /// <summary>
            /// Clears list.
            /// </summary>
            public void Clear() { innerList.Clear(); }
            /// <summary>
            /// Deletes cell, specified by column's and row's handles.
            /// </summary>
            /// <param name="columnHandle"></param>
            /// <param name="rowHandle"></param>
            public void RemoveAt(int columnHandle, int rowHandle)
            {
                // Removes every matching entry; a cell that is not in the list is left as a no-op.
                innerList.RemoveAll(delegate(CellHandle cell) { return EqualCellHandle(cell, columnHandle, rowHandle); });
            }
            private bool EqualCellHandle(CellHandle cellHandle, int columnHandle, int rowHandle)
            {
                return cellHandle.Column == columnHandle && cellHandle.Row == rowHandle;
            }

            #region IEnumerable<CellHandle> Members

            /// <summary>
            /// Enumerates in insertion order; SelectFirstError relies on this through First().
            /// </summary>
            public IEnumerator<CellHandle> GetEnumerator()
            {
                return innerList.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return innerList.GetEnumerator();
            }

            #endregion

            #endregion
        }

        #endregion

        #endregion
        #region Fields

        /// <summary>
        /// Set only by LoadToControls from StartEditGroup; ApplyChanges writes into this group, so
        /// it is null until LoadToControls has run.
        /// </summary>
        private ZalbeLiaOptionGroup optionGroup;
        /// <summary>
        /// Key passed to StartEditGroup and FinishEditGroup, and returned by OptionGroupId.
        /// </summary>
        private string groupId;
        /// <summary>
        /// Working list shown by the grid through bsAliases; grid edits change it, and the option
        /// group sees them only in ApplyChanges.
        /// </summary>
        private List<AliasAction> aliasMap;

        private GridColumn conditionColumn, actionColumn;
        /// <summary>
        /// Keyed by column handle and visible row handle, so it is cleared whenever rows move or
        /// are deleted, because the handles then point at other rows.
        /// </summary>
        private CellErrorList errorsCells = new CellErrorList();

        private IContainer components;
        private LabelControl ohGeneralSettings;
        private CheckEdit cbEnableAliasGenerator;
        private CheckEdit cbGenerateAliasesInUpperCase;
        private CheckEdit cbGenerateASClause;
        private CustomGridControl gcAliases;
        private CustomGridView gvAliases;
        private BindingSource bsAliases;
        private LabelControl lbMaskSamples;
        private LabelControl lbMaskCaption;
        private FlowLayoutPanel spButtons;
        private SimpleButton btMoveUp;
        private SimpleButton btMoveDown;
        private SimpleButton btRemove;
        private PopupMenu popupMenu;
        private BarManager barManager;
        private BarButtonItem miEdit;
        private BarButtonItem miRemove;
        private BarButtonItem miMoveUp;
        private BarButtonItem miMoveDown;

        #endregion
        #region Constructors

        /// <summary>
        /// Passes false, so the AS clause check box stays visible.
        /// </summary>
        public AliasOptionsPage(string groupId) : this(groupId, false) { }

        /// <summary>
        /// InitializeComponent must come first because InitializeStrings, InitializeColumns and the
        /// image setup below all use the controls it creates.
        /// </summary>
        public AliasOptionsPage(string groupId, bool forbidAsClauseGeneration)
        {
            InitializeComponent();
            InitializeStrings();
            InitializeColumns();

            // Menu items take their images from the bar manager's list, while each button needs
            // its own ImageList before ImageIndex is meaningful.
            barManager.Images = ServiceManager.Images.ImageList;
            miEdit.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Modify);

            btMoveUp.ImageList = ServiceManager.Images.ImageList;
            miMoveUp.ImageIndex = btMoveUp.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.MoveUp);
            btMoveDown.ImageList = ServiceManager.Images.ImageList;
            miMoveDown.ImageIndex = btMoveDown.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.MoveDown);
            btRemove.ImageList = ServiceManager.Images.ImageList;
            miRemove.ImageIndex = btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Remove);
            
            this.groupId = groupId;

            // Only hides the check box; ApplyChanges still copies its Checked state into the
            // group.
            cbGenerateASClause.Visible = !forbidAsClauseGeneration;
            lbMaskCaption.Visible = lbMaskSamples.Visible = IsPageAvailable;
        }

        #endregion
        #region Methods

        #region Validation
        /// <summary>
        /// Rebuilds the error list from scratch. For every data row and visible column it checks
        /// the cell's value; a non-string value becomes null through "as" and is reported as empty.
        /// The first error is then focused, and because of the short-circuit &amp;&amp; the base
        /// validation only runs when no cell failed.
        /// </summary>
        public override bool ValidateControls()
        {
            errorsCells.Clear();

            for (int rowHandle = 0; rowHandle < gvAliases.RowCount; rowHandle++)
            {
                int visibleRowHandle = gvAliases.GetVisibleRowHandle(rowHandle);

                // Skips handles that are not data rows, such as the new item row shown at the
                // bottom.
                if (gvAliases.IsDataRow(visibleRowHandle))
                {
                    for (int columnIndex = 0; columnIndex < gvAliases.VisibleColumns.Count; columnIndex++)
                    {
                        GridColumn column = gvAliases.VisibleColumns[columnIndex];
                        string value = gvAliases.GetRowCellValue(visibleRowHandle, column) as string;

                        string errorText = ValidateCellValue(column.FieldName, value);
                        if (!string.IsNullOrEmpty(errorText))
                            errorsCells[column.ColumnHandle, visibleRowHandle] = errorText;
                    }
                }
            }

            SelectFirstError();

            return errorsCells.Count == 0 && base.ValidateControls();
        }

        /// <summary>
        /// A null or empty string yields the empty-cell message and any other string passes.
        /// fieldName is not consulted, so the Condition and Action columns share one rule.
        /// </summary>
        private string ValidateCellValue(string fieldName, object value)
        {
            string errorMessage = null;

            if (string.IsNullOrEmpty((string)value))
                errorMessage = ZalbeLiaSR.AliasCellValueEmpty;

            return errorMessage;
        }

        /// <summary>
        /// Focuses the grid, then the column whose handle matches the first error and that error's
        /// row. If that column is no longer visible, only the grid gets focus.
        /// </summary>
        private void SelectFirstError()
        {
            if (errorsCells.Count > 0)
            {
                CellHandle cellToSelect = errorsCells.First();

                gcAliases.Select();

                foreach (GridColumn column in gvAliases.VisibleColumns)
                    if (column.ColumnHandle == cellToSelect.Column)
                    {
                        gvAliases.FocusedColumn = column;
                        gvAliases.FocusedRowHandle = cellToSelect.Row;

                        break;
                    }
            }
        }
        #endregion
        #region InitializeColumns
        /// <summary>
        /// Creates columns and types for the aliases grid.
        /// </summary>
        private void InitializeColumns()
        {
            // The field names "Condition" and "Action" bind the columns to the AliasAction
            // properties of the same names and reach ValidateCellValue as fieldName.
            conditionColumn = gvAliases.Columns.AddVisible("Condition", Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_gvAliases_ConditionColumn);
            // Sorting and filtering are off on both columns, so the grid's row order stays the
            // order of aliasMap, which MoveRow and btRemove_Click rely on when they use row
            // handles as list indices.
            conditionColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
            conditionColumn.OptionsFilter.AllowFilter = false;

            actionColumn = gvAliases.Columns.AddVisible("Action", Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_gvAliases_ActionColumn);
            actionColumn.OptionsColumn.AllowSort = DefaultBoolean.False;

            // The Action column's editor offers one predefined entry, the no-alias caption.
            RepositoryItemComboBox riCombo = new RepositoryItemComboBox();

            riCombo.Items.Add(Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_noAlias);

            actionColumn.ColumnEdit = riCombo;
            actionColumn.OptionsFilter.AllowFilter = false;
        }
        #endregion
        /// <summary>
        /// Returns true ,if all column's cells are null or empty.
        /// </summary>
        /// <param name="rowHandle"></param>
        /// <returns></returns>
        private bool IsNullOrEmptyRow(int rowHandle)
        {
            // GetRow gives no AliasAction for handles without a data item, such as the new item
            // row; these count as empty, the same as an item whose Empty is true.
            AliasAction item = gvAliases.GetRow(rowHandle) as AliasAction;
            return item == null || item.Empty;
        }

        private IEnumerable<string> GetOptionList()
        {
            // The four option names of this page; PageOptions caches the list.
            return new List<string>() { "EnableAliasGenerator", "GenerateAliasesInUpperCase", "GenerateASClause", "AliasMap" };
        }

        #endregion
        #region Events

        #region FocusedColumn/RowChanged

        private void gvAliases_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Remove is enabled only for handles inside aliasMap. With three rules the grid has
            // RowCount 4: focusing row 0 gives an up target of -1 (disabled) and a down target of
            // 1 (enabled), and focusing row 2 gives a down target of 3, which is not below 3, so
            // it is disabled.
            miRemove.Enabled = btRemove.Enabled = e.FocusedRowHandle >= 0 && e.FocusedRowHandle < aliasMap.Count;
            miMoveUp.Enabled = btMoveUp.Enabled = AllowMoveRow(e.FocusedRowHandle, gvAliases.GetDataSourceRowIndex(e.FocusedRowHandle) - 1);
            miMoveDown.Enabled = btMoveDown.Enabled = AllowMoveRow(e.FocusedRowHandle, gvAliases.GetDataSourceRowIndex(e.FocusedRowHandle) + 1);
        }

        private void gvAliases_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            // Both labels switch together between the alias help text and the condition help text,
            // depending on whether the Action column is focused.
            lbMaskCaption.Text = e.FocusedColumn == actionColumn ? Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_lbMaskCaption_Alias : Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_lbMaskCaption_Condition;
            lbMaskSamples.Text = e.FocusedColumn == actionColumn ? Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_lbMaskSamples_Alias : Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_lbMaskSamples_Condition;
        }

        #endregion
        private void gvAliases_HiddenEditor(object sender, EventArgs e)
        {
            // When the editor closes on the last row and that row now holds data, the focused row
            // handle read on entry is assigned again.
            int rowHandle = gvAliases.FocusedRowHandle;

            if ((gvAliases.FocusedRowHandle == gvAliases.RowCount - 1) &&
                    !IsNullOrEmptyRow(gvAliases.RowCount - 1))
                gvAliases.FocusedRowHandle = rowHandle;
        }

        private void gvAliases_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only re-checks cells already flagged: a fixed cell loses its entry and a still-empty
            // one gets the new message. New errors appear only through ValidateControls.
            if (errorsCells[e.Column.ColumnHandle, e.RowHandle] != null)
            {
                string newErrText = ValidateCellValue(e.Column.FieldName, e.Value);
                if (string.IsNullOrEmpty(newErrText))
                    errorsCells.RemoveAt(e.Column.ColumnHandle, e.RowHandle);
                else
                    errorsCells[e.Column.ColumnHandle, e.RowHandle] = newErrText;
            }
        }
        #region Grid menu

        private void gvAliases_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Edit is enabled only when the focused cell can open an editor; e.Point is relative
            // to the grid, so it is converted to screen coordinates for the popup.
            miEdit.Enabled = gvAliases.CanShowEditor;
            popupMenu.ShowPopup(barManager, gcAliases.PointToScreen(e.Point));
        }

        private void gvAliases_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            GridCellInfo cell = (GridCellInfo)e.Cell;
            // Negative handles, such as the new item row, and cells without a message keep the
            // grid's default drawing.
            if (cell.RowHandle < 0)
                return;

            if (string.IsNullOrEmpty(errorsCells[cell.Column.ColumnHandle, cell.RowHandle]))
                return;

            // Takes over drawing of an error cell: background, then the error icon 5 pixels from
            // the left and centered vertically, then the text. For 100x20 bounds at x 0 and a
            // 16x16 icon, the icon sits at (5, 2) and the text rectangle starts at x 21 with width
            // 74.
            e.Handled = true;

            e.Appearance.FillRectangle(e.Cache, e.Bounds);

            Rectangle ImageRect = new Rectangle(e.Bounds.Left + 5,
                e.Bounds.Top + (e.Bounds.Height - BaseEdit.DefaultErrorIcon.Height) / 2, BaseEdit.DefaultErrorIcon.Width, BaseEdit.DefaultErrorIcon.Height);
            e.Graphics.DrawImage(BaseEdit.DefaultErrorIcon, ImageRect);

            Rectangle rect = new Rectangle(
                ImageRect.Right + 5,
                e.Bounds.Top,
                e.Bounds.Width - ImageRect.Width - 10,
                e.Bounds.Height);

            e.Appearance.DrawString(e.Cache, cell.CellValue == null ? string.Empty : cell.CellValue.ToString(), rect);
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Only the aliases grid gets tooltips from this handler.
            if (e.SelectedControl != gcAliases)
                return;

            ToolTipControlInfo info = null;
            GridView view = gcAliases.GetViewAt(e.ControlMousePosition) as GridView;
            if (view == null) return;

            GridHitInfo hi = view.CalcHitInfo(e.ControlMousePosition);
            // A tooltip object is built for every data cell, including cells without errors, whose
            // text is then null. Its key combines the hit-test name with the focused row handle.
            if ((hi.RowHandle >= 0) && (hi.HitTest == GridHitTest.RowCell))
            {
                string test = hi.HitTest.ToString() + view.FocusedRowHandle.ToString();

                string errorDetail = errorsCells[hi.Column.ColumnHandle, hi.RowHandle];
                info = new ToolTipControlInfo(test, errorDetail);
            }

            if (info != null)
                e.Info = info;
        }
        #endregion

        private void gcAliases_ProcessGridKey(object sender, KeyEventArgs e)
        {
            // Ignored while a cell editor is open, so Delete then edits text instead of removing a
            // row.
            if (gvAliases.IsEditing)
                return;

            if (e.KeyCode == Keys.Delete)
            {
                // With MultiSelect off there is at most one selected row. The last row, which is
                // the new item row at the bottom, is never deleted, and errors are cleared because
                // later row handles shift.
                if (gvAliases.SelectedRowsCount > 0)
                {
                    int row = gvAliases.GetSelectedRows()[0];
                    if (row != gvAliases.RowCount - 1)
                    {
                        errorsCells.Clear();
                        gvAliases.DeleteRow(row);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the button and the menu item; the target is the focused row's data source
        /// index plus one, and MoveRow rejects targets that are out of range.
        /// </summary>
        private void btMoveDown_ItemClick(object sender, EventArgs e)
        {
            MoveRow(gvAliases.FocusedRowHandle, gvAliases.GetFocusedDataSourceRowIndex() + 1);
        }

        private void btMoveUp_ItemClick(object sender, EventArgs e)
        {
            MoveRow(gvAliases.FocusedRowHandle, gvAliases.GetFocusedDataSourceRowIndex() - 1);
        }

        /// <summary>
        /// The row must lie before the last grid row and not be the new item row, and the target
        /// must lie in 0 to RowCount - 2. With RowCount 4, moving row 1 to 2 is allowed, but moving
        /// it to 3 is not.
        /// </summary>
        private bool AllowMoveRow(int rowHandle, int newIndex)
        {
            return rowHandle < gvAliases.RowCount - 1 && newIndex >= 0 && newIndex < gvAliases.RowCount - 1 // not new row
                && !gvAliases.IsNewItemRow(rowHandle);
        }

        private void MoveRow(int rowHandle, int newIndex)
        {
            if (!AllowMoveRow(rowHandle, newIndex))
                return;

            // Swaps two entries of aliasMap directly instead of going through the grid. After
            // RefreshData, focus goes to newIndex, which equals the row handle because the grid is
            // neither sorted nor filtered.
            AliasAction item = (AliasAction)gvAliases.GetRow(rowHandle);
            int oldIndex = aliasMap.IndexOf(item);
            AliasAction hold = aliasMap[oldIndex];

            aliasMap[oldIndex] = aliasMap[newIndex];
            aliasMap[newIndex] = hold;

            errorsCells.Clear();
            gvAliases.RefreshData();
            gvAliases.FocusedRowHandle = newIndex;
        }

        private void btRemove_Click(object sender, EventArgs e)
        {
            // Shared by the button and the Delete menu item; the focused handle is used as the
            // aliasMap index.
            aliasMap.RemoveAt(gvAliases.FocusedRowHandle);
            errorsCells.Clear();
            gvAliases.RefreshData();

            // Calls the focus handler directly so the button and menu states are recomputed for
            // whatever row now sits at the focused handle.
            gvAliases_FocusedRowChanged(sender, new FocusedRowChangedEventArgs(0, gvAliases.FocusedRowHandle));
        }

        private void miEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            // When the grid shows one row and the focused handle is int.MinValue, a new row is
            // added before the editor opens.
            if (gvAliases.RowCount == 1 && int.MinValue == gvAliases.FocusedRowHandle)
                gvAliases.AddNewRow();

            gvAliases.ShowEditor();
        }

        #region BaseOptionsControl implementation

        public override void UpdateFromGroup(IOptionGroup group)
        {
            // The local optionGroup hides the field, so this method never changes which group
            // ApplyChanges writes to.
            base.UpdateFromGroup(group);

            ZalbeLiaOptionGroup optionGroup = (ZalbeLiaOptionGroup)group;
            cbEnableAliasGenerator.Checked = optionGroup.EnableAliasGenerator;
            cbGenerateAliasesInUpperCase.Checked = optionGroup.GenerateAliasesInUpperCase;
            cbGenerateASClause.Checked = optionGroup.GenerateASClause;

            // aliasMap is filled with each action's Clone result rather than the group's own
            // items, and is then given to the binding source.
            aliasMap = new List<AliasAction>(optionGroup.AliasMap.Actions.Count);
            optionGroup.AliasMap.Actions.ForEach(delegate(AliasAction item) { aliasMap.Add((AliasAction)item.Clone()); });

            bsAliases.DataSource = aliasMap;
        }

        public override void LoadToControls()
        {
            // Starts an edit that ApplyChanges or DiscardChanges must finish through
            // FinishEditGroup with the same groupId.
            optionGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(groupId);

            UpdateFromGroup(optionGroup);
        }

        public override void PerformLinkAction(string linkId)
        {
            // An empty link id falls back to the product's help link.
            if (string.IsNullOrEmpty(linkId))
                linkId = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.HelpLink);
            MiscUtils.OpenLinkNewWindow(linkId);
        }

        public override bool IsPageAvailable
        {
            // The page counts as available only when an IFeature named "AliasMapping" is
            // registered; the constructor uses this to show the mask labels.
            get { return ServiceManager.Container.IsRegistered<IFeature>("AliasMapping"); }
        }

        public override string NotificationText
        {
            get { return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ZalbeLiaOptionsNotification); }
        }

        public override string HelpKeyword
        {
            get { return Devart.SytaTor.HelpKeywords.OptionsZalbeLiaAlias; }
        }

        public override void ApplyChanges()
        {
            // Replaces the group's actions with the filtered list from ValidateAliasMap and then
            // commits the edit by passing true.
            base.ApplyChanges();

            optionGroup.EnableAliasGenerator = cbEnableAliasGenerator.Checked;
            optionGroup.GenerateAliasesInUpperCase = cbGenerateAliasesInUpperCase.Checked;
            optionGroup.GenerateASClause = cbGenerateASClause.Checked;
            optionGroup.AliasMap.Actions.Clear();
            optionGroup.AliasMap.Actions.AddRange(ValidateAliasMap());

            ServiceManager.Options.FinishEditGroup(groupId, true);
        }

        public override void DiscardChanges()
        {
            // Ends the edit without committing; aliasMap and the controls keep their current
            // contents.
            base.DiscardChanges();

            ServiceManager.Options.FinishEditGroup(groupId, false);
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
        /// Built on the first read of PageOptions and reused afterwards.
        /// </summary>
        private IEnumerable<string> options;
        public override IEnumerable<string> PageOptions
        {
            get
            {
                if (options == null)
                    options = GetOptionList();

                return options;
            }
        }
        #endregion

        private List<AliasAction> ValidateAliasMap()
        {
            // Keeps non-empty items in order and clears Alias on NoAlias items, changing those
            // working items themselves. For example [A with alias "a", an empty item, B of type
            // NoAlias with alias "x"] becomes [A, B with Alias ""].
            List<AliasAction> validatedSnipList = new List<AliasAction>();

            foreach (AliasAction snip in aliasMap)
            {
                if (!snip.Empty)
                {
                    if (snip.Type == AliasActionType.NoAlias)
                        snip.Alias = string.Empty;
                    validatedSnipList.Add(snip);
                }
            }
            return validatedSnipList;
        }
        #endregion

        #region InitalizeStrings

        /// <summary>
        /// Replaces the captions and tooltips set in InitializeComponent with resource strings, so
        /// it must run after it.
        /// </summary>
        private void InitializeStrings()
        {
            ohGeneralSettings.Text = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_ohGeneralSettings_Text;
            btMoveUp.ToolTip = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_btMoveUp_ToolTip;
            btMoveDown.ToolTip = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_btMoveDown_ToolTip;
            btRemove.ToolTip = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_btRemove_ToolTip;
            cbEnableAliasGenerator.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_cbEnableAliasGenerator_Properties_Caption;
            cbGenerateAliasesInUpperCase.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_cbGenerateAliasesInUpperCase_Properties_Caption;
            cbGenerateASClause.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_cbGenerateASClause_Properties_Caption;
            miEdit.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_miEdit_Caption;
            miRemove.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_miRemove_Caption;
            miMoveUp.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_miMoveUp_Caption;
            miMoveDown.Caption = Devart.SytaTor.ZalbeLiaRes.AliasOptionsPage_miMoveDown_Caption;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // The components container owns the popup menu, the bar manager and the grid's tooltip
            // controller.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the page in tableLayoutPanel: the grid fills row 4 (45 percent of the height)
        /// with the button column beside it, and the mask labels sit below. The buttons and their
        /// menu items share click handlers. The new item row is at the bottom, which the move,
        /// delete and validation logic assume.
        /// </summary>
        private void InitializeComponent()
        {
            ohGeneralSettings = new LabelControl();
            cbEnableAliasGenerator = new CheckEdit();
            cbGenerateAliasesInUpperCase = new CheckEdit();
            cbGenerateASClause = new CheckEdit();
            gcAliases = new CustomGridControl();
            gvAliases = new CustomGridView();
            bsAliases = new BindingSource();
            lbMaskSamples = new LabelControl();
            lbMaskCaption = new LabelControl();
            btMoveDown = new SimpleButton();
            btMoveUp = new SimpleButton();
            spButtons = new FlowLayoutPanel();
            btRemove = new SimpleButton();
            components = new Container();
            popupMenu = new PopupMenu(components);
            miRemove = new BarButtonItem();
            miEdit = new BarButtonItem();
            miMoveDown = new BarButtonItem();
            miMoveUp = new BarButtonItem();
            barManager = new BarManager(components);
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Padding = new Padding(4, 0, 0, 0);
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 45f));
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.Controls.Add(ohGeneralSettings, 0, 0);
            tableLayoutPanel.Controls.Add(cbEnableAliasGenerator, 0, 1);
            tableLayoutPanel.Controls.Add(cbGenerateAliasesInUpperCase, 0, 2);
            tableLayoutPanel.Controls.Add(cbGenerateASClause, 0, 3);
            tableLayoutPanel.Controls.Add(spButtons, 1, 4);
            tableLayoutPanel.Controls.Add(gcAliases, 0, 4);
            tableLayoutPanel.Controls.Add(lbMaskCaption, 0, 5);
            tableLayoutPanel.Controls.Add(lbMaskSamples, 0, 6);
            tableLayoutPanel.TabIndex = 0;
            // 
            // spButtons
            // 
            spButtons.Margin = new Padding(4, 4, 0, 0);
            spButtons.Name = "spButtons";
            spButtons.Width = 30;
            spButtons.FlowDirection = FlowDirection.TopDown;
            spButtons.Controls.Add(btMoveUp);
            spButtons.Controls.Add(btMoveDown);
            spButtons.Controls.Add(btRemove);
            // 
            // btRemove
            // 
            btRemove.Width = 23;
            btRemove.Enabled = false;
            btRemove.ToolTip = "Delete rule";
            btRemove.Name = "btRemove";
            btRemove.Click += new EventHandler(btRemove_Click);
            btRemove.ImageLocation = ImageLocation.MiddleCenter;
            // 
            // btMoveUp
            // 
            btMoveUp.Width = 23;
            btMoveUp.Enabled = false;
            btMoveUp.ToolTip = "Move rule up";
            btMoveUp.Name = "btMoveUp";
            btMoveUp.Click += new EventHandler(btMoveUp_ItemClick);
            btMoveUp.ImageLocation = ImageLocation.MiddleCenter;
            // 
            // btMoveDown
            // 
            btMoveDown.Width = 23;
            btMoveDown.Enabled = false;
            btMoveDown.ToolTip = "Move rule down";
            btMoveDown.Name = "btMoveDown";
            btMoveDown.Click += new EventHandler(btMoveDown_ItemClick);
            btMoveDown.ImageLocation = ImageLocation.MiddleCenter;
            // 
            // ohGeneralSettings
            // 
            tableLayoutPanel.SetColumnSpan(ohGeneralSettings, 2);
            ohGeneralSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ohGeneralSettings.AutoSizeMode = LabelAutoSizeMode.Vertical;
            ohGeneralSettings.LineVisible = true;
            ohGeneralSettings.LineLocation = LineLocation.Center;
            ohGeneralSettings.Margin = new Padding(2, 0, 0, 4);
            ohGeneralSettings.Name = "ohGeneralSettings";
            ohGeneralSettings.TabIndex = 1;
            ohGeneralSettings.Text = "Settings";
            // 
            // cbEnableAliasGenerator
            // 
            cbEnableAliasGenerator.Margin = new Padding(8, 2, 0, 4);
            cbEnableAliasGenerator.Name = "cbEnableAliasGenerator";
            cbEnableAliasGenerator.Properties.AutoWidth = true;
            cbEnableAliasGenerator.TabIndex = 2;
            cbEnableAliasGenerator.Properties.Caption = "&Generate alias on commit";
            // 
            // cbGenerateAliasesInUpperCase
            // 
            cbGenerateAliasesInUpperCase.Margin = new Padding(8, 0, 0, 4);
            cbGenerateAliasesInUpperCase.Name = "cbGenerateAliasesInUpperCase";
            cbGenerateAliasesInUpperCase.Properties.AutoWidth = true;
            cbGenerateAliasesInUpperCase.TabIndex = 3;
            cbGenerateAliasesInUpperCase.Properties.Caption = "Generate aliases in UPPER &case";
            // 
            // cbGenerateASClause
            // 
            cbGenerateASClause.Margin = new Padding(8, 0, 0, 4);
            cbGenerateASClause.Name = "cbGenerateASClause";
            cbGenerateASClause.Properties.AutoWidth = true;
            cbGenerateASClause.TabIndex = 4;
            cbGenerateASClause.Properties.Caption = "Automatically generate &AS clause";
            // 
            // gcAliases
            // 
            gcAliases.Name = "gcAliases";
            gcAliases.Margin = new Padding(10, 6, 0, 0);
            gcAliases.Width = 424;
            gcAliases.MaximumSize = new Size(424, 200);
            gcAliases.Dock = DockStyle.Fill;
            gcAliases.DataSource = bsAliases;
            gcAliases.MainView = gvAliases;
            gcAliases.ToolTipController = new ToolTipController(components);
            gcAliases.ToolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(ToolTipController_GetActiveObjectInfo);
            gcAliases.ProcessGridKey += new KeyEventHandler(gcAliases_ProcessGridKey);
            // 
            // barManager
            // 
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] { miEdit, miRemove, miMoveUp, miMoveDown });
            // 
            // popupMenu
            // 
            popupMenu.Name = "popupMenu";
            popupMenu.ItemLinks.AddRange(new BarItem[] { miEdit, miRemove, miMoveUp, miMoveDown });
            // 
            // miEdit
            // 
            miEdit.Name = "miEdit";
            miEdit.Caption = "Edit";
            miEdit.ItemClick += new ItemClickEventHandler(miEdit_ItemClick);
            // 
            // miRemove
            // 
            miRemove.Name = "miDelete";
            miRemove.Caption = "&Delete";
            miRemove.ItemClick += new ItemClickEventHandler(btRemove_Click);
            // 
            // miMoveUp
            // 
            miMoveUp.Name = "miMoveUp";
            miMoveUp.Caption = "Move &Up";
            miMoveUp.ItemClick += new ItemClickEventHandler(btMoveUp_ItemClick);
            // 
            // miMoveDown
            // 
            miMoveDown.Name = "miMoveDown";
            miMoveDown.Caption = "Move &Down";
            miMoveDown.ItemClick += new ItemClickEventHandler(btMoveDown_ItemClick);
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
            gvAliases.BorderStyle = BorderStyles.Default;
            gvAliases.OptionsView.ShowVerticalLines = DefaultBoolean.True;
            gvAliases.HiddenEditor += new EventHandler(gvAliases_HiddenEditor);
            gvAliases.FocusedColumnChanged += new FocusedColumnChangedEventHandler(gvAliases_FocusedColumnChanged);
            gvAliases.FocusedRowChanged += new FocusedRowChangedEventHandler(gvAliases_FocusedRowChanged);
            gvAliases.PopupMenuShowing += new PopupMenuShowingEventHandler(gvAliases_PopupMenuShowing);
            gvAliases.CustomDrawCell += new RowCellCustomDrawEventHandler(gvAliases_CustomDrawCell);
            gvAliases.CellValueChanged += new CellValueChangedEventHandler(gvAliases_CellValueChanged);
            // 
            // lbMaskCaption
            // 
            lbMaskCaption.Text = "";
            lbMaskCaption.Margin = new Padding(10, 4, 0, 0);
            lbMaskCaption.Name = "lbAliasCaption";
            // 
            // lbMaskSamples
            // 
            tableLayoutPanel.SetColumnSpan(lbMaskSamples, 2);
            lbMaskSamples.Margin = new Padding(10, 4, 4, 8);
            lbMaskSamples.Padding = new Padding(8);
            lbMaskSamples.Name = "lbConditions";
            lbMaskSamples.Dock = DockStyle.Fill;
            lbMaskSamples.AllowHtmlString = true;
            lbMaskSamples.BorderStyle = BorderStyles.Simple;
            lbMaskSamples.Appearance.BorderColor = Color.Silver;
            lbMaskSamples.AutoSizeMode = LabelAutoSizeMode.Vertical;
            // 
            // AliasOptionsPage
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel);
            Name = "ZalbeLiaAliasOptionsPage";
            Size = new Size(392, 309);
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
