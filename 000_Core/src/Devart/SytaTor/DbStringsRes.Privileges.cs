// The object privileges command's text (018's SecurityManagerModule); it answers its own key, like the others of DbStringsRes.
namespace Devart.SytaTor
{
  public static partial class DbStringsRes
  {
    public static string Privileges
    {
      get { return "Privileges"; }
    }
  }
}
