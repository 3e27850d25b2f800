using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>SyntaxEdit's source under its property API: the source (made by CreateTextSource) and its lines.</summary>
  internal partial class SyntaxEdit
  {
    public ITextSource Source
    {
      get { return GetDocument(); }
    }

    public ITextStrings Lines
    {
      get { return Source.Lines; }
    }

    /// <summary>The whole text: the source's lines (077's editor reads and sets a document's text through it); empty while the control is constructed.</summary>
    public override string Text
    {
      get { return Source != null ? Lines.GetText() : string.Empty; }
      set { Lines.SetText(value); }
    }
  }
}
