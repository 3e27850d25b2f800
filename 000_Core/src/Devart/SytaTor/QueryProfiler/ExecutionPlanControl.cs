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
    private ProfilerHistoryElement run;

    public ExecutionPlanControl(SqlProfilerControl profilerControl) : base(null)
    {
      this.profilerControl = profilerControl;
    }

    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      run = profilerResult;
      ShowInfo(ProfilerHistoryConverter.ToSerialized(profilerResult), new Devart.SytaTor.ProfilerElement(element.Name, element.Data), headerText);
    }

    /// <summary>A plan row's description and picture come from the profiler control (its IProfilerElementInfoProvider, which the MySQL control answers), not from 002's SqlProfiler, which this view is not given.</summary>
    protected override string GetEntityDescription(object entity)
    {
      return profilerControl.GetDescription(run, entity);
    }

    protected override int GetEntityImageIndex(object entity)
    {
      return profilerControl.GetImageIndex(ProfilerElementType.ExecutionPlan, entity);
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
