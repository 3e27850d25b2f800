namespace Devart.Data.MailChimp
{
  /// <summary>
  /// How the list members' merge fields of all lists become columns (the "Merge Fields Detection
  /// Behavior" setting, JoinCommon by default): none, the fields every list shares, or all of them.
  /// </summary>
  public enum MergeFieldsDetectionBehavior
  {
    None,
    JoinCommon,
    JoinAll
  }
}
