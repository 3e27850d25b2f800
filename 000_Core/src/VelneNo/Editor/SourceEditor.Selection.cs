using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The source's members under the names the selection and the display lines call them by,
  /// each the member declared under another name in SourceEditor.cs.
  /// </summary>
  internal partial class SourceEditor
  {
    /// <summary>Sets the selection mode without raising the change (the selection sets it while it works).</summary>
    protected internal void a(TextAppearance value)
    {
      SetSelectionModeRaw(value);
    }

    /// <summary>Parses the text up to a line.</summary>
    public void ab2(int line)
    {
      ParseToLine(line);
    }

    /// <summary>The syntax service that colours the text, null if none.</summary>
    public SyntaxDefinition ach()
    {
      return GetSyntaxService();
    }

    /// <summary>Whether a syntax service colours the text (so that a copy carries its colours).</summary>
    public bool abz()
    {
      return HasDocument();
    }
  }
}
