// The summary window's help topic; it answers its own name, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string SummaryWindow
    {
      get { return "SummaryWindow"; }
    }
  }
}
