using System;

namespace Devart.Common
{
  /// <summary>The quote characters of a dialect's identifiers (SelectStatement derives from it).</summary>
  internal class QuoteOptions
  {
    public QuoteOptions(string leftQuote, string rightQuote)
    {
      LeftQuote = leftQuote;
      RightQuote = rightQuote;
    }

    public string LeftQuote { get; private set; }
    public string RightQuote { get; private set; }
  }
}
