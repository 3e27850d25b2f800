namespace Devart.SytaTor.ZalbeLia.Integration
{
  /// <summary>
  /// The expressions that the window and document title templates hold (TitleOptionGroup's
  /// default templates name them).
  /// </summary>
  public static class TitleExpressions
  {
    public static RecordInfo[] GetWindowTitleExpressions()
    {
      return new[] { Expression("Project"), Expression("File"), Expression("Server"), Expression("Database"), Expression("User") };
    }

    public static RecordInfo[] GetDocumentTitleExpressions()
    {
      return new[] { Expression("File"), Expression("Server"), Expression("Database"), Expression("User") };
    }

    private static RecordInfo Expression(string caption)
    {
      return new RecordInfo("$" + caption + "$", caption);
    }
  }
}
