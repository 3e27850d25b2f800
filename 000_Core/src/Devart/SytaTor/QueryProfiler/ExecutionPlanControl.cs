using DevExpress.XtraPrinting;

namespace Devart.SytaTor.QueryProfiler
{
  /// <summary>
  /// The query profiler's plan table view, as 005's SqlProfilerControl makes it with itself: 002's execution
  /// plan tree, showing the query profiler's elements (IQueryProfilerElement).
  /// </summary>
  public class ExecutionPlanControl : Devart.SytaTor.ExecutionPlanControl, IProfilerElementView
  {
    private readonly SqlProfilerControl profilerControl;

    public ExecutionPlanControl(SqlProfilerControl profilerControl) : base(null)
    {
      this.profilerControl = profilerControl;
    }

    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      ShowInfo(ProfilerHistoryConverter.ToSerialized(profilerResult), new Devart.SytaTor.ProfilerElement(element.Name, element.Data), headerText);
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
  }
}
