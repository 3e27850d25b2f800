namespace Devart.Data.MySql
{
  /// <summary>
  /// What the loader's LOAD DATA statement does with a row whose key exists (IGNORE, REPLACE or
  /// the server's default).
  /// </summary>
  internal enum MySqlDuplicateAction
  {
    Default,
    Ignore,
    Replace
  }
}
