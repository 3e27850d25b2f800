namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>What the copy database task does on an error, and whether it writes its report to a log file.</summary>
  public class ErrorHandlingInfo
  {
    public ErrorHandlingMode HandlingType { get; set; }

    public bool WriteReportToLogFile { get; set; }

    public string LogFilePath { get; set; }
  }
}
