namespace Devart.SytaTor
{
  /// <summary>The query builder's strings (its diagram's commands compare field names with AllColumns).</summary>
  public static partial class DbStringsRes
  {
    /// <summary>The name of a table's all-columns field: the asterisk, as the select list's column sources name it.</summary>
    public static string AllColumns
    {
      get { return "*"; }
    }

    public static string PropertiesCaption
    {
      get { return "PropertiesCaption"; }
    }

    public static string NewSubQuery
    {
      get { return "NewSubQuery"; }
    }

    public static string RootQuery
    {
      get { return "RootQuery"; }
    }

    public static string SortAscCmdText
    {
      get { return "SortAscCmdText"; }
    }

    public static string SortAscCmdToolTip
    {
      get { return "SortAscCmdToolTip"; }
    }

    public static string SortDescCmdText
    {
      get { return "SortDescCmdText"; }
    }

    public static string SortDescCmdToolTip
    {
      get { return "SortDescCmdToolTip"; }
    }

    public static string UnnamedQuery
    {
      get { return "UnnamedQuery"; }
    }
  }
}
