// The search windows' help topics (032); each answers its own name, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string FindObjects
    {
      get { return "FindObjects"; }
    }

    public static string FindObjectResults
    {
      get { return "FindObjectResults"; }
    }
  }
}
