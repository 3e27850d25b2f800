using System;

namespace Devart.SytaTor.CodeDom
{
  /// <summary>
  /// Formats SQL text by the formatting options of its language.
  /// </summary>
  public interface ICodeFormatter
  {
    string FormatText(string text);
  }
}
