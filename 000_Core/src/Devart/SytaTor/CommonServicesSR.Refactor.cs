namespace Devart.SytaTor
{
  /// <summary>The rename refactoring command's strings (022's ZalbeLiaModule): each answers its own key.</summary>
  public static partial class CommonServicesSR
  {
    public static string CmdRefactorRenameText
    {
      get { return "CmdRefactorRenameText"; }
    }

    public static string CmdRefactorRenameToolTip
    {
      get { return "CmdRefactorRenameToolTip"; }
    }
  }
}
