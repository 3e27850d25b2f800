using VelneNo.Syntax;

namespace VelneNo.Editor
{
  internal partial class IEditorSettings
  {
    string ISearchTarget.GetLine(int index)
    {
      return GetLineText(index);
    }
  }
}
