// The search windows' strings (032); each answers its own key, like the others of DbStringsRes.
namespace Devart.SytaTor
{
  public static partial class DbStringsRes
  {
    public static string ButtonEdit_Hint
    {
      get { return "ButtonEdit_Hint"; }
    }

    public static string ConfirmDeleteObjects
    {
      get { return "ConfirmDeleteObjects"; }
    }

    public static string FindInDbExplorerCmdTooltip
    {
      get { return "FindInDbExplorerCmdTooltip"; }
    }
  }
}
