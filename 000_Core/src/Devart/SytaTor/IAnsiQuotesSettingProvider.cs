using System;

namespace Devart.SytaTor
{
  /// <summary>An object whose text is parsed with or without ANSI quotes (double quotes around names).</summary>
  public interface IAnsiQuotesSettingProvider
  {
    bool AnsiQuotes { get; set; }
  }
}
