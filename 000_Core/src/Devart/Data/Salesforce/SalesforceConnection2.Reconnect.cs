namespace Devart.Data.Salesforce
{
  /// <summary>
  /// Open's second attempt: the pooled sessions are dropped (one of them may have expired) and the
  /// connection opens once more on a new session.
  /// </summary>
  internal partial class SalesforceConnection2
  {
    private bool Reconnect()
    {
      try
      {
        GetMonitor().ClearAllPools();
        base.Open();
        return true;
      }
      catch (System.Exception)
      {
        return false;
      }
    }
  }
}
