using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell
{
  /// <summary>
  /// The shown lines of the shell's code editor (CustomSyntaxEdit) over its text lines.
  /// </summary>
  internal class CustomDisplayStrings : DisplayStrings
  {
    public CustomDisplayStrings(CustomSyntaxEdit owner, ITextStrings lines)
      : base(owner, lines)
    {
    }
  }
}
