namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The outcome of one record of an ExactTarget Create, Update or Delete call, as
  /// ExactTargetConnection.ParseResults reads it from a Results element: a failed record carries
  /// the service's message, a successful one the record's key values in key column order.
  /// </summary>
  internal sealed class SoapResult
  {
    private readonly bool success;
    private readonly string message;
    private readonly string[] results;

    public SoapResult(string message)
    {
      this.message = message;
      this.results = new string[0];
    }

    public SoapResult(string[] results)
    {
      this.success = true;
      this.message = string.Empty;
      this.results = results;
    }

    public bool Success { get { return success; } }

    public string Message { get { return message; } }

    public string[] Results { get { return results; } }
  }
}
