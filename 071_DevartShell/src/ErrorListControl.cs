/*
 * Shows the error list service's errors, warnings and messages in a DevExpress grid bound to the
 * DataTable dtErrors, with one row per IError. The first full snapshot arrives through
 * InitialSynchronize and is loaded at once. Later add, change and remove events are queued as
 * CachedAction objects and applied in one batch when a 300 ms timer ticks. Per-category counters
 * and errorToIndexMap (error to row index) change with every row add or remove and feed the
 * toolbar check buttons, whose pressed state builds the grid's row filter. Column widths and word
 * wrap are saved to the per-user registry on hide and dispose, and read back during construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using Microsoft.Win32;

namespace Devart.Shell
{
  internal class ErrorListControl : ToolWindowControlWithToolbar, IClipboardUser
  {
    /// <summary>
    /// Registry value names under the per-user "Tool Windows\Error List" key, written by
    /// SaveToRegistry and read by LoadFromRegistry.
    /// </summary>
    private const string WidthKey = "Columns width";
    private const string WrapKey = "Word Wrap";
    /// <summary>
    /// Both names appear in the filter expressions built below, so the hidden Category and Moniker
    /// columns keep these fixed names and are never localized.
    /// </summary>
    private const string CategoryColumnName = "Category";
    private const string MonikerColumnName = "Moniker";

    /// <summary>
    /// Positions of the columns as InitializeColumns adds them to dtErrors. The code indexes both
    /// DataRow items and gridView.Columns with these values, so the two orders must stay the same.
    /// </summary>
    private enum ColumnIndex
    {
      Image,
      Number,
      Description,
      Location,
      Line,
      Column,
      Error,
      Category,
      Moniker
    }

    private static readonly string FilterErrors;
    private static readonly string FilterWarnings;
    private static readonly string FilterMessages;
    private static readonly string FilterDefault;

    /// <summary>
    /// Builds grid filter expressions over the numeric Category column. For example, FilterWarnings
    /// becomes "[Category] = n", where n is the integer value of ErrorCategory.Warning.
    /// FilterErrors ORs the three error-like categories. FilterDefault tests for -1 and is used
    /// when no category button is pressed, which hides every row whose category is not -1.
    /// </summary>
    static ErrorListControl()
    {
      var formatString = "[{0}] = {1}";
      FilterDefault = String.Format(formatString, CategoryColumnName, -1);
      FilterMessages = String.Format(formatString, CategoryColumnName, (int)ErrorCategory.Message);
      FilterWarnings = String.Format(formatString, CategoryColumnName, (int)ErrorCategory.Warning);
      FilterErrors = String.Format("[{0}] = {1} OR [{0}] = {2} OR [{0}] = {3}", CategoryColumnName,
        (int)ErrorCategory.Error, (int)ErrorCategory.CriticalError, (int)ErrorCategory.SyntaxError);
    }

    /// <summary>
    /// The four counters are kept by AddError, InternalRemoveErrorAt, AdjustCounts and
    /// OnActiveDocumentChanged, and are shown on the toolbar captions.
    /// </summary>
    private int warningCount;
    private int errorCount;
    private int messageCount;
    private int activeDocumentCount;
    /// <summary>
    /// Row index of the last match found by IndexOfError, tried first on the next lookup; -1 means
    /// no cached hit.
    /// </summary>
    private int lastIndexHit = -1;
    /// <summary>
    /// Maps each listed error to its current row index in dtErrors. RemoveErrors rewrites the
    /// entries whenever rows shift.
    /// </summary>
    private Dictionary<IError, int> errorToIndexMap = new Dictionary<IError, int>();
    private Timer timer;
    private System.ComponentModel.IContainer components;
    private GridControl gridControl;
    private GridView gridView;
    private DataTable dtErrors;
    private DataSet dataSet;
    private DataColumn colImage;
    private DataColumn colNumber;
    private DataColumn colDescription;
    private DataColumn colLocation;
    private DataColumn colLine;
    private DataColumn colColumn;
    private DataColumn colError;
    private DataColumn colCategory;
    private DataColumn colMoniker;
    private PopupMenu contextMenu;
    private BarButtonItem miGotoError;
    private BarButtonItem miCopy;
    private BarCheckItem miWordWrap;
    private BarButtonItem miClear;
    private RepositoryItemMemoEdit memoEdit;
    private RepositoryItemTextEdit textEdit;
    private BarButtonItem btnWarnings;
    private BarButtonItem btnErrors;
    private BarButtonItem btnMessages;
    private BarButtonItem btnActiveDocument;
    private BarStaticItem lbDisplayedItemsCount;
    /// <summary>
    /// Stays false until the initial synchronization has loaded the first snapshot. Until then,
    /// add, change and remove events are dropped and the Clear and Go to Error menu items do
    /// nothing.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Cursor in effect before the pointer moved over an HTML link, so it can be restored
    /// afterwards.
    /// </summary>
    private Cursor storedCursor;
    /// <summary>
    /// Moniker of the active document when the filter was last built; OnDocumentChanged compares
    /// against it.
    /// </summary>
    private string activeMoniker;
    private Image errorImage;
    private Image warningImage;
    private Image infoImage;
    /// <summary>
    /// Pending service events, applied in arrival order by timer_Tick.
    /// </summary>
    private Queue<CachedAction> actionCache = new Queue<CachedAction>();

    #region ctor

    /// <summary>
    /// The order matters: InitializeColumns must add the DataTable columns before
    /// InitializeGridView populates grid columns from them. InitializeGridView creates memoEdit and
    /// textEdit before InitializeContextMenu calls LoadFromRegistry, which uses them through
    /// UpdateWordWrap. RequestInitialSynchronization is called only after its handler is attached.
    /// </summary>
    public ErrorListControl()
    {
      InitializeComponent();
      InitializeColumns();
      InitializeStrings();
      InitializeTimer();
      InitializeGridView();
      InitializeContextMenu();
      InitializeBarButtons();
      HelpKeyword = CommonHelpKeywords.ErrorList;

      errorImage = ServiceManager.Images.GetImage((int)ShellImages.ErrorST);
      warningImage = ServiceManager.Images.GetImage((int) ShellImages.WarningST);
      infoImage = ServiceManager.Images.GetImage((int) ShellImages.InfoST);

      IErrorListService errorList = ServiceManager.ErrorList;
      errorList.ErrorsAdded += errorList_errorsAdded;
      errorList.ErrorsChanged += errorList_errorsChanged;
      errorList.ErrorsRemoved += errorList_errorsRemoved;

      ErrorListService errorListService = errorList as ErrorListService;
      if (errorListService != null)
      {
        errorListService.ErrorsSelected += service_ErrorsSelected;
        errorListService.InitialSynchronize += errorList_InitialSynchronize;
        errorListService.RequestInitialSynchronization();
      }

      ServiceManager.Documents.ActiveDocumentChanged += OnActiveDocumentChanged;
      ServiceManager.Documents.DocumentChanged += OnDocumentChanged;
    }

    #endregion

    /// <summary>
    /// Services are looked up with TryGetService so disposal still runs when a service is no longer
    /// registered. SaveToRegistry runs before the bar manager and components are disposed, while
    /// the grid columns still report their widths.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        IDocumentService docService = ServiceManager.TryGetService<IDocumentService>();

        if (docService != null)
        {
          docService.ActiveDocumentChanged -= OnActiveDocumentChanged;
          docService.DocumentChanged -= OnDocumentChanged;
        }

        IErrorListService errorList = ServiceManager.TryGetService<IErrorListService>();

        if (errorList != null)
        {
          errorList.ErrorsAdded -= errorList_errorsAdded;
          errorList.ErrorsChanged -= errorList_errorsChanged;
          errorList.ErrorsRemoved -= errorList_errorsRemoved;

          ErrorListService errorListService = (ErrorListService)errorList;
          errorListService.ErrorsSelected -= service_ErrorsSelected;
          errorListService.InitialSynchronize -= errorList_InitialSynchronize;
        }

        SaveToRegistry();

        if (barManager != null)
        {
          barManager.Dispose();
          barManager = null;
        }

        if (components != null)
        {
          components.Dispose();
        }

      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Reads the IError stored in the hidden Error column of the focused row. It returns null when
    /// no row is selected.
    /// </summary>
    private IError SelectedItem
    {
      get
      {
        if (gridView.SelectedRowsCount > 0)
        {
          return (IError)gridView.GetDataRow(gridView.FocusedRowHandle)[(int)ColumnIndex.Error];
        }
        return null;
      }
    }

    /// <summary>
    /// Saving on hide keeps the layout even if the window is never disposed.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      if (!Visible)
      {
        SaveToRegistry();
      }
      base.OnVisibleChanged(e);
    }

    #region Clipboard

    /// <summary>
    /// An error with no provider counts as navigable; otherwise the provider decides.
    /// </summary>
    private bool CanNavigateToError()
    {
      IError err = SelectedItem;
      return err != null && (err.ErrorProvider == null || err.ErrorProvider.CanNavigate(err));
    }

    /// <summary>
    /// True only while the grid holds keyboard focus and its view has at least one row.
    /// </summary>
    public bool CanCopy
    {
      get
      {
        ColumnView view = null;
        if (ActiveControl == gridControl)
        {
          view = (ColumnView)gridControl.FocusedView;
        }
        return view != null && view.RowCount > 0;
      }
    }

    public bool CanCut
    {
      get { return false; }
    }

    public bool CanPaste
    {
      get { return false; }
    }

    /// <summary>
    /// Builds one line from the focused row, joining visible cell values with spaces. The loop
    /// starts at 1 to skip the image column. The clipboard is left alone when nothing was
    /// collected.
    /// </summary>
    public void Copy()
    {
      StringBuilder sb = new StringBuilder();
      ColumnView view = (ColumnView)gridControl.FocusedView;
      for (int i = 1; i < view.Columns.Count; ++i)
      {
        if (view.Columns[i].Visible)
        {
          sb.Append(view.GetRowCellValue(view.FocusedRowHandle, view.Columns[i]));
          if (i != view.Columns.Count - 1)
          {
            sb.Append(" ");
          }
        }
      }
      if (sb.Length > 0)
      {
        MiscUtils.SetDataToClipboard(sb.ToString(), true);
      }
    }

    public void Cut()
    {
    }

    public void Paste()
    {
    }

    #endregion

    /// <summary>
    /// The row index recorded in the map is Rows.Count - 1 right after the add, so a table of 3
    /// rows gives the new error index 3. Dictionary.Add throws if the same error object is already
    /// listed. Categories other than Warning and the three error kinds are all counted as messages.
    /// </summary>
    private void AddError(IError error)
    {
      DataRow row = dtErrors.NewRow();
      FillErrorDataRow(row, error);
      dtErrors.Rows.Add(row);
      errorToIndexMap.Add(error, dtErrors.Rows.Count - 1);
      if (error.Category == ErrorCategory.Error || error.Category == ErrorCategory.SyntaxError || error.Category == ErrorCategory.CriticalError)
      {
        errorCount++;
      }
      else if (error.Category == ErrorCategory.Warning)
      {
        warningCount++;
      }
      else
      {
        messageCount++;
      }
      // An error belongs to the active document when its moniker matches or when the document
      // itself is its provider.
      IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
      if (activeDocument != null)
      {
        if (error.Moniker == activeDocument.Moniker || error.ErrorProvider == activeDocument)
        {
          activeDocumentCount++;
        }
      }
    }

    /// <summary>
    /// Applies every queued action inside one BeginDataUpdate and BeginLoadData pair, so the grid
    /// refreshes once per batch rather than once per event. The timer is stopped afterwards and is
    /// started again by the next event. miClear_Click also calls this method directly with a null
    /// sender.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
      if (gridControl.GridDisposing || gridControl.IsDisposed)
      {
        timer.Stop();
        return;
      }
      gridView.BeginDataUpdate();
      dtErrors.BeginLoadData();
      while (actionCache.Count > 0)
      {
        actionCache.Dequeue().Go();
      }
      dtErrors.EndLoadData();
      gridView.EndDataUpdate();
      timer.Stop();

      // Restores the focused-row highlight that InternalRemoveErrorAt may have turned off.
      gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
      UpdateHeaderButtons();
    }

    /// <summary>
    /// Captions are rebuilt from the resource format strings, not from the current captions,
    /// because those no longer contain the {0} placeholder after the first formatting.
    /// </summary>
    private void UpdateHeaderButtons()
    {
      btnErrors.Caption = String.Format(ShellRes.ErrorListControl_btnErrors_Caption, errorCount);
      btnWarnings.Caption = String.Format(ShellRes.ErrorListControl_btnWarnings_Caption, warningCount);
      btnMessages.Caption = String.Format(ShellRes.ErrorListControl_btnMessages_Caption, messageCount);
      btnActiveDocument.Caption = String.Format(ShellRes.ErrorListControl_btnActiveDocument_Caption, activeDocumentCount);
      SetDisplayedItems();
    }

    private void SetDisplayedItems()
    {
      // gridView.RowCount counts only rows that pass the active filter; the second number is the
      // total of all three categories.
      lbDisplayedItemsCount.Caption = String.Format(ShellRes.ErrorListControl_lbDisplayedItemsCount_Caption, gridView.RowCount, errorCount + warningCount + messageCount);
    }

    /// <summary>
    /// Used both for new, still-detached rows and for existing rows on change. Line and column
    /// values of zero or less become DBNull, so those cells stay blank.
    /// </summary>
    private void FillErrorDataRow(DataRow row, IError error)
    {
      Image picture;
      if (error.Category == ErrorCategory.Error || error.Category == ErrorCategory.SyntaxError || error.Category == ErrorCategory.CriticalError)
      {
        picture = errorImage;
      }
      else if (error.Category == ErrorCategory.Warning)
      {
        picture = warningImage;
      }
      else
      {
        picture = infoImage;
      }
      object line = DBNull.Value;
      if (error.Line > 0)
      {
        line = error.Line.ToString();
      }
      object column = DBNull.Value;
      if (error.Column > 0)
      {
        column = error.Column.ToString();
      }

      row[(int)ColumnIndex.Image] = picture;
      // The number is assigned only once. A detached new row gets Rows.Count + 1, its 1-based
      // position once added; for example, with 4 rows it gets 5. A changed error keeps its number,
      // which RemoveErrors relies on.
      if (row[(int)ColumnIndex.Number] == null || row[(int)ColumnIndex.Number] == DBNull.Value)
      {
        row[(int)ColumnIndex.Number] = dtErrors.Rows.Count + 1;
      }

      // An HTML description takes precedence when it is present and non-empty, since the
      // description editors draw HTML.
      IHtmlError htmlError = error as IHtmlError;
      row[(int)ColumnIndex.Description] = htmlError != null && !String.IsNullOrEmpty(htmlError.HtmlDescription)
                                            ?  htmlError.HtmlDescription : error.Description;
      row[(int)ColumnIndex.Location] = error.Location;
      row[(int)ColumnIndex.Line] = line;
      row[(int)ColumnIndex.Column] = column;
      row[(int)ColumnIndex.Error] = error;
      row[(int)ColumnIndex.Category] = error.Category;
      row[(int)ColumnIndex.Moniker] = error.Moniker;
    }

    /// <summary>
    /// Only the first error in the event is selected.
    /// </summary>
    private void service_ErrorsSelected(object sender, ErrorListEventArgs e)
    {
      SelectError(e.Errors[0]);
    }

    /// <summary>
    /// IndexOfError returns a DataTable index, which GetRowHandle converts to a grid row handle.
    /// The method returns quietly when either step finds nothing.
    /// </summary>
    private void SelectError(IError error)
    {
      int indx = IndexOfError(error);
      if (indx < 0)
      {
        return;
      }
      int handle = gridView.GetRowHandle(indx);
      if (handle == GridControl.InvalidRowHandle)
      {
        return;
      }
      gridView.FocusedRowHandle = handle;
      gridView.ClearSelection();
      gridView.SelectRow(handle);
    }

    /// <summary>
    /// Widths are stored as space-separated integers in column order; values beyond the grid's
    /// column count are ignored. A missing wrap value reads as null, and Convert.ToBoolean turns
    /// null into false.
    /// </summary>
    private void LoadFromRegistry()
    {
      RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\Error List");
      if (key != null)
      {
        string[] columnArray;
        string columnWidths = (string)key.GetValue(WidthKey);
        if (columnWidths != null && columnWidths != "")
        {
          columnArray = columnWidths.Split(' ');
          for (int i = 0; i < columnArray.Length; ++i)
          {
            if (i >= gridView.Columns.Count)
            {
              break;
            }
            gridView.Columns[i].Width = Convert.ToInt32(columnArray[i]);
          }
        }

        miWordWrap.Checked = Convert.ToBoolean((string)key.GetValue(WrapKey));
        UpdateWordWrap();
        key.Close();
      }
    }

    /// <summary>
    /// The whole subkey tree is deleted and recreated, so only the two values written here remain.
    /// The bool wrap flag is stored as its string form, which is why LoadFromRegistry casts to
    /// string. Exceptions are traced, not rethrown, so a registry failure does not stop Dispose or
    /// hiding.
    /// </summary>
    private void SaveToRegistry()
    {
      string path = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Tool Windows\\Error List";
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.OpenSubKey(path);
        if (key != null)
        {
          key.Close();
          Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        key = Registry.CurrentUser.CreateSubKey(path);

        string columnWidths = "";
        for (int i = 0; i < gridView.Columns.Count; ++i)
        {
          if (columnWidths != "")
          {
            columnWidths += " ";
          }
          columnWidths += gridView.Columns[i].Width.ToString();
        }

        key.SetValue(WidthKey, columnWidths);

        key.SetValue(WrapKey, miWordWrap.Checked);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      finally
      {
        if (key != null)
          key.Close();
      }
    }

    /// <summary>
    /// Decrements the counters for the row's category and active-document match, then removes the
    /// row. It does not touch errorToIndexMap or the Number column; RemoveErrors handles both.
    /// </summary>
    private void InternalRemoveErrorAt(int index)
    {
      DataRow row = dtErrors.Rows[index];
      ErrorCategory category = (ErrorCategory)row.ItemArray[(int)ColumnIndex.Category];
      // Checked before the removal, because afterwards the same index refers to the next row.
      bool focus = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle) == index;
      switch (category)
      {
        case ErrorCategory.CriticalError:
        case ErrorCategory.Error:
        case ErrorCategory.SyntaxError:
          errorCount--;
          break;
        case ErrorCategory.Warning:
          warningCount--;
          break;
        case ErrorCategory.Message:
          messageCount--;
          break;
      }
      IError error = (IError)row.ItemArray[(int)ColumnIndex.Error];
      IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
      if (activeDocument != null)
      {
        if (error.Moniker == activeDocument.Moniker || error.ErrorProvider == activeDocument)
        {
          activeDocumentCount--;
        }
      }
      dtErrors.Rows.RemoveAt(index);
      // Turning the focused-row appearance off keeps the row that inherits the focus from looking
      // selected. timer_Tick, InitialSynchronize and MouseDown turn it back on.
      if (focus)
      {
        gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
      }
    }

    /// <summary>
    /// Compares object references in the Error column. The cached last hit is tried first, then the
    /// table is scanned from the end backwards. On a miss the method returns -1 and leaves
    /// lastIndexHit at -1.
    /// </summary>
    private int IndexOfError(IError error)
    {
      int max = dtErrors.Rows.Count;
      if (lastIndexHit >= 0 && lastIndexHit < max)
      {
        if (dtErrors.Rows[lastIndexHit][(int)ColumnIndex.Error] == error)
        {
          return lastIndexHit;
        }
      }
      lastIndexHit = max - 1;
      while (lastIndexHit >= 0)
      {
        if (dtErrors.Rows[lastIndexHit][(int)ColumnIndex.Error] == error)
        {
          return lastIndexHit;
        }
        lastIndexHit--;
      }
      return -1;
    }

    /// <summary>
    /// Takes row indexes from errorToIndexMap. Before the call, every row's Number equals its index
    /// + 1, an invariant kept by FillErrorDataRow and by the renumbering here. For example, with
    /// rows numbered 1 to 5 and indexes [1, 3] to remove: the row numbered 2 is removed, the row
    /// numbered 3 is renumbered 2 at index 1, the row numbered 4 is removed, and the row numbered 5
    /// becomes 3.
    /// </summary>
    private void RemoveErrors(List<int> removedErrors)
    {
      if (gridControl.GridDisposing)
      {
        return;
      }
      // Sorting lets a single forward pass match removals in row order, starting at the lowest
      // removed index, since rows before it never move.
      removedErrors.Sort();
      try
      {
        int removedIndex = 0;
        int i = removedErrors[0];
        while (i < dtErrors.Rows.Count)
        {
          // A row is removed when its unchanged Number is the next pending index + 1. Otherwise
          // the row is shifted into place, gets its new Number, and its map entry is updated.
          if (removedIndex < removedErrors.Count && (removedErrors[removedIndex] + 1) == (int)dtErrors.Rows[i][(int)ColumnIndex.Number])
          {
            errorToIndexMap.Remove((IError)dtErrors.Rows[i][(int)ColumnIndex.Error]);
            InternalRemoveErrorAt(i);
            removedIndex++;
          }
          else
          {
            dtErrors.Rows[i][(int)ColumnIndex.Number] = i + 1;
            errorToIndexMap[(IError)dtErrors.Rows[i][(int)ColumnIndex.Error]] = i;
            i++;
          }
        }
      }
      finally
      {
        // The list is cleared even if a step throws.
        removedErrors.Clear();
      }
    }

    /// <summary>
    /// Switches the Description and Location columns between the multi-line HTML memo editor, which
    /// wraps text, and the single-line HTML editor, which trims with an ellipsis. LayoutChanged
    /// recalculates row heights, since RowAutoHeight is on.
    /// </summary>
    private void UpdateWordWrap()
    {
      GridColumn col1 = gridView.Columns[(int)ColumnIndex.Description];
      GridColumn col2 = gridView.Columns[(int)ColumnIndex.Location];
      if (miWordWrap.Checked)
      {
        col1.ColumnEdit = memoEdit;
        col1.AppearanceCell.TextOptions.Trimming = Trimming.Default;
        col1.AppearanceCell.TextOptions.WordWrap = WordWrap.Wrap;
        memoEdit.Appearance.TextOptions.WordWrap = WordWrap.Wrap;

        col2.ColumnEdit = memoEdit;
      }
      else
      {
        col1.ColumnEdit = textEdit;
        col1.AppearanceCell.TextOptions.Trimming = Trimming.EllipsisCharacter;
        col1.AppearanceCell.TextOptions.WordWrap = WordWrap.NoWrap;
        memoEdit.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;

        col2.ColumnEdit = textEdit;
      }
      gridControl.MainView.LayoutChanged();
    }

    /// <summary>
    /// Converts the point to cell-relative coordinates and asks the cell's HTML memo or text view
    /// info for a link there. Returns null when the point is outside a cell or over no link.
    /// </summary>
    private string GetLink(Point location)
    {
      GridHitInfo hi = gridView.CalcHitInfo(location);
      string res = null;
      GridCellInfo cell = gridView.ViewInfo.GetGridCellInfo(hi);
      if (cell != null)
      {
        HtmlTextEditViewInfo editView;
        HtmlMemoEditViewInfo memoView = cell.ViewInfo as HtmlMemoEditViewInfo;
        Point pt = new Point(location.X - cell.Bounds.X, location.Y - cell.Bounds.Y);
        if (memoView != null)
        {
          res = memoView.GetLink(pt);
        }
        else if ((editView = cell.ViewInfo as HtmlTextEditViewInfo) != null)
        {
          res = editView.GetLink(pt);
        }
      }
      return res;
    }

    #region Initialize

    private void InitializeBarButtons()
    {
      barManager.Images = ServiceManager.Images.ImageList;
      btnErrors.ImageIndex = ServiceManager.Images.GetImageIndex((int)ShellImages.ErrorST);
      btnWarnings.ImageIndex = ServiceManager.Images.GetImageIndex((int)ShellImages.WarningST);
      btnMessages.ImageIndex = ServiceManager.Images.GetImageIndex((int)ShellImages.InfoST);
      btnActiveDocument.ImageIndex = ServiceManager.Images.GetImageIndex((int)ShellImages.ActiveDocument);

      // All filter buttons start pressed, so every category is shown at first.
      btnWarnings.Down = true;
      btnErrors.Down = true;
      btnMessages.Down = true;
      btnActiveDocument.Down = true;
    }

    private void InitializeContextMenu()
    {
      contextMenu.Manager = barManager;
      miCopy.Manager = barManager;
      miCopy.ImageIndex = ServiceManager.Images.GetImageIndex((int)ShellImages.Copy);
      miWordWrap.Manager = barManager;
      miClear.Manager = barManager;
      miGotoError.Manager = barManager;

      // The true flag starts a new group, putting a separator before Copy and before Clear All.
      contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miGotoError));
      contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miCopy, true));
      contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miWordWrap));
      contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miClear, true));
      // Runs last so that the grid columns and both editors already exist when saved widths and
      // wrap are applied.
      LoadFromRegistry();
    }

    private void InitializeGridView()
    {
      // In the designer there is no data binding or registry access.
      if (!DesignMode)
      {
        gridControl.DataSource = dtErrors;
        gridView.PopulateColumns(dtErrors);

        // Category, Error and Moniker stay in the table for filtering and lookup but are hidden
        // from view.
        gridView.Columns[(int)ColumnIndex.Category].VisibleIndex = -1;
        gridView.Columns[(int)ColumnIndex.Error].VisibleIndex = -1;
        gridView.Columns[(int)ColumnIndex.Moniker].VisibleIndex = -1;

        GridColumn colImage = gridView.Columns[(int)ColumnIndex.Image];
        GridColumn colNumber = gridView.Columns[(int)ColumnIndex.Number];
        GridColumn colDesription = gridView.Columns[(int)ColumnIndex.Description];
        GridColumn colLocation = gridView.Columns[(int)ColumnIndex.Location];
        GridColumn colLine = gridView.Columns[(int)ColumnIndex.Line];
        GridColumn colColumn = gridView.Columns[(int)ColumnIndex.Column];

        colImage.Width = 16;
        colNumber.Width = 16;
        colDesription.Width = 260;
        colLocation.Width = 180;
        colLine.Width = 50;
        colColumn.Width = 50;

        colImage.OptionsColumn.AllowSize = false;
        colImage.OptionsColumn.FixedWidth = true;
        colNumber.OptionsColumn.FixedWidth = true;

        // Cells cannot take focus and columns cannot be reordered, which keeps grid column
        // positions equal to the ColumnIndex values.
        for (int i = 0; i < gridView.Columns.Count; i++)
        {
          gridView.Columns[i].OptionsColumn.AllowFocus = false;
          gridView.Columns[i].OptionsColumn.AllowMove = false;
        }

        RepositoryItemPictureEdit pictureEdit = new RepositoryItemPictureEdit();
        colImage.OptionsColumn.ShowCaption = false;
        colNumber.OptionsColumn.ShowCaption = false;
        colImage.ColumnEdit = pictureEdit;
        pictureEdit.CustomHeight = 16;
        pictureEdit.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;

        // LinesCount 0 lets the memo editor grow to fit its text. Both editors are read-only and
        // draw HTML so descriptions can show links.
        memoEdit = new RepositoryItemHtmlMemoEdit();
        memoEdit.LinesCount = 0;
        memoEdit.AllowHtmlDraw = DefaultBoolean.True;
        memoEdit.ReadOnly = true;

        textEdit = new RepositoryItemHtmlTextEdit();
        textEdit.AllowHtmlDraw = DefaultBoolean.True;
        textEdit.ReadOnly = true;

        gridControl.RepositoryItems.AddRange(new RepositoryItem[] { memoEdit, textEdit });

        colDesription.ColumnEdit = memoEdit;
        AppearanceObjectEx widthAppearance = colDesription.AppearanceCell;
        widthAppearance.Name = "memoWordWrap";
        widthAppearance.TextOptions.WordWrap = WordWrap.Wrap;
        colLocation.ColumnEdit = memoEdit;
        colLocation.AppearanceCell.Name = "memoWordWrap";

        // At this point the captions are the resource format strings and all counts are zero.
        btnErrors.Caption = String.Format(btnErrors.Caption, errorCount);
        btnWarnings.Caption = String.Format(btnWarnings.Caption, warningCount);
        btnMessages.Caption = String.Format(btnMessages.Caption, messageCount);
        btnActiveDocument.Caption = String.Format(btnActiveDocument.Caption, activeDocumentCount);

        // Errors List > Columns
        RegistryKey softwareKey = null;
        try
        {
          // A machine-wide "Columns" setting for this tool window, read once; failure to open it
          // is traced and ignored.
          softwareKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "ToolWindows\\" + ShellToolWindows.ErrorList.ToString("B"), false);
        }
        catch (Exception exception)
        {
          Tracer.WriteException(exception);
        }

        if (softwareKey != null)
        {
          try
          {
            object registryValue = softwareKey.GetValue("Columns");

            // Only integer registry kinds are accepted. A value of zero leaves all columns
            // visible.
            if (registryValue != null &&
              (registryValue is int ||
              registryValue is UInt32 ||
              registryValue is long ||
              registryValue is UInt64))
            {
              int general = Convert.ToInt32(registryValue);

              if (general != 0)
              {
                // Bit i set keeps column i visible among the first six columns, Image through
                // Column. For example, 0x3D (binary 111101) clears bit 1 and hides the Number
                // column.
                for (int i = 0; i < 6; i++)
                {
                  if ((general & (1 << i)) == 0)
                  {
                    gridView.Columns[i].VisibleIndex = -1;
                  }
                }
              }
            }
          }
          finally
          {
            softwareKey.Close();
          }
        }
      }
    }

    /// <summary>
    /// Coalesces bursts of service events: the first event enables the timer, and all actions
    /// queued before it fires are applied together.
    /// </summary>
    private void InitializeTimer()
    {
      timer = new Timer();
      timer.Interval = 300;
      timer.Enabled = false;
      timer.Tick += timer_Tick;
    }

    /// <summary>
    /// The AddRange order here defines ColumnIndex. The other column names are set from resources
    /// in InitializeStrings.
    /// </summary>
    private void InitializeColumns()
    {
      colError.ColumnName = "Error";
      colCategory.ColumnName = CategoryColumnName;
      colMoniker.ColumnName = MonikerColumnName;

      dtErrors.Columns.AddRange(new DataColumn[] 
      { 
        colImage, colNumber, colDescription, colLocation, colLine, colColumn,
        colError, colCategory, colMoniker 
      });
    }

    /// <summary>
    /// Builds the grid, its bound DataSet and table, the context menu and the toolbar filter
    /// buttons, and wires their event handlers.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.gridControl = new DevExpress.XtraGrid.GridControl();
      this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.dtErrors = new System.Data.DataTable();
      this.colImage = new System.Data.DataColumn();
      this.colNumber = new System.Data.DataColumn();
      this.colDescription = new System.Data.DataColumn();
      this.colLocation = new System.Data.DataColumn();
      this.colLine = new System.Data.DataColumn();
      this.colColumn = new System.Data.DataColumn();
      this.colError = new System.Data.DataColumn();
      this.colCategory = new System.Data.DataColumn();
      this.colMoniker = new System.Data.DataColumn();
      this.dataSet = new System.Data.DataSet();
      this.contextMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.miGotoError = new DevExpress.XtraBars.BarButtonItem();
      this.miCopy = new DevExpress.XtraBars.BarButtonItem();
      this.miWordWrap = new DevExpress.XtraBars.BarCheckItem();
      this.miClear = new DevExpress.XtraBars.BarButtonItem();
      this.btnErrors = new DevExpress.XtraBars.BarButtonItem();
      this.btnWarnings = new DevExpress.XtraBars.BarButtonItem();
      this.btnMessages = new DevExpress.XtraBars.BarButtonItem();
      this.btnActiveDocument = new DevExpress.XtraBars.BarButtonItem();
      this.lbDisplayedItemsCount = new DevExpress.XtraBars.BarStaticItem();
      ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dtErrors)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      this.SuspendLayout();
      // 
      // gridControl
      // 
      this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl.MainView = this.gridView;
      this.gridControl.Name = "gridControl";
      this.gridControl.TabIndex = 0;
      this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
      this.gridControl.DoubleClick += new System.EventHandler(this.gridControl_DoubleClick);
      this.gridControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridControl_KeyDown);
      this.gridControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridControl_KeyUp);
      this.gridControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseDown);
      this.gridControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseUp);
      this.gridControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseMove);
      // 
      // gridView
      // 
      this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
      this.gridView.GridControl = this.gridControl;
      this.gridView.Name = "gridView";
      this.gridView.OptionsBehavior.Editable = false;
      this.gridView.OptionsCustomization.AllowFilter = false;
      this.gridView.OptionsCustomization.AllowGroup = false;
      this.gridView.OptionsMenu.EnableColumnMenu = false;
      this.gridView.OptionsMenu.EnableFooterMenu = false;
      this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
      this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gridView.OptionsView.RowAutoHeight = true;
      this.gridView.OptionsView.ShowGroupPanel = false;
      this.gridView.OptionsView.ShowIndicator = false;
      this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
      this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      // 
      // dtErrors
      // 
      this.dtErrors.TableName = "Errors";
      this.colImage.DataType = typeof(object);
      this.colImage.ColumnName = "Image";
      this.colNumber.DataType = typeof(int);
      this.colNumber.ColumnName = "Number";
      this.colLine.DataType = typeof(int);
      this.colLine.ColumnName = "Line";
      this.colColumn.DataType = typeof(int);
      this.colColumn.ColumnName = "Column";
      this.colError.ColumnMapping = System.Data.MappingType.Element;
      this.colError.DataType = typeof(object);
      this.colCategory.ColumnMapping = System.Data.MappingType.Element;
      this.colCategory.DataType = typeof(int);
      this.colMoniker.DataType = typeof(string);
      this.colMoniker.ColumnMapping = System.Data.MappingType.Element;
      // 
      // Columns
      // 
      this.colDescription.ColumnName = "Description";
      this.colLocation.ColumnName = "Location";
      // 
      // dataSet
      // 
      this.dataSet.DataSetName = "ErrorsDataSet";
      this.dataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.dtErrors});
      // 
      // contextMenu
      // 
      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
      //
      // miGotoError
      //
      this.miGotoError.Id = -1;
      this.miGotoError.Name = "miGotoError";
      this.miGotoError.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miGotoError_Click);
      this.miGotoError.Caption = "&Go to Error";
      // 
      // miCopy
      // 
      this.miCopy.Id = -1;
      this.miCopy.Name = "miCopy";
      this.miCopy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miCopy_Click);
      //
      // miCopy
      //
      this.miCopy.Caption = "&Copy";
      // 
      // miWordWrap
      // 
      this.miWordWrap.Checked = true;
      this.miWordWrap.Id = -1;
      this.miWordWrap.Name = "miWordWrap";
      this.miWordWrap.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miWordWrap_Click);
      //
      // miWordWrap
      //
      this.miWordWrap.Caption = "&Word Wrap";
      //
      // miClear
      //
      this.miClear.Id = -1;
      this.miClear.Name = "miClear";
      this.miClear.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miClear_Click);
      //
      // miClear
      //
      this.miClear.Caption = "C&lear All";
      // 
      // barManager
      // 
      this.barManager.AllowCustomization = false;
      this.barManager.AllowQuickCustomization = false;
      this.barManager.AllowShowToolbarsPopup = false;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnErrors,
            this.btnWarnings,
            this.btnMessages,
            this.btnActiveDocument,
            this.lbDisplayedItemsCount});
      this.barManager.MaxItemId = 5;
      this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
      this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnErrors, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnWarnings, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnMessages, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnActiveDocument, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.lbDisplayedItemsCount, true)});
      this.toolBar.OptionsBar.AllowQuickCustomization = false;
      this.toolBar.OptionsBar.DisableClose = true;
      this.toolBar.OptionsBar.DisableCustomization = true;
      this.toolBar.OptionsBar.DrawDragBorder = false;
      this.toolBar.OptionsBar.UseWholeRow = true;
      //
      // btnErrors
      //
      this.btnErrors.Id = -2;
      this.btnErrors.Name = "btnErrors";
      this.btnErrors.Manager = barManager;
      this.btnErrors.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btnErrors.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btnErrors.ItemClick += FilterButton_ItemClick;
      this.btnErrors.Caption = "{0} Errors";
      //
      // btnWarnings
      //
      this.btnWarnings.Id = 4;
      this.btnWarnings.Name = "btnWarnings";
      this.btnWarnings.Manager = barManager;
      this.btnWarnings.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btnWarnings.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btnWarnings.ItemClick += FilterButton_ItemClick;
      this.btnWarnings.Caption = "{0} Warnings";
      //
      // btnMessages
      //
      this.btnMessages.Id = -3;
      this.btnMessages.Name = "btnMessages";
      this.btnMessages.Manager = barManager;
      this.btnMessages.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btnMessages.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btnMessages.ItemClick += FilterButton_ItemClick;
      this.btnMessages.Caption = "{0} Messages";
      //
      // btnActiveDocument
      //
      this.btnActiveDocument.Id = -4;
      this.btnActiveDocument.Name = "btnActiveDocument";
      this.btnActiveDocument.Manager = barManager;
      this.btnActiveDocument.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btnActiveDocument.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btnActiveDocument.ItemClick += FilterButton_ItemClick;
      this.btnActiveDocument.Caption = "{0} In Active Document";
      //
      // lbDisplayedItemsCount
      //
      this.lbDisplayedItemsCount.Id = -5;
      this.lbDisplayedItemsCount.Name = "lblDesplayedItemsCount";
      this.lbDisplayedItemsCount.Manager = barManager;
      this.lbDisplayedItemsCount.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.lbDisplayedItemsCount.Caption = "{0} of {1} items displayed";
      this.lbDisplayedItemsCount.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      // 
      // ErrorListControl
      // 
      this.Controls.Add(this.gridControl);
      this.Name = "ErrorListControl";
      this.Size = new System.Drawing.Size(771, 570);
      ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dtErrors)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Button captions keep their {0} and {1} placeholders, which are filled in by
    /// InitializeGridView, UpdateHeaderButtons and SetDisplayedItems.
    /// </summary>
    private void InitializeStrings()
    {
      colImage.ColumnName = ShellRes.ErrorListControl_colImage_ColumnName;
      colNumber.ColumnName = ShellRes.ErrorListControl_colNumber_ColumnName;
      colLine.ColumnName = ShellRes.ErrorListControl_colLine_ColumnName;
      colColumn.ColumnName = ShellRes.ErrorListControl_colColumn_ColumnName;
      colDescription.ColumnName = ShellRes.ErrorListControl_colDescription_ColumnName;
      colLocation.ColumnName = ShellRes.ErrorListControl_colLocation_ColumnName;
      miGotoError.Caption = ShellRes.ErrorListControl_miGotoError_Caption;
      miCopy.Caption = ShellRes.ErrorListControl_miCopy_Caption;
      miWordWrap.Caption = ShellRes.ErrorListControl_miWordWrap_Caption;
      miClear.Caption = ShellRes.ErrorListControl_miClear_Caption;
      btnErrors.Caption = ShellRes.ErrorListControl_btnErrors_Caption;
      btnWarnings.Caption = ShellRes.ErrorListControl_btnWarnings_Caption;
      btnMessages.Caption = ShellRes.ErrorListControl_btnMessages_Caption;
      btnActiveDocument.Caption = ShellRes.ErrorListControl_btnActiveDocument_Caption;
      lbDisplayedItemsCount.Caption = ShellRes.ErrorListControl_lbDisplayedItemsCount_Caption;
    }
    #endregion

    #region Events

    /// <summary>
    /// Runs directly during initial synchronization, and later from the action queue.
    /// </summary>
    private void ErrorsAdded(ErrorListEventArgs args)
    {
      for (int i = 0; i < args.Errors.Count; i++)
      {
        AddError(args.Errors[i]);
      }
    }

    /// <summary>
    /// Each error in the event must already be in errorToIndexMap. Indexes are read when the queued
    /// action runs, so earlier queued additions are already mapped.
    /// </summary>
    private void ErrorsRemoved(ErrorListEventArgs args)
    {
      List<int> removedErrors = new List<int>();
      foreach (var error in args.Errors)
      {
        removedErrors.Add(errorToIndexMap[error]);
      }
      RemoveErrors(removedErrors);
    }

    /// <summary>
    /// The counters are first reduced using the category and moniker still stored in the row, then
    /// raised using the updated error. This way a category change, such as warning to error, moves
    /// one count between buttons.
    /// </summary>
    private void ErrorsChanged(ErrorListEventArgs args)
    {
      for (int i = 0; i < args.Errors.Count; i++)
      {
        var index = errorToIndexMap[args.Errors[i]];
        DataRow row = dtErrors.Rows[index];
        AdjustCounts((ErrorCategory)row[(int)ColumnIndex.Category], row[(int)ColumnIndex.Moniker] as string, args.Errors[i], -1);
        FillErrorDataRow(row, args.Errors[i]);
        AdjustCounts(args.Errors[i].Category, args.Errors[i].Moniker, args.Errors[i], 1);
      }
      // Marks the refilled rows as unchanged in the DataSet.
      dataSet.AcceptChanges();
    }

    /// <summary>
    /// The three error kinds share one counter, Warning has its own, and any other category counts
    /// as a message. A match with the active document also moves activeDocumentCount by delta,
    /// which callers pass as -1 or +1.
    /// </summary>
    private void AdjustCounts(ErrorCategory category, string moniker, IError error, int delta)
    {
      if (category == ErrorCategory.Error || category == ErrorCategory.SyntaxError || category == ErrorCategory.CriticalError)
      {
        errorCount += delta;
      }
      else if (category == ErrorCategory.Warning)
      {
        warningCount += delta;
      }
      else
      {
        messageCount += delta;
      }
      IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
      if (activeDocument != null && (moniker == activeDocument.Moniker || error.ErrorProvider == activeDocument))
      {
        activeDocumentCount += delta;
      }
    }

    /// <summary>
    /// Rebuilds the filter when the active document's moniker differs from the one used in the
    /// current filter, but only while the active-document filter is on.
    /// </summary>
    private void OnDocumentChanged(IDocument document)
    {
      if (btnActiveDocument.Down && document == ServiceManager.Documents.ActiveDocument
        && !String.Equals(document.Moniker, activeMoniker, StringComparison.Ordinal))
      {
        FilterButton_ItemClick(this, null);
      }
    }

    /// <summary>
    /// The active-document count is recomputed from scratch over every row, because the set of
    /// matching errors depends entirely on which document is active.
    /// </summary>
    private void OnActiveDocumentChanged(object sender, EventArgs e)
    {
      activeDocumentCount = 0;
      if (dtErrors.Rows != null)
      {
        var activeDocument = ServiceManager.Documents.ActiveDocument;
        foreach (DataRow dataRow in dtErrors.Rows)
        {
          IError error = (IError)dataRow.ItemArray[(int)ColumnIndex.Error];
          if (activeDocument != null && (error.Moniker == activeDocument.Moniker ||
                      error.ErrorProvider == activeDocument))
          {
            activeDocumentCount++;
          }
        }
      }

      // Update header buttons
      UpdateHeaderButtons();

      // Apply filter
      FilterButton_ItemClick(this, null);
    }

    /// <summary>
    /// Loads the snapshot without the timer and sets initialized, so events after this point are
    /// queued.
    /// </summary>
    private void errorList_InitialSynchronize(object sender, ErrorListEventArgs e)
    {
      if (gridControl.GridDisposing || gridControl.IsDisposed)
      {
        return;
      }
      gridView.BeginDataUpdate();
      dtErrors.BeginLoadData();
      ErrorsAdded(e);
      initialized = true;
      dtErrors.EndLoadData();
      gridView.EndDataUpdate();

      gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
      UpdateHeaderButtons();
    }

    /// <summary>
    /// These three handlers only queue work. The grid changes later on the timer tick, in the same
    /// order as the events.
    /// </summary>
    private void errorList_errorsAdded(object sender, ErrorListEventArgs e)
    {
      if (initialized)
      {
        timer.Enabled = true;
        actionCache.Enqueue(new CachedAction(ErrorsAdded, e));
      }
    }

    private void errorList_errorsChanged(object sender, ErrorListEventArgs e)
    {
      if (initialized)
      {
        timer.Enabled = true;
        actionCache.Enqueue(new CachedAction(ErrorsChanged, e));
      }
    }

    private void errorList_errorsRemoved(object sender, ErrorListEventArgs e)
    {
      if (initialized)
      {
        timer.Enabled = true;
        actionCache.Enqueue(new CachedAction(ErrorsRemoved, e));
      }
    }

    /// <summary>
    /// The cursor position is checked so a double-click outside row cells does not navigate.
    /// </summary>
    private void gridControl_DoubleClick(object sender, EventArgs e)
    {
      if (gridView.SelectedRowsCount > 0)
      {
        Point pt = gridControl.PointToClient(Cursor.Position);
        if (gridView.CalcHitInfo(pt).InRowCell && CanNavigateToError())
        {
          ((ErrorListService)ServiceManager.ErrorList).NavigateToError(SelectedItem);
        }
      }
    }

    private void gridControl_KeyDown(object sender, KeyEventArgs e)
    {
      if (gridView.SelectedRowsCount > 0)
      {
        if (e.KeyCode == Keys.Return && CanNavigateToError())
        {
          ((ErrorListService)ServiceManager.ErrorList).NavigateToError(SelectedItem);
        }
      }
    }

    /// <summary>
    /// Turns the focused-row highlight back on once the user clicks a real row.
    /// </summary>
    private void gridControl_MouseDown(object sender, MouseEventArgs e)
    {
      Point pt = gridControl.PointToClient(Cursor.Position);
      if (gridView.CalcHitInfo(pt).RowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
      {
        gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
      }
    }

    /// <summary>
    /// A right click opens the context menu over rows or the empty area below them. A left click
    /// over an HTML link in a cell opens that link.
    /// </summary>
    private void gridControl_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        GridHitInfo info = gridView.CalcHitInfo(e.Location);
        if (info.InRow || info.HitTest == GridHitTest.EmptyRow)
        {
          contextMenu.ShowPopup(Cursor.Position);
        }
      }
      else if (e.Button == MouseButtons.Left)
      {
        string link = GetLink(e.Location);
        if (!String.IsNullOrEmpty(link))
        {
          MiscUtils.OpenLinkNewWindow(link);
        }
      }
    }

    /// <summary>
    /// Switches to a hand cursor over links. The original cursor is stored only once, so repeated
    /// moves over a link do not overwrite it.
    /// </summary>
    private void gridControl_MouseMove(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.None)
      {
        if (String.IsNullOrEmpty(GetLink(e.Location)))
        {
          if (storedCursor != null)
          {
            Cursor = storedCursor;
          }
          storedCursor = null;
        } else {
          if (storedCursor == null) {
            storedCursor = Cursor;
          }
          Cursor = Cursors.Hand;
        }
      }
    }

    private void miCopy_Click(object sender, ItemClickEventArgs e)
    {
      Copy();
    }

    private void miWordWrap_Click(object sender, ItemClickEventArgs e)
    {
      UpdateWordWrap();
    }

    /// <summary>
    /// After asking the service to clear, it schedules timer_Tick through SyncInvoke so whatever is
    /// queued is applied without waiting for the timer interval.
    /// </summary>
    private void miClear_Click(object sender, ItemClickEventArgs e)
    {
      if (initialized)
      {
        ServiceManager.ErrorList.Clear();
        ServiceManager.SyncInvoke.BeginInvoke(new EventHandler(timer_Tick), new object[] { null, EventArgs.Empty });
      }
    }

    private void miGotoError_Click(object sender, ItemClickEventArgs e)
    {
      if (initialized)
      {
        ((ErrorListService)ServiceManager.ErrorList).NavigateToError(SelectedItem);
      }
    }

    /// <summary>
    /// Clear All is enabled only while the current filter shows at least one row.
    /// </summary>
    private void contextMenu_Popup(object sender, EventArgs e)
    {
      miCopy.Enabled = CanCopy;
      miGotoError.Enabled = gridView.SelectedRowsCount > 0 && CanNavigateToError();
      miClear.Enabled = gridView.RowCount > 0;
    }

    private void gridControl_KeyUp(object sender, KeyEventArgs e)
    {
      // The Apps (context menu) key opens the menu at the grid's top-left corner.
      if (e.KeyCode == Keys.Apps)
      {
        contextMenu.ShowPopup(gridControl.PointToScreen(new Point(0, 0)));
      }
    }

    /// <summary>
    /// ORs the filters of the pressed category buttons. With the active-document button pressed and
    /// a document open, the result is wrapped in parentheses and ANDed with a Moniker test, where
    /// single quotes are doubled for the filter syntax: a moniker a'b gives "(…) AND [Moniker] =
    /// 'a''b'". When no category button is pressed, FilterDefault is used. Internal callers pass
    /// null for e, which is not read.
    /// </summary>
    private void FilterButton_ItemClick(object sender, ItemClickEventArgs e)
    {
      StringBuilder filterString = new StringBuilder();

      if (btnErrors.Down)
      {
        filterString.Append(FilterErrors);
      }
      if (btnWarnings.Down)
      {
        if (filterString.Length == 0)
        {
          filterString.Append(FilterWarnings);
        }
        else
        {
          filterString.Append(" OR ").Append(FilterWarnings);
        }
      }
      if (btnMessages.Down)
      {
        if (filterString.Length == 0)
        {
          filterString.Append(FilterMessages);
        }
        else
        {
          filterString.Append(" OR ").Append(FilterMessages);
        }
      }

      IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
      if (activeDocument == null)
      {
        activeMoniker = null;
      }
      else
      {
        activeMoniker = activeDocument.Moniker;
      }
      if (btnActiveDocument.Down && activeMoniker != null && filterString.Length > 0)
      {
        filterString.Insert(0, '(').Insert(filterString.Length, ')')
                           .Append(" AND [").Append(MonikerColumnName).Append("] = '").Append(activeMoniker.Replace("'", "''"))
                           .Append('\'');
      }
      gridView.ActiveFilterString = filterString.Length == 0 ? FilterDefault : filterString.ToString();
      SetDisplayedItems();
    }

    #endregion

    /// <summary>
    /// Pairs one of the ErrorsAdded, ErrorsChanged or ErrorsRemoved handlers with its event
    /// arguments until timer_Tick calls Go.
    /// </summary>
    private class CachedAction
    {
      public Action<ErrorListEventArgs> Action;
      public ErrorListEventArgs Args;

      public CachedAction(Action<ErrorListEventArgs> action, ErrorListEventArgs args)
      {
        Action = action;
        Args = args;
      }

      public void Go()
      {
        Action(Args);
      }
    }

    delegate void RemoveCachedErrorsDelegate();
  }
}
