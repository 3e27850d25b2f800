// Stand-in for the report designer's data report service (its module is in no file): the report shows the rows of
// the document's Data view as a table, in the print preview of the profiler's Print (SqlProfilerPrinting).
using Devart.Shell;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor
{
  public class DataReportService : IDataReportService
  {
    public void CreateReport(IDocument document)
    {
      IDataView data = document.Views["Data"] == null ? null : document.Views["Data"].Control as IDataView;
      using (GridControl grid = new GridControl())
      {
        grid.MainView = new GridView(grid);
        grid.DataSource = data == null ? null : data.DataTable;
        using (SqlProfilerPrinting printing = new SqlProfilerPrinting(grid))
          printing.ShowPrintPreview();
      }
    }
  }
}
