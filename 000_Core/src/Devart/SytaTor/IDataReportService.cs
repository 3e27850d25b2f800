using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes a data report from a document's data (the report designer's wizard).</summary>
  public interface IDataReportService
  {
    void CreateReport(IDocument document);
  }
}
