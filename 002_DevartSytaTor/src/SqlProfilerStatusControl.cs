/*
 * Shows a profiler element's status table in a grid, either for one result or as a side-by-side
 * comparison of several. ShowInfo binds a single element's DataTable. CompareElements first merges
 * every element's table through SqlProfiler.MergeTablesForComparison with a numeric difference
 * ranker, then binds the merged table and tags each value column with the history element it came
 * from. Both paths go through ShowResultsTableInternal, which binds a copy with an added
 * description column, and then rename, hide and lock columns. In compare mode the cell-style
 * handler highlights differing rows, and focusing another column raises SelectedResultChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor {

  public class SqlProfilerStatusControl : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components;
    protected CustomGridControl dgVariables;
    protected CustomGridView dgVariablesView;
    private SqlProfilerControl profilerControl;
    private string optionGroupId;

    public SqlProfilerStatusControl(SqlProfilerControl profilerControl, string optionGroupId) {
      this.profilerControl = profilerControl;
      this.optionGroupId = optionGroupId;
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    protected override string OptionGroupId {
      get { return optionGroupId; }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    public ProfilerHistoryElement SelectedResult {
      // Null when no column is focused or its tag is not a history element; in compare mode the
      // name column carries results[0] and each value column its own element.
      get { return dgVariablesView.FocusedColumn == null ? null : dgVariablesView.FocusedColumn.Tag as ProfilerHistoryElement; }
    }

    private bool HasData {
      // A bound table can still have zero rows, so both checks are needed before CanPrint allows
      // printing.
      get { return dgVariables.DataSource != null && dgVariablesView.RowCount > 0; }
    }

    public event EventHandler SelectedResultChanged;

    public void CompareElements(IList<ProfilerElement> results, string headerText) {
      DataTable compareTable = CompareResults(results);
      ShowCompareResultsTable(compareTable, results, headerText);
    }

    /// <summary>
    /// Throws InvalidOperationException as soon as any element's data is not a DataTable, so no
    /// merge is attempted with a partial set of tables.
    /// </summary>
    protected virtual DataTable CompareResults(IList<ProfilerElement> results) {
      IList<DataTable> tables = new List<DataTable>();
      for (int i = 0; i < results.Count; i++) {
        DataTable table = results[i].Data as DataTable;
        if (table == null)
          throw new InvalidOperationException(string.Format("The data of profiler element '{0}' is not a '{1}'.", "Status", typeof(DataTable).FullName));
        tables.Add(table);
      }
      IList<string> keys = new List<string>(new string[] { "value" });
      return SqlProfiler.MergeTablesForComparison(tables, keys, 0, delegate(object key, object x, object y)
                                                                     {
                                                                       // Only unequal values are ranked, and null counts as
                                                                       // 0. For example, x=5 and y=9 gives Greater, and x=9
                                                                       // and y=5 gives Lesser. A differing value that cannot be
                                                                       // converted to an integer is marked as Any.
                                                                       if (!Equals(x, y)) {
                                                                         long lx, ly;
                                                                         try {
                                                                           lx = Convert.ToInt64(x ?? 0);
                                                                           ly = Convert.ToInt64(y ?? 0);
                                                                         }
                                                                         catch (FormatException) {
                                                                           return ProfilerDifference.Any;
                                                                         }
                                                                         catch (InvalidCastException) {
                                                                           return ProfilerDifference.Any;
                                                                         }
                                                                         catch (OverflowException) {
                                                                           return ProfilerDifference.Any;
                                                                         }
                                                                         if (lx <= ly)
                                                                           return ProfilerDifference.Greater;
                                                                         return ProfilerDifference.Lesser;
                                                                       }
                                                                       return ProfilerDifference.Nonsignificant;
                                                                     });
    }

    public virtual void ShowCompareResultsTable(DataTable compareTable, IList<ProfilerElement> results, string headerText) {
      // Set before binding so the cell-style handler, which reads the IsDifferent column only when
      // IsCompare is true, styles the new rows as a comparison.
      IsCompare = true;
      ShowResultsTableInternal(compareTable, headerText);
      dgVariables.BeginUpdate();
      try {
        foreach (GridColumn col in dgVariablesView.Columns) {
          if (col.FieldName == "variable_name") {
            col.MinWidth = 150;
            col.Caption = ProviderSR.ProfilerStatusControl_Name_Caption;
            // Tagging the name column with the first element makes SelectedResult return it, or
            // null when it is not a history element, while that column is focused.
            col.Tag = results[0];
          }
          else if (col.FieldName.StartsWith("value", StringComparison.Ordinal)) {
            // Value columns are numbered from 1, so the suffix minus one indexes results: value1
            // maps to results[0], value3 to results[2].
            int index = int.Parse(col.FieldName.Substring("value".Length)) - 1;
            ProfilerHistoryElement result = results[index] as ProfilerHistoryElement;
            // An element that is not itself a history element is replaced by the root of its
            // parent chain; the cast throws InvalidCastException if that root is not a
            // ProfilerHistoryElement either.
            if (result == null) {
              ProfilerElement parent = results[index];
              while (parent.Parent != null) {
                parent = parent.Parent;
              }
              result = (ProfilerHistoryElement)parent;
            }
            col.Caption = profilerControl.GetHistoryElementName(result);
            col.Tag = result;
          }
          else if (col.FieldName == "DescriptionField") {
            col.Caption = ProviderSR.ProfilerStatusControl_Description_Caption;
            col.ColumnEdit = new RepositoryItemMemoEdit();
          }
          else {
            col.Visible = false;
          }
          // Hidden columns are locked out of grouping, sorting, filtering and show/hide
          // customization, so the user cannot bring them back or act on them.
          if (!col.Visible) {
            col.OptionsColumn.AllowGroup = DefaultBoolean.False;
            col.OptionsColumn.AllowShowHide = false;
            col.OptionsColumn.AllowSort = DefaultBoolean.False;
            col.OptionsFilter.AllowFilter = false;
          }
        }
      }
      finally {
        dgVariables.EndUpdate();
      }
      dgVariablesView.BestFitColumns();
      // Raised after re-tagging because every column's tag, and so SelectedResult, now refers to
      // the new set of results.
      OnSqlProfilerResultChanged();
    }

    protected virtual void ShowResultsTableInternal(DataTable resultsTable, string headerText) {
      // Clears the current result first; ShowInfo sets it again only after this call returns,
      // while compare mode leaves it null.
      ProfilerResult = null;
      DataTable oldSource = dgVariables.DataSource as DataTable;
      // Binds a copy so adding DescriptionField and any SetVarsInfo changes never touch the
      // caller's table; the previously bound table is disposed only after the grid has switched to
      // the new one.
      DataTable table = resultsTable.Copy();
      table.Columns.Add("DescriptionField", typeof(string));
      SetVarsInfo(table);
      dgVariables.BeginUpdate();
      try {
        dgVariables.DataSource = table;
        dgVariablesView.PopulateColumns();
      }
      finally {
        dgVariables.EndUpdate();
      }
      // Sorts by the first column of the copy, which requires the table to have at least one
      // column.
      dgVariablesView.Columns[0].SortOrder = ColumnSortOrder.Ascending;
      if (oldSource != null)
        oldSource.Dispose();
      HeaderText = headerText;
    }

    private void OnSqlProfilerResultChanged() {
      if (SelectedResultChanged != null)
        SelectedResultChanged(this, EventArgs.Empty);
    }


    /// <summary>
    /// Hook for subclasses to fill the added DescriptionField column before binding; here it does
    /// nothing, so that column stays without values.
    /// </summary>
    protected virtual void SetVarsInfo(DataTable table) {
    }

    #region CanXXX
    public bool CanSelectAll {
      get { return dgVariablesView.RowCount > 0; }
    }

    public bool CanPrint {
      get { return HasData && dgVariables.IsPrintingAvailable; }
    }
    #endregion

    public void Print() {
      Print(dgVariables);
    }

    public void SelectAll() {
      dgVariablesView.SelectAll();
    }

    public void ShowInfo(ProfilerHistoryElement result, ProfilerElement element, string headerText) {
      // Only the data type is checked; the result argument is stored after the table has been
      // shown.
      if (!(element.Data is DataTable))
        throw new InvalidOperationException(string.Format("The data of profiler element '{0}' is not a DataTable.", "Status"));
      IsCompare = false;
      ShowResultsTableInternal(((DataTable)element.Data), headerText);
      // Must follow ShowResultsTableInternal, which resets ProfilerResult to null.
      ProfilerResult = result;
      dgVariables.BeginUpdate();
      try {
        foreach (GridColumn col in dgVariablesView.Columns) {
          // Unlike compare mode, column names here match case-insensitively, and only the name
          // column gets incremental search.
          if (string.Compare(col.FieldName, "variable_name", StringComparison.OrdinalIgnoreCase) == 0) {
            col.OptionsColumn.AllowIncrementalSearch = true;
            col.Caption = ProviderSR.ProfilerStatusControl_Name_Caption;
          }
          else if (string.Compare(col.FieldName, "value", StringComparison.OrdinalIgnoreCase) == 0) {
            col.Caption = ProviderSR.ProfilerStatusControl_Value_Caption;
          }
          else if (col.FieldName == "DescriptionField") {
            col.Caption = ProviderSR.ProfilerStatusControl_Description_Caption;
            col.ColumnEdit = new RepositoryItemMemoEdit();
          }
          else {
            col.Visible = false;
          }
          if (!col.Visible) {
            col.OptionsColumn.AllowGroup = DefaultBoolean.False;
            col.OptionsColumn.AllowShowHide = false;
            col.OptionsColumn.AllowSort = DefaultBoolean.False;
            col.OptionsFilter.AllowFilter = false;
          }
        }
      }
      finally {
        dgVariables.EndUpdate();
      }
      dgVariablesView.BestFitColumns();
    }

    public virtual void OnDeactivate() {
    }

    public bool CanCopy {
      // Copy is offered only while the grid itself is the active control and has at least one
      // selected row.
      get { return ActiveControl == dgVariables && dgVariablesView.SelectedRowsCount > 0; }
    }

    public void Copy() {
      dgVariablesView.CopyToClipboard();
    }

    public bool CanPaste {
      get { return false; }
    }

    public void Cut() {
    }

    public bool CanCut {
      get { return false; }
    }

    public void Paste() {
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      dgVariables = new Devart.Shell.Controls.CustomGridControl();
      dgVariablesView = new Devart.Shell.Controls.CustomGridView();
      ((System.ComponentModel.ISupportInitialize)(dgVariables)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(dgVariablesView)).BeginInit();
      this.SuspendLayout();
      //
      // dgVariables
      //
      dgVariables.EmbeddedNavigator.Name = "";
      dgVariables.Enabled = true;
      dgVariables.Location = new System.Drawing.Point(0, 0);
      dgVariables.MainView = dgVariablesView;
      dgVariables.Name = "dgVariables";
      dgVariables.TabIndex = 0;
      dgVariables.Dock = DockStyle.Fill;
      dgVariables.MouseUp += dgVariables_MouseUp;
      dgVariables.KeyUp += dgVariables_KeyUp;
      //
      // dgVariablesView
      //
      dgVariablesView.BestFitMaxRowCount = -1;
      dgVariablesView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      dgVariablesView.GridControl = dgVariables;
      dgVariablesView.Name = "dgVariablesView";
      dgVariablesView.OptionsBehavior.Editable = false;
      dgVariablesView.OptionsBehavior.FocusLeaveOnTab = true;
      dgVariablesView.OptionsCustomization.AllowColumnMoving = false;
      dgVariablesView.OptionsCustomization.AllowColumnResizing = true;
      dgVariablesView.OptionsCustomization.AllowFilter = true;
      dgVariablesView.OptionsCustomization.AllowGroup = false;
      dgVariablesView.OptionsCustomization.AllowSort = true;
      dgVariablesView.OptionsHint.ShowCellHints = true;
      dgVariablesView.OptionsHint.ShowColumnHeaderHints = false;
      dgVariablesView.OptionsMenu.EnableColumnMenu = true;
      dgVariablesView.OptionsMenu.EnableFooterMenu = true;
      dgVariablesView.OptionsMenu.EnableGroupPanelMenu = false;
      dgVariablesView.OptionsNavigation.EnterMoveNextColumn = false;
      dgVariablesView.OptionsNavigation.UseTabKey = false;
      dgVariablesView.OptionsSelection.EnableAppearanceFocusedCell = false;
      dgVariablesView.OptionsSelection.EnableAppearanceFocusedRow = true;
      dgVariablesView.OptionsSelection.InvertSelection = true;
      dgVariablesView.OptionsSelection.MultiSelect = true;
      dgVariablesView.OptionsView.ColumnAutoWidth = false;
      dgVariablesView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
      dgVariablesView.OptionsView.ShowColumnHeaders = true;
      dgVariablesView.OptionsView.ShowDetailButtons = true;
      dgVariablesView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Default;
      dgVariablesView.OptionsView.ShowGroupPanel = false;
      dgVariablesView.OptionsView.ShowIndicator = false;
      dgVariablesView.OptionsView.RowAutoHeight = true;
      dgVariablesView.RowCellStyle += dgVariablesView_RowCellStyle;
      dgVariablesView.FocusedColumnChanged += dgVariablesView_FocusedColumnChanged;
      //
      // MySqlStatusControl
      //
      ClientSize = new System.Drawing.Size(536, 565);
      Controls.Add(dgVariables);
      Name = "MySqlStatusControl";
      ((System.ComponentModel.ISupportInitialize)(dgVariablesView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(dgVariables)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    private void dgVariables_KeyUp(object sender, KeyEventArgs e) {
      // The Apps key opens the same popup as a right-click, anchored at a point taken from the
      // grid instead of at the cursor.
      if (e.KeyCode == Keys.Apps)
        ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", SqlProfilerControl.GetCellBottomLeftPoint(dgVariables), null);
    }

    private void dgVariables_MouseUp(object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Right) {
        Focus();
        ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, null);
      }
    }

    private void dgVariablesView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e) {
      if (IsCompare) {
        // GetDataSourceRowIndex maps the visual row handle to the table row, so sorting and
        // filtering do not mismatch styles; the IsDifferent cell holds a dictionary from
        // value-column number to difference rank.
        IDictionary<int, ProfilerDifference> dict = (IDictionary<int, ProfilerDifference>)((DataTable)dgVariables.DataSource).Rows[dgVariablesView.GetDataSourceRowIndex(e.RowHandle)]["IsDifferent"];
        // A row is emphasized only if some column ranks Any, Greater or Lesser; rows whose entries
        // are all Nonsignificant keep the default look, and emphasized rows get a bold name cell.
        if (dict.Values.Contains(ProfilerDifference.Any) || dict.Values.Contains(ProfilerDifference.Greater) || dict.Values.Contains(ProfilerDifference.Lesser)) {
          if (e.Column.FieldName == "variable_name")
            e.Appearance.Font = VisualStyleConstants.FontUIBold;
          else if (e.Column.FieldName.StartsWith("value", StringComparison.InvariantCultureIgnoreCase)) {
            // Unlike the caption code, no one is subtracted: the dictionary keys are the column
            // suffixes themselves, so value2 looks up key 2. A column with no entry keeps its
            // default style.
            int index = int.Parse(e.Column.FieldName.Substring("value".Length));
            foreach (KeyValuePair<int, ProfilerDifference> kvp in dict) {
              if (kvp.Key == index) {
                SetDrawingStyle(e.Appearance, kvp.Value);
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only in compare mode does the focused column pick a result, so only then are listeners told
    /// that SelectedResult may have changed.
    /// </summary>
    private void dgVariablesView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e) {
      if (IsCompare)
        OnSqlProfilerResultChanged();
    }
  }
}
