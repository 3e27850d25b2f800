using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>The lines of an editor's text, with the length of the whole text.</summary>
  public interface IStringListEx : IList<string>
  {
    /// <summary>The length of the text, line breaks included.</summary>
    int TextLength { get; }

    bool IsEmpty { get; }
  }
}
