namespace Devart.SytaTor.ScriptSupport.SqlServer
{
  /// <summary>
  /// Strings of the SQL Server script support that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class SqlScriptSupportSR
  {
    public static string ErrorMessage_ExtendedPropertyInvalidType
    {
      get { return "ErrorMessage_ExtendedPropertyInvalidType"; }
    }

    public static string ErrorMessage_IndexInvalidBoundaries
    {
      get { return "ErrorMessage_IndexInvalidBoundaries"; }
    }

    public static string ErrorMessage_InvalidDataCompressionValue
    {
      get { return "ErrorMessage_InvalidDataCompressionValue"; }
    }

    public static string ErrorMessage_InvalidHistoryPeriod
    {
      get { return "ErrorMessage_InvalidHistoryPeriod"; }
    }

    public static string ErrorMessage_InvalidProcedureParameters
    {
      get { return "ErrorMessage_InvalidProcedureParameters"; }
    }
  }
}
