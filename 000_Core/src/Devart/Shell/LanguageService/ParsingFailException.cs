using System;

namespace Devart.Shell.LanguageService
{
  /// <summary>A text could not be parsed as what it was asked for.</summary>
  [Serializable]
  public class ParsingFailException : Exception
  {
    public ParsingFailException(string message)
      : base(message)
    {
    }
  }
}
