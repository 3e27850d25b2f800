// The security manager's detail captions (019's MySqlSecurityManagerControl); each answers its own key, like the others of DbStringsRes.
namespace Devart.SytaTor
{
  public static partial class DbStringsRes
  {
    public static string UserDetails { get { return "UserDetails"; } }

    public static string RoleDetails { get { return "RoleDetails"; } }

    public static string SelectedUsers { get { return "SelectedUsers"; } }

    public static string SelectedRoles { get { return "SelectedRoles"; } }
  }
}
