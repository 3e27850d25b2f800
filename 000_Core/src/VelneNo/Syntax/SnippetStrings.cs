namespace VelneNo.Syntax
{
  /// <summary>
  /// The syntax engine's fixed strings (snippet and token names, separators, prefixes). No
  /// resource holds their texts, so each string member answers its own name, the same each time
  /// (token and annotation names registered and looked up through it still meet).
  /// RefreshInterval is the completion hint's refresh timer interval in milliseconds and a4 the
  /// hit count a processed caret hit leaves in CaretState.count.
  /// </summary>
  internal static class SnippetStrings
  {
    public static int RefreshInterval
    {
      get { return 500; }
    }

    public static int a4
    {
      get { return 1; }
    }

    public static string a0
    {
      get { return "a0"; }
    }

    public static string a1
    {
      get { return "a1"; }
    }

    public static string a2
    {
      get { return "a2"; }
    }

    public static string ak
    {
      get { return "ak"; }
    }

    public static string p
    {
      get { return "p"; }
    }

    public static string r
    {
      get { return "r"; }
    }

    public static string u
    {
      get { return "u"; }
    }

    public static string tempSQL_col
    {
      get { return "tempSQL_col"; }
    }

    public static string tempSQL_tab
    {
      get { return "tempSQL_tab"; }
    }

    public static string DisplayNamePrefix
    {
      get { return "DisplayNamePrefix"; }
    }

    public static string DisplayNameSuffix
    {
      get { return "DisplayNameSuffix"; }
    }

    public static string DescriptionSeparator
    {
      get { return "DescriptionSeparator"; }
    }
  }
}
