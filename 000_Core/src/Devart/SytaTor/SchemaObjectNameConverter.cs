using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>The base of a provider's rules for object names (ISchemaObjectNameConverter).</summary>
  public abstract class SchemaObjectNameConverter : ISchemaObjectNameConverter
  {
    public abstract string IdentQuoteBegin { get; }

    public abstract string IdentQuoteEnd { get; }

    public abstract string Validate(string name, ValidateOptions options);

    public abstract string Build(params string[] parts);

    public abstract int Compare(string name1, string name2, ValidateOptions options);

    public abstract bool IsEqual(string name1, string name2, ValidateOptions options);

    /// <summary>Compares two names as the server does; with quoted, either may be given quoted.</summary>
    public virtual int Compare(string name1, string name2, bool quoted = true)
    {
      return Compare(name1, name2, quoted ? ValidateOptions.Comparison | ValidateOptions.QuotedIdentifier : ValidateOptions.Comparison);
    }

    /// <summary>Joins the parts of a name (Full: all of them, dot-separated, as Build(parts)).</summary>
    public virtual string Build(SchemaObjectNameFormat format, params string[] parts)
    {
      return Build(parts);
    }

    public abstract string ClearQuotes(string name);

    public abstract string DoubleStringQuote(string text);

    public virtual string Validate(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo)
    {
      if (quoteKind != QuoteKind.QuoteForce || string.IsNullOrEmpty(name))
        return Validate(name, options);
      return Build(Split(name).Select(part => ValidatePureName(part, options, quoteKind, serverInfo)).ToArray());
    }

    /// <summary>One part of a name: quoted where the quote kind forces it, else validated as the options say.</summary>
    public virtual string ValidatePureName(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo)
    {
      if (quoteKind != QuoteKind.QuoteForce || string.IsNullOrEmpty(name))
        return Validate(name, options | ValidateOptions.SingleName);
      string plain = IsQuoted(name) ? ClearQuotes(name) : name;
      return IdentQuoteBegin + plain.Replace(IdentQuoteEnd, IdentQuoteEnd + IdentQuoteEnd) + IdentQuoteEnd;
    }

    public virtual string ValidateString(string text)
    {
      return "'" + DoubleStringQuote(text) + "'";
    }

    public virtual bool IsQuoted(string name)
    {
      QuoteKind startQuote, endQuote;
      return IsQuoted(name, out startQuote, out endQuote);
    }

    public virtual bool IsQuoted(string name, out QuoteKind startQuote, out QuoteKind endQuote)
    {
      startQuote = string.IsNullOrEmpty(name) ? QuoteKind.None : this.GetQuoteKind(name[0]);
      endQuote = startQuote == QuoteKind.None || name.Length < 2 ? QuoteKind.None : ClosingQuoteKind(name[name.Length - 1]);
      return startQuote != QuoteKind.None && startQuote == endQuote;
    }

    private QuoteKind ClosingQuoteKind(char c)
    {
      if (c == ']')
        return QuoteKind.Bracket;
      if (c == '\'')
        return QuoteKind.SingleQuote;
      return c == '"' || (!string.IsNullOrEmpty(IdentQuoteEnd) && IdentQuoteEnd[0] == c) ? QuoteKind.Double : QuoteKind.None;
    }

    public virtual string[] Split(string name, bool dotsOnly = true)
    {
      var parts = new List<string>();
      if (string.IsNullOrEmpty(name))
        return parts.ToArray();
      var part = new StringBuilder();
      char closing = '\0';
      foreach (char c in name)
      {
        if (closing != '\0')
        {
          part.Append(c);
          if (c == closing)
            closing = '\0';
        }
        else if (c == '.' || (!dotsOnly && char.IsWhiteSpace(c)))
        {
          parts.Add(part.ToString());
          part.Clear();
        }
        else
        {
          QuoteKind kind = this.GetQuoteKind(c);
          if (kind == QuoteKind.Bracket)
            closing = ']';
          else if (kind != QuoteKind.None)
            closing = kind == QuoteKind.Double && c != '"' ? IdentQuoteEnd[0] : c;
          part.Append(c);
        }
      }
      parts.Add(part.ToString());
      return dotsOnly ? parts.ToArray() : parts.Where(p => p.Length > 0).ToArray();
    }

    public virtual int CompareUserNames(string name1, string name2)
    {
      return Compare(ClearQuotes(name1), ClearQuotes(name2), ValidateOptions.Comparison);
    }
  }
}
