// The rename refactoring's help topics (022); each answers its own name, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string CodeRefactoringPreviewDialog
    {
      get { return "CodeRefactoringPreviewDialog"; }
    }
  }
}
