using System;
using System.Collections.Generic;
using System.Data;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPrinting;

namespace Devart.SytaTor.QueryProfiler
{
  /// <summary>
  /// The query profiler's status view (005's SqlProfilerControl makes it empty and then calls Initialize with
  /// itself; 006's MySQL status views derive from it): 002's status grid, showing and comparing the query
  /// profiler's elements (IQueryProfilerElement) and naming the runs by the query profiler control.
  /// </summary>
  public class SqlProfilerStatusControl : Devart.SytaTor.SqlProfilerStatusControl, IProfilerElementView
  {
    private SqlProfilerControl profilerControl;

    public SqlProfilerStatusControl() : base(null, null)
    {
    }

    public void Initialize(SqlProfilerControl profilerControl)
    {
      this.profilerControl = profilerControl;
    }

    protected CustomGridView VariablesView
    {
      get { return dgVariablesView; }
    }

    /// <summary>The run of the focused value column in a comparison.</summary>
    public new ProfilerHistoryElement SelectedResult
    {
      get { return dgVariablesView.FocusedColumn == null ? null : dgVariablesView.FocusedColumn.Tag as ProfilerHistoryElement; }
    }

    public void ShowInfo(ProfilerHistoryElement result, IQueryProfilerElement element, string headerText)
    {
      ShowInfo(ProfilerHistoryConverter.ToSerialized(result), new Devart.SytaTor.ProfilerElement(element.Name, element.Data), headerText);
    }

    public void CompareElements(IList<IQueryProfilerElement> results, string headerText)
    {
      IsCompare = true;
      ShowResultsTableInternal(CompareResults(results), headerText);
      int index; // value1, value2...: the runs' values (a single run's value column may stay in the grid, hidden)
      foreach (GridColumn col in dgVariablesView.Columns)
      {
        if (col.FieldName == "variable_name")
        {
          col.MinWidth = 150;
          col.Caption = ProviderSR.ProfilerStatusControl_Name_Caption;
          col.Tag = RunOf(results[0]);
        }
        else if (col.FieldName.StartsWith("value", StringComparison.Ordinal) && int.TryParse(col.FieldName.Substring("value".Length), out index))
        {
          ProfilerHistoryElement result = RunOf(results[index - 1]);
          col.Caption = profilerControl.GetHistoryElementName(result);
          col.Tag = result;
        }
        else if (col.FieldName == "DescriptionField")
        {
          col.Caption = ProviderSR.ProfilerStatusControl_Description_Caption;
          col.ColumnEdit = new RepositoryItemMemoEdit();
        }
        else
          col.Visible = false;
      }
      dgVariablesView.BestFitColumns();
    }

    /// <summary>The runs' status tables merged on the variable name; a value that differs is ranked as 002's status view ranks it.</summary>
    protected virtual DataTable CompareResults(IList<IQueryProfilerElement> results)
    {
      var tables = new List<DataTable>();
      foreach (IQueryProfilerElement result in results)
        tables.Add((DataTable)result.Data);
      return SqlProfiler.MergeTablesForComparison(tables, new List<string> { "value" }, 0, (key, x, y) =>
      {
        if (Equals(x, y))
          return ProfilerDifference.Nonsignificant;
        try
        {
          return Convert.ToInt64(x ?? 0) <= Convert.ToInt64(y ?? 0) ? ProfilerDifference.Greater : ProfilerDifference.Lesser;
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
          return ProfilerDifference.Any; // a text or decimal value that differs
        }
      });
    }

    /// <summary>Prints the grid or tree with the query text of a single run where the control allows it (005's print, not 002's option group).</summary>
    protected override void Print(IPrintable printableComponent)
    {
      SqlProfilerPrinting printing = GetTunedPrinting(printableComponent, true);
      printing.SetMarginalText(HeaderText);
      if (!IsCompare && profilerControl.AllowPrintQueryText && ProfilerResult != null)
        printing.SetReportText(SR.ProfilerSqlQuery, ProfilerResult.SqlText);
      printing.ShowPrintPreview();
    }

    private static ProfilerHistoryElement RunOf(IQueryProfilerElement element)
    {
      while (element.Parent != null)
        element = element.Parent;
      return (ProfilerHistoryElement)element;
    }
  }
}
