namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The kinds of SET statements a script reader keeps.</summary>
  public enum SessionModelType
  {
    AnsiNulls,
    QuotedIdentifier,
    Other
  }
}
