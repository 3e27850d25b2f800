using VelneNo.Syntax;

namespace VelneNo.Editor
{
  internal partial class TextEditor
  {
    string ISearchTarget.GetLine(int index)
    {
      return GetLineText(index);
    }

    string ISearchTarget.GetNewLine()
    {
      return GetLineSeparator();
    }
  }
}
