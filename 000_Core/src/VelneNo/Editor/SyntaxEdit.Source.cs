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
  }
}
