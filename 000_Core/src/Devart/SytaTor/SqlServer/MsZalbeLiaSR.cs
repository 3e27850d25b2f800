namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The SQL Server completion add-in's strings (027: its Advanced and General option pages, its object
  /// navigation), whose resources were not shipped: each property answers its own key, the same each time.
  /// </summary>
  internal static class MsZalbeLiaSR
  {
    internal static string CannotFindObjectToOpen
    {
      get { return "CannotFindObjectToOpen"; }
    }

    internal static string CannotFindScriptObjectToOpen
    {
      get { return "CannotFindScriptObjectToOpen"; }
    }

    internal static string DetectServerChangesOptionRestriction
    {
      get { return "DetectServerChangesOptionRestriction"; }
    }

    internal static string ObjectToOpenNotSupport
    {
      get { return "ObjectToOpenNotSupport"; }
    }

    internal static string ZalbeLiaAdvancedPage_IncludeDefaultSchema
    {
      get { return "ZalbeLiaAdvancedPage_IncludeDefaultSchema"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteIdentifiers
    {
      get { return "ZalbeLiaAdvancedPage_QuoteIdentifiers"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteWhenNeeded
    {
      get { return "ZalbeLiaAdvancedPage_QuoteWhenNeeded"; }
    }
  }
}
