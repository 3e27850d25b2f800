using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes a data report from a document's data (the report designer's wizard).</summary>
  [Guid("14aa9fee-78ea-4f7c-8d4b-4dfb53551e49")]
  public interface IDataReportService
  {
    void CreateReport(IDocument document);
  }
}
