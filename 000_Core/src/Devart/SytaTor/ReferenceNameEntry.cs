using Devart.Shell;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor
{
  /// <summary>
  /// One part of a detected qualified name: its text, its span in the script and the code context it stands in.
  /// </summary>
  public class ReferenceNameEntry
  {
    public string NamePart { get; set; }

    public TextSpan Span { get; set; }

    public CodeContexts ContextId { get; set; }
  }
}
