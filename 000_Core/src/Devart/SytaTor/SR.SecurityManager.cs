// The security manager command's strings (018's SecurityManagerModule); each answers its own key, like the others of SR.
namespace Devart.SytaTor
{
  internal static partial class SR
  {
    public static string ToolsSecurityManagerCmdText
    {
      get { return "ToolsSecurityManagerCmdText"; }
    }

    public static string ToolsSecurityManagerCmdTooltip
    {
      get { return "ToolsSecurityManagerCmdTooltip"; }
    }

    public static string CreateNewRole
    {
      get { return "CreateNewRole"; }
    }
  }
}
