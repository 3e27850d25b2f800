namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// Texts of 020's source control forms (the link wizard's link page) that no resource file holds: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class SourceControlRes
  {
    public static string LinkPage_gbModel_Text
    {
      get { return "LinkPage_gbModel_Text"; }
    }

    public static string LinkPage_lbConnection_Text
    {
      get { return "LinkPage_lbConnection_Text"; }
    }

    public static string LinkPage_lbDatabase_Text
    {
      get { return "LinkPage_lbDatabase_Text"; }
    }

    public static string LinkPage_lbDedicatedDescription_Text
    {
      get { return "LinkPage_lbDedicatedDescription_Text"; }
    }

    public static string LinkPage_lbSharedDescription_Text
    {
      get { return "LinkPage_lbSharedDescription_Text"; }
    }

    public static string LinkPage_lbSourceControlRepository_Text
    {
      get { return "LinkPage_lbSourceControlRepository_Text"; }
    }

    public static string LinkPage_rbDedicated_Properties_Caption
    {
      get { return "LinkPage_rbDedicated_Properties_Caption"; }
    }

    public static string LinkPage_rbShared_Properties_Caption
    {
      get { return "LinkPage_rbShared_Properties_Caption"; }
    }
  }
}
