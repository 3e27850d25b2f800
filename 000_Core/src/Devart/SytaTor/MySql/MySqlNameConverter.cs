using System;
using System.Text;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// MySQL's rules of object names (ISchemaObjectNameConverter of the MySQL container, which its connection support,
  /// 006's plan nodes and 019's security pages resolve): names are quoted in back quotes (a back quote inside doubled),
  /// parts are joined with dots, names compare without case.
  /// </summary>
  public class MySqlNameConverter : SchemaObjectNameConverter
  {
    public override string IdentQuoteBegin
    {
      get { return "`"; }
    }

    public override string IdentQuoteEnd
    {
      get { return "`"; }
    }

    /// <summary>Quotes the name where the options ask it or where it is no plain identifier; Cut takes the quotes off.</summary>
    public override string Validate(string name, ValidateOptions options)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      if ((options & ValidateOptions.Cut) != 0)
        return this.ClearQuotes(name);
      if (this.IsQuoted(name))
        return name;
      bool plain = !char.IsDigit(name[0]);
      for (int i = 0; plain && i < name.Length; i++)
        plain = char.IsLetterOrDigit(name[i]) || name[i] == '_' || name[i] == '$';
      if (plain && (options & ValidateOptions.Quote) == 0)
        return name;
      return "`" + name.Replace("`", "``") + "`";
    }

    public override string Build(params string[] parts)
    {
      var result = new StringBuilder();
      foreach (string part in parts)
      {
        if (string.IsNullOrEmpty(part))
          continue;
        if (result.Length > 0)
          result.Append('.');
        result.Append(this.Validate(part, ValidateOptions.None));
      }
      return result.ToString();
    }

    public override int Compare(string name1, string name2, ValidateOptions options)
    {
      return string.Compare(this.ClearQuotes(name1), this.ClearQuotes(name2), StringComparison.OrdinalIgnoreCase);
    }

    public override bool IsEqual(string name1, string name2, ValidateOptions options)
    {
      return this.Compare(name1, name2, options) == 0;
    }

    public override string ClearQuotes(string name)
    {
      if (name != null && name.Length >= 2 && name[0] == '`' && name[name.Length - 1] == '`')
        return name.Substring(1, name.Length - 2).Replace("``", "`");
      return name;
    }

    public override string DoubleStringQuote(string text)
    {
      return text == null ? null : text.Replace("'", "''");
    }
  }
}
