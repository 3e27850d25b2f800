using System;
using System.Data.Common;
using System.Data;

namespace Devart.Common
{
  /// <summary>The quote characters of a dialect's identifiers (SelectStatement derives from it).</summary>
  internal abstract class QuoteOptions
  {
    protected QuoteOptions(string leftQuote, string rightQuote)
    {
      LeftQuote = leftQuote;
      RightQuote = rightQuote;
    }

    public string LeftQuote { get; private set; }
    public string RightQuote { get; private set; }
    protected abstract bool SkipCondition(object reader, bool whereClause);

    protected abstract bool CanStartClause(int keyword);

    protected abstract bool SkipOnlyKeyword(object reader, bool required);

    protected abstract bool BuildQuery();

    protected abstract bool SkipToken(int keyword);

    public abstract void Reset();

    protected abstract string AliasKeyword();

    protected abstract object CreateTokenReader();

    protected abstract bool ReadStatementEnd(object reader);
  }
}
