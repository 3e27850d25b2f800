namespace Devart.SytaTor
{
  /// <summary>
  /// The UI strings of the query builder's advanced options (name qualification and quoting), whose resources were not
  /// shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UIRes
  {
    internal static string AdvancedOptions_AdvancedSettings
    {
      get { return "AdvancedOptions_AdvancedSettings"; }
    }

    internal static string AdvancedOptions_BacktickingIsRequired
    {
      get { return "AdvancedOptions_BacktickingIsRequired"; }
    }

    internal static string AdvancedOptions_BracketingIsRequired
    {
      get { return "AdvancedOptions_BracketingIsRequired"; }
    }

    internal static string AdvancedOptions_EncloseIdentifiersInBackticks
    {
      get { return "AdvancedOptions_EncloseIdentifiersInBackticks"; }
    }

    internal static string AdvancedOptions_EncloseIdentifiersInSquareBrackets
    {
      get { return "AdvancedOptions_EncloseIdentifiersInSquareBrackets"; }
    }

    internal static string AdvancedOptions_QuoteIdentifiers
    {
      get { return "AdvancedOptions_QuoteIdentifiers"; }
    }

    internal static string AdvancedOptions_QuotingIsRequired
    {
      get { return "AdvancedOptions_QuotingIsRequired"; }
    }

    internal static string AdvancedOptions_chkIncludeDefaultSchema_Text
    {
      get { return "AdvancedOptions_chkIncludeDefaultSchema_Text"; }
    }

    internal static string AdvancedOptions_chkQualifyColumnNameWithAlias_Text
    {
      get { return "AdvancedOptions_chkQualifyColumnNameWithAlias_Text"; }
    }

    internal static string AdvancedOptions_chkQualifyColumnName_Text
    {
      get { return "AdvancedOptions_chkQualifyColumnName_Text"; }
    }

    internal static string AdvancedOptions_lbWithDatabaseExample_Text
    {
      get { return "AdvancedOptions_lbWithDatabaseExample_Text"; }
    }

    internal static string AdvancedOptions_lbWithSchemaExample_Text
    {
      get { return "AdvancedOptions_lbWithSchemaExample_Text"; }
    }

    internal static string AdvancedOptions_lbWithTableExample_Text
    {
      get { return "AdvancedOptions_lbWithTableExample_Text"; }
    }

    internal static string AdvancedOptions_rbQuoteAlways_Text
    {
      get { return "AdvancedOptions_rbQuoteAlways_Text"; }
    }

    internal static string AdvancedOptions_rbQuoteIfConcursWithSystem_Text
    {
      get { return "AdvancedOptions_rbQuoteIfConcursWithSystem_Text"; }
    }

    internal static string AdvancedOptions_rbWithDatabase_Text
    {
      get { return "AdvancedOptions_rbWithDatabase_Text"; }
    }

    internal static string AdvancedOptions_rbWithSchema_Text
    {
      get { return "AdvancedOptions_rbWithSchema_Text"; }
    }

    internal static string AdvancedOptions_rbWithTable_Text
    {
      get { return "AdvancedOptions_rbWithTable_Text"; }
    }
  }
}
