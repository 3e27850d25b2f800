namespace GSh7ompThVUs5l9x7G
{
  /// <summary>
  /// The help key of the new Perforce workspace dialog under the name 053's form reads; the key is 052's.
  /// </summary>
  internal static class HelpKeywords
  {
    public static string NewWorkspaceFormName { get { return P2c4.HelpKeywords.NewWorkspaceForm; } }
  }
}
