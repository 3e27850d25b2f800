// The commands' texts of 054's CommandRegistration (find in the explorer or the security manager, add to project); each answers its own key, like the others of DbStringsRes.
namespace Devart.SytaTor
{
  public static partial class DbStringsRes
  {
    public static string AddLinkToProject
    {
      get { return "AddLinkToProject"; }
    }

    public static string FindInDbExplorerCmdText
    {
      get { return "FindInDbExplorerCmdText"; }
    }

    public static string FindInSecurityManager
    {
      get { return "FindInSecurityManager"; }
    }
  }
}
