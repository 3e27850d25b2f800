namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The quoting of one BigQuery name, which BigQueryLoader and the destination's table name call and no file holds:
  /// a name already in backticks stays as it is; a plain identifier is quoted only when forced; any other name is put
  /// in backticks, with its backticks escaped.
  /// </summary>
  internal static class BigQueryReservedWords
  {
    internal static string Quote(string name, bool force)
    {
      if (name.Length > 1 && name[0] == '`' && name[name.Length - 1] == '`')
        return name;
      if (!force && System.Text.RegularExpressions.Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$"))
        return name;
      return "`" + name.Replace("`", "\\`") + "`";
    }
  }
}
