/*
 * Shows MySQL query profiler results in one DevExpress grid, in one of two modes. ShowInfo binds
 * one element's per-state table to the plain grid view. ShowCompareResultsTable switches the grid
 * to the banded view and builds its columns from a comparison table. It tags each duration and
 * percentage column with its run's root history element and compares the runs' summed durations
 * against a configured delta. The rows' IsDifferent dictionaries drive cell styling, and
 * changedSummaries drives footer styling. Changing the focused column raises SelectedResultChanged
 * so listeners can read SelectedResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using Math = System.Math;

namespace Devart.SytaTor.MySql
{
  // The query profiler part's, not 002's of the same names in the enclosing Devart.SytaTor.
  using IProfilerElementView = Devart.SytaTor.QueryProfiler.IProfilerElementView;
  using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;
  using SqlProfilerControl = Devart.SytaTor.QueryProfiler.SqlProfilerControl;
  using ProfilerResultBaseControl = Devart.SytaTor.QueryProfiler.ProfilerResultBaseControl;

  internal class MySqlProfilerResultControl : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
  {
    #region NonPublic fields declaration

    private System.ComponentModel.Container components;
    private GridColumn gcState;
    private GridColumn gcDuration;
    private GridColumn gcPercentage;
    private CustomGridControl dgProfile;
    private CustomGridView dgProfileView;
    private BandedGridView dgCompareProfileView;
    private GridBand bandState;
    private GridBand bandDuration;
    private GridBand bandPercentage;
    private SqlProfilerControl profilerControl;
    /// <summary>
    /// Maps a run's position in the summed-duration list (from 1 up) to how its total differs from
    /// the first run's total. It stays null until the first ShowCompareResultsTable call, and each
    /// later call clears and refills it.
    /// </summary>
    Dictionary<int, ProfilerDifference> changedSummaries;
    #endregion NonPublic fields declaration

    public MySqlProfilerResultControl(SqlProfilerControl control)
    {
      InitializeComponent();
      // Must follow InitializeComponent, since it overwrites the literal captions set there with
      // resource strings.
      InitializeStrings();
      profilerControl = control;

      // These field names bind the plain view's columns to the state, duration and percentage
      // columns of the table that ShowInfo binds.
      gcState.FieldName = "state";
      gcDuration.FieldName = "duration";
      gcPercentage.FieldName = "percentage";

      gcState.SummaryItem.DisplayFormat = GlossaryRes.Sum;
      // Six decimals, matching the F6 cell format of the duration column.
      gcDuration.SummaryItem.DisplayFormat = "{0:F6}";
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
      Justification = "The method is auto-generated and so forcely long.")]
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.dgProfile = new CustomGridControl();
      this.dgProfileView = new CustomGridView();
      this.dgCompareProfileView = new BandedGridView();
      this.gcState = new GridColumn();
      this.gcDuration = new GridColumn();
      this.gcPercentage = new GridColumn();
      this.bandState = new GridBand();
      this.bandDuration = new GridBand();
      this.bandPercentage = new GridBand();
      ((System.ComponentModel.ISupportInitialize)(this.dgProfile)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dgProfileView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dgCompareProfileView)).BeginInit();
      this.SuspendLayout();
      // 
      // gcState
      // 
      this.gcState.Width = 30;
      this.gcState.VisibleIndex = 0;
      this.gcState.Visible = true;
      this.gcState.OptionsColumn.AllowIncrementalSearch = true;
      this.gcState.Caption = "State";
      this.gcState.SummaryItem.SummaryType = SummaryItemType.Custom;
      // 
      // gcDuration
      // 
      this.gcDuration.Width = 30;
      this.gcDuration.VisibleIndex = 1;
      this.gcDuration.Visible = true;
      this.gcDuration.DisplayFormat.FormatString = "F6";
      this.gcDuration.DisplayFormat.FormatType = FormatType.Custom;
      this.gcDuration.Caption = "Summed Duration, sec.";
      this.gcDuration.SummaryItem.SummaryType = SummaryItemType.Sum;
      this.gcDuration.SortOrder = ColumnSortOrder.Descending;
      // 
      // gcPercentage
      // 
      this.gcPercentage.Width = 40;
      this.gcPercentage.VisibleIndex = 2;
      this.gcPercentage.Visible = true;
      this.gcPercentage.DisplayFormat.FormatString = "F2";
      this.gcPercentage.DisplayFormat.FormatType = FormatType.Custom;
      this.gcPercentage.Caption = "Percentage, %";
      this.gcPercentage.SummaryItem.SummaryType = SummaryItemType.Sum;
      this.gcPercentage.SummaryItem.DisplayFormat = "{0:F0}";
      // 
      // bandState
      // 
      this.bandState.Caption = "State";
      // 
      // bandDuration
      // 
      this.bandDuration.Caption = "Summed Duration, sec.";
      // 
      // bandPercentage
      // 
      this.bandPercentage.Caption = "Percentage, %";
      // 
      // dgProfile
      // 
      this.dgProfile.EmbeddedNavigator.Name = "";
      this.dgProfile.Enabled = true;
      this.dgProfile.Location = new System.Drawing.Point(0, 0);
      this.dgProfile.MainView = this.dgProfileView;
      this.dgProfile.Name = "dgProfile";
      this.dgProfile.TabIndex = 0;
      this.dgProfile.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dgProfile.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgProfile_MouseUp);
      this.dgProfile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgProfile_KeyUp);
      // 
      // dgProfileView
      // 
      this.dgProfileView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.dgProfileView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcState,
            this.gcDuration,
            this.gcPercentage});
      this.dgProfileView.GridControl = this.dgProfile;
      this.dgProfileView.Name = "dgProfileView";
      this.dgProfileView.OptionsBehavior.Editable = false;
      this.dgProfileView.OptionsBehavior.FocusLeaveOnTab = true;
      this.dgProfileView.OptionsCustomization.AllowColumnMoving = false;
      this.dgProfileView.OptionsCustomization.AllowColumnResizing = true;
      this.dgProfileView.OptionsCustomization.AllowFilter = true;
      this.dgProfileView.OptionsCustomization.AllowGroup = false;
      this.dgProfileView.OptionsCustomization.AllowSort = true;
      this.dgProfileView.OptionsHint.ShowCellHints = true;
      this.dgProfileView.OptionsHint.ShowColumnHeaderHints = false;
      this.dgProfileView.OptionsMenu.EnableColumnMenu = true;
      this.dgProfileView.OptionsMenu.EnableFooterMenu = true;
      this.dgProfileView.OptionsMenu.EnableGroupPanelMenu = false;
      this.dgProfileView.OptionsNavigation.EnterMoveNextColumn = false;
      this.dgProfileView.OptionsNavigation.UseTabKey = false;
      this.dgProfileView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.dgProfileView.OptionsSelection.EnableAppearanceFocusedRow = true;
      this.dgProfileView.OptionsSelection.InvertSelection = true;
      this.dgProfileView.OptionsSelection.MultiSelect = true;
      this.dgProfileView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
      this.dgProfileView.OptionsView.ShowColumnHeaders = true;
      this.dgProfileView.OptionsView.ShowDetailButtons = true;
      this.dgProfileView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Default;
      this.dgProfileView.OptionsView.ShowGroupPanel = false;
      this.dgProfileView.OptionsView.ShowIndicator = false;
      this.dgProfileView.OptionsView.ShowFooter = true;
      // 
      // dgCompareProfileView
      // 
      this.dgCompareProfileView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.dgCompareProfileView.GridControl = this.dgProfile;
      this.dgCompareProfileView.Name = "dgCompareProfileView";
      this.dgCompareProfileView.HorzScrollVisibility = ScrollVisibility.Auto;
      this.dgCompareProfileView.BestFitMaxRowCount = 0;
      this.dgCompareProfileView.OptionsBehavior.Editable = false;
      this.dgCompareProfileView.OptionsCustomization.AllowBandMoving = false;
      this.dgCompareProfileView.OptionsCustomization.AllowColumnMoving = false;
      this.dgCompareProfileView.OptionsCustomization.AllowColumnResizing = true;
      this.dgCompareProfileView.OptionsCustomization.AllowFilter = true;
      this.dgCompareProfileView.OptionsCustomization.AllowGroup = false;
      this.dgCompareProfileView.OptionsCustomization.AllowSort = true;
      this.dgCompareProfileView.OptionsHint.ShowCellHints = true;
      this.dgCompareProfileView.OptionsHint.ShowColumnHeaderHints = false;
      this.dgCompareProfileView.OptionsMenu.EnableColumnMenu = false;
      this.dgCompareProfileView.OptionsMenu.EnableFooterMenu = false;
      this.dgCompareProfileView.OptionsMenu.EnableGroupPanelMenu = false;
      this.dgCompareProfileView.OptionsNavigation.EnterMoveNextColumn = false;
      this.dgCompareProfileView.OptionsNavigation.UseTabKey = false;
      this.dgCompareProfileView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.dgCompareProfileView.OptionsSelection.EnableAppearanceFocusedRow = true;
      this.dgCompareProfileView.OptionsSelection.InvertSelection = true;
      this.dgCompareProfileView.OptionsSelection.MultiSelect = true;
      this.dgCompareProfileView.OptionsView.ColumnAutoWidth = false;
      this.dgCompareProfileView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
      this.dgCompareProfileView.OptionsView.ShowColumnHeaders = true;
      this.dgCompareProfileView.OptionsView.ShowDetailButtons = true;
      this.dgCompareProfileView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Default;
      this.dgCompareProfileView.OptionsView.ShowGroupPanel = false;
      this.dgCompareProfileView.OptionsView.ShowIndicator = false;
      this.dgCompareProfileView.OptionsView.ShowFooter = true;
      this.dgCompareProfileView.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.bandState,
            this.bandDuration,
            this.bandPercentage});
      this.dgCompareProfileView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.dgCompareProfileView_RowCellStyle);
      this.dgCompareProfileView.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(this.dgCompareProfileView_FocusedColumnChanged);
      this.dgCompareProfileView.CustomDrawFooterCell += new DevExpress.XtraGrid.Views.Grid.FooterCellCustomDrawEventHandler(this.dgCompareProfileView_CustomDrawFooterCell);
      // 
      // MySqlProfilerResultControl
      // 
      this.ClientSize = new System.Drawing.Size(536, 565);
      this.Controls.Add(this.dgProfile);
      this.Name = "MySqlProfilerResultControl";
      ((System.ComponentModel.ISupportInitialize)(this.dgCompareProfileView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dgProfileView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dgProfile)).EndInit();
      this.ResumeLayout(false);
    }

    private void InitializeStrings()
    {
      gcState.Caption = MySqlRes.MySqlProfilerResultControl_gcState_Caption;
      gcDuration.Caption = MySqlRes.MySqlProfilerResultControl_gcDuration_Caption;
      gcPercentage.Caption = MySqlRes.MySqlProfilerResultControl_gcPercentage_Caption;
      bandState.Caption = MySqlRes.MySqlProfilerResultControl_bandState_Caption;
      bandDuration.Caption = MySqlRes.MySqlProfilerResultControl_bandDuration_Caption;
      bandPercentage.Caption = MySqlRes.MySqlProfilerResultControl_bandPercentage_Caption;
    }

    private void dgProfile_KeyUp(object sender, KeyEventArgs e)
    {
      // The Apps (context menu) key opens the same popup as a right-click, but anchors it at the
      // focused cell rather than the mouse cursor.
      if (e.KeyCode == Keys.Apps)
      {
        ServiceManager.CommandBars.ShowPopup(
          "PopupQueryProfiler",
          SqlProfilerControl.GetCellBottomLeftPoint(dgProfile), null);
      }
    }

    private void dgProfile_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        Focus();
        ServiceManager.CommandBars.ShowPopup(
          "PopupQueryProfiler",
          Cursor.Position, null);
      }
    }

    private void dgCompareProfileView_RowCellStyle(object sender, RowCellStyleEventArgs e)
    {
      // The row handle is mapped to a data-source index because sorting and filtering reorder
      // rows. The IsDifferent cell holds a dictionary from run number to ProfilerDifference.
      IDictionary<int, ProfilerDifference> isInequated =
        (IDictionary<int, ProfilerDifference>) ((DataTable)dgProfile.DataSource).Rows[dgCompareProfileView.GetDataSourceRowIndex(e.RowHandle)]["IsDifferent"];

      // Only rows with at least one duration flag are styled, and a DurationEqual entry counts
      // too. Such rows get a bold state cell.
      if (isInequated.Values.Contains(ProfilerDifference.DurationEqual) ||
        isInequated.Values.Contains(ProfilerDifference.DurationLess) ||
        isInequated.Values.Contains(ProfilerDifference.DurationMore))
      {
        if (e.Column.FieldName == "state")
        {
          e.Appearance.Font = VisualStyleConstants.FontUIBold;
        }
        else if (e.Column.FieldName.StartsWith("duration", StringComparison.InvariantCultureIgnoreCase))
        {
          // The number after "duration" is used directly as the key. For example, column
          // "duration2" looks up key 2 in the row's dictionary.
          int idx = int.Parse(e.Column.FieldName.Substring("duration".Length));

          foreach (KeyValuePair<int, ProfilerDifference> kvp in isInequated)
          {
            if (kvp.Key == idx)
            {
              SetDrawingStyle(e.Appearance, kvp.Value);
              break;
            }
          }
        }
      }
    }

    private void dgCompareProfileView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
    {
      OnSqlProfilerResultChanged();
    }

    private void dgCompareProfileView_CustomDrawFooterCell(object sender, FooterCellCustomDrawEventArgs e)
    {
      if (e.Column.FieldName.StartsWith("duration", StringComparison.Ordinal))
      {
        // Unlike the row styling, the footer derives its key from the column's absolute position.
        // If the columns run state, duration1, duration2, then duration2 sits at index 2, giving
        // key 1, which is the key the totals comparison stores for the second run. Key 0 is never
        // stored, so the first run's footer draws normally.
        int idx = e.Column.AbsoluteIndex - 1;
        if (changedSummaries.ContainsKey(idx) && changedSummaries[idx] != ProfilerDifference.None)
        {
          SetDrawingStyle(e.Info.Appearance, changedSummaries[idx]);
          // The footer is painted here with the changed appearance, and Handled stops the default
          // painting.
          e.Painter.DrawObject(e.Info);
          e.Handled = true;
        }
      }
    }

    #endregion Component Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region NonPublic section

    protected string OptionGroupId
    {
      get
      {
        // Option group from which ShowCompareResultsTable reads ProfilerDifferenceDelta.
        return "MySqlProfiler";
      }
    }


    public void ShowCompareResultsTable(DataTable compareTable, IList<IQueryProfilerElement> results, string headerText)
    {
      // Expects results to be indexed by run number minus one, and the table to have at least one
      // duration column, because results[0] and durations[0] are read unconditionally.
      // ProfilerResult is cleared because several runs are shown at once.
      IsCompare = true;

      dgProfile.MainView = dgCompareProfileView;
      dgProfile.DataSource = compareTable;
      // Creates one banded column per table column, including helper columns such as IsDifferent,
      // which the loop below hides.
      dgCompareProfileView.PopulateColumns();

      // This indexes by position. It lands on the first duration column only if the table puts
      // "state" first and each run has its own duration column right after it. A different column
      // order sorts another column.
      dgCompareProfileView.Columns[1].SortOrder = ColumnSortOrder.Descending;

      HeaderText = headerText;
      ProfilerResult = null;
      List<decimal> durations = new List<decimal>();

      // The finally block unlocks the view even if parsing a column suffix or casting an element
      // throws.
      dgCompareProfileView.BeginUpdate();
      try
      {
        foreach (BandedGridColumn column in dgCompareProfileView.Columns)
        {
          if (column.FieldName == "state")
          {
            column.OwnerBand = bandState;
            column.OptionsColumn.ShowCaption = false;
            column.SummaryItem.SummaryType = SummaryItemType.Custom;
            column.SummaryItem.DisplayFormat = GlossaryRes.Sum;
            column.MinWidth = 120;
            // The state column is tagged with the first result as given, not walked to its root.
            // SelectedResult therefore yields null for this column unless that result is itself a
            // ProfilerHistoryElement.
            column.Tag = results[0];
          }
          else if (column.FieldName.StartsWith("duration", StringComparison.Ordinal))
          {
            column.DisplayFormat.FormatString = "F6";
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.SummaryItem.SummaryType = SummaryItemType.Sum;
            column.SummaryItem.DisplayFormat = "{0:F6}";

            column.OwnerBand = bandDuration;
            // For example, "duration3" gives index 2, so results[2]. An element that is not a
            // history element is walked up its Parent chain to the root, and the cast throws if
            // that root is not a ProfilerHistoryElement.
            int idx = int.Parse(column.FieldName.Substring("duration".Length)) - 1;
            ProfilerHistoryElement historyElement = results[idx] as ProfilerHistoryElement;
            if (historyElement == null)
            {
              IQueryProfilerElement element = results[idx];
              while (element.Parent != null)
              {
                element = element.Parent;
              }
              historyElement = (ProfilerHistoryElement)element;
            }
            column.Caption = profilerControl.GetHistoryElementName(historyElement);
            // SelectedResult reads this tag when the column is focused.
            column.Tag = historyElement;
          }
          else if (column.FieldName.StartsWith("percentage", StringComparison.Ordinal))
          {
            column.DisplayFormat.FormatString = "F2";
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.SummaryItem.SummaryType = SummaryItemType.Sum;
            column.SummaryItem.DisplayFormat = "{0:F0}";

            column.OwnerBand = bandPercentage;
            // Same suffix-to-run mapping as for duration columns, so each run's percentage column
            // carries the same history element as its duration column.
            int idx = int.Parse(column.FieldName.Substring("percentage".Length)) - 1;
            ProfilerHistoryElement historyElement = results[idx] as ProfilerHistoryElement;
            if (historyElement == null)
            {
              IQueryProfilerElement element = results[idx];
              while (element.Parent != null)
              {
                element = element.Parent;
              }
              historyElement = (ProfilerHistoryElement)element;
            }
            column.Caption = profilerControl.GetHistoryElementName(historyElement);
            column.Tag = historyElement;
          }
          else
          {
            column.Visible = false;
            // Every column needs an owner band, so hidden columns are parked in the state band.
            column.OwnerBand = bandState;
          }
        }
      }
      finally
      {
        dgCompareProfileView.EndUpdate();
      }

      // The sums are read once the columns are set up and the update has ended, and their
      // order in durations follows column order, which the totals comparison below relies on
      // to pair index 0 with the first run.
      foreach (BandedGridColumn column in dgCompareProfileView.Columns)
      {
        if (column.FieldName.StartsWith("duration", StringComparison.Ordinal))
          durations.Add((decimal)column.SummaryItem.SummaryValue);
      }

      dgCompareProfileView.BestFitColumns();

      // Cleared on reuse so that footers do not keep flags from a previous comparison.
      if (changedSummaries == null)
        changedSummaries = new Dictionary<int, ProfilerDifference>();
      else
        changedSummaries.Clear();

      decimal delta = Convert.ToDecimal(ServiceManager.Options.GetValue(OptionGroupId, "ProfilerDifferenceDelta"));

      // Each later run is compared with the first run, because current is never advanced. For
      // example, with delta 0.01 and totals 1.50, 1.20 and 1.495: run 2 has diff 0.30, giving
      // DurationMore, and run 3 has diff 0.005, giving None.
      decimal current = durations[0];
      for (int i = 1; i < durations.Count; i++)
      {
        decimal next = durations[i];
        decimal diff = current - next;
        if (Math.Abs(diff) < delta)
          changedSummaries.Add(i, ProfilerDifference.None);
        else
          changedSummaries.Add(i, diff > 0 ? ProfilerDifference.DurationMore : ProfilerDifference.DurationLess);
      }

      // The grid's contents and columns changed, so listeners re-read SelectedResult.
      OnSqlProfilerResultChanged();
    }

    public ProfilerHistoryElement SelectedResult
    {
      get
      {
        // Always reads the comparison view's focused column, whichever view is main. It returns
        // null when no column is focused or the tag is not a history element.
        return dgCompareProfileView.FocusedColumn?.Tag as ProfilerHistoryElement;
      }
    }

    private bool HasData
    {
      // Checks the row count of whichever view is currently main.
      get { return dgProfile.DataSource != null && dgProfile.MainView.RowCount > 0; }
    }

    public event EventHandler SelectedResultChanged;

    private void OnSqlProfilerResultChanged()
    {
      SelectedResultChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanSelectAll
    {
      get
      {
        return dgProfile.MainView.RowCount > 0;
      }
    }

    bool IProfilerElementView.CanPrint
    {
      get
      {
        // Printing also needs rows, not only a printing component.
        return HasData
          && dgProfile.IsPrintingAvailable;
      }
    }

    public void Print()
    {
      // Forwards the profiler control's setting on whether the query text may be printed.
      Print(dgProfile, profilerControl.AllowPrintQueryText);
    }

    public void SelectAll()
    {
      ((ColumnView)dgProfile.MainView).SelectAll();
    }

    public void OnDeactivate()
    {
    }

    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      IsCompare = false;

      dgProfile.MainView = dgProfileView;
      // The plain view keeps the columns fixed in the constructor, so element.Data must provide
      // the matching field names.
      dgProfile.DataSource = element.Data;

      dgProfileView.RefreshData();

      ProfilerResult = profilerResult;
      HeaderText = headerText;
    }

    #region IClipboardUser Members

    public bool CanCopy
    {
      get
      {
        // Copy is offered only while the grid has focus and holds a selection. Copy then copies
        // the main view's selected rows.
        return this.ActiveControl == dgProfile
          && ((ColumnView)dgProfile.MainView).SelectedRowsCount > 0;
      }
    }

    public void Copy()
    {
      dgProfile.MainView.CopyToClipboard();
    }

    public bool CanPaste
    {
      get
      {
        // Paste and Cut are never offered, and their methods do nothing.
        return false;
      }
    }

    public void Cut()
    {
    }

    public bool CanCut
    {
      get
      {
        return false;
      }
    }

    public void Paste()
    {
    }

    #endregion IClipboardUser Members
    #endregion NonPublic section
  }
}
