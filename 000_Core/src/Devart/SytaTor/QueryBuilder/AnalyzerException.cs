using System;
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A name of a query that the analyzer cannot resolve, with the span of its text. An unknown identifier
  /// is recoverable: the text may be read again as a string.
  /// </summary>
  public class AnalyzerException : MessageException
  {
    public AnalyzerException(string message)
      : base(message)
    {
    }

    public AnalyzerException(TextSpan textSpan)
      : base(string.Empty)
    {
      TextSpan = textSpan;
    }

    public AnalyzerException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public AnalyzerException(string message, Exception innerException, TextSpan textSpan)
      : base(message, innerException)
    {
      TextSpan = textSpan;
    }

    public AnalyzerException(string message, TextSpan textSpan)
      : base(message)
    {
      TextSpan = textSpan;
    }

    /// <summary>throwOffsetException: the span is within the text edited alone (a condition not yet in a statement).</summary>
    public AnalyzerException(string message, TextSpan textSpan, bool throwOffsetException)
      : base(message)
    {
      TextSpan = textSpan;
      ThrowOffsetException = throwOffsetException;
      Recoverable = true;
    }

    public TextSpan TextSpan { get; private set; }

    public bool ThrowOffsetException { get; private set; }

    public bool Recoverable { get; private set; }
  }
}
