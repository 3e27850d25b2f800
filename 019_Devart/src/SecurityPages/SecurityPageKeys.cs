/*
 * Holds the help keyword strings for each security editor page. Inside Visual Studio, it registers
 * them with the shared numeric and web help keyword tables the first time the class is used.
 */
using System.Collections;
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Common;

namespace SecurityPages
{
  internal sealed class SecurityPageKeys
  {
    public static readonly string GeneralPageKey = "Devart.SytaTor.MySql.UserGeneralPage";
    public static readonly string SslPageKey = "Devart.SytaTor.MySql.UserSslPage";
    public static readonly string SystemPrivilegesPageKey = "Devart.SytaTor.MySql.UserSystemPrivilegesPage";
    public static readonly string RolePageKey = "Devart.SytaTor.MySql.UserRolePage";
    public static readonly string RolesPageKey = "Devart.SytaTor.MySql.UserRolesPage";
    public static readonly string UsersPageKey = "Devart.SytaTor.MySql.UserUsersPage";
    public static readonly string ObjectPrivilegesPageKey = "Devart.SytaTor.MySql.UserObjectPrivilegesPage";
    public static readonly string ProxyPrivilegePageKey = "Devart.SytaTor.MySql.UserProxyPrivilegePage";

    #region ctor

    /// <summary>
    /// Runs once, before any key is first read. Outside Visual Studio it returns at once and
    /// registers nothing, but the keys still hold their values because static field initializers
    /// run before this body.
    /// </summary>
    static SecurityPageKeys()
    {
      if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
        return;

      Hashtable Keywords = new Hashtable();

      // Numeric help ids are registered for six keys, and RolePageKey and UsersPageKey get no
      // entry here.
      Keywords.Add(GeneralPageKey, 277);
      Keywords.Add(SslPageKey, 278);
      Keywords.Add(SystemPrivilegesPageKey, 279);
      Keywords.Add(RolesPageKey, 564);
      Keywords.Add(ObjectPrivilegesPageKey, 280);
      Keywords.Add(ProxyPrivilegePageKey, 281);

      CommonHelpKeywords.AddKeywordTable(Keywords);

      // Web keywords are added only on this Visual Studio path, because the early return skips
      // both tables.
      AddWebKeywords();
    }

    private static void AddWebKeywords()
    {
      Dictionary<string, string> WebKeywords = new Dictionary<string, string>();

      WebKeywords.Add(GeneralPageKey, "General_Security_Manager");
      WebKeywords.Add(SslPageKey, "SSL_Security_Manager");
      WebKeywords.Add(SystemPrivilegesPageKey, "Global_Privileges_Security_Manager");
      // RolePageKey is mapped to the TopicNotFound value instead of a topic name, and UsersPageKey
      // gets no web entry at all.
      WebKeywords.Add(RolePageKey, CommonHelpKeywords.TopicNotFound);
      WebKeywords.Add(RolesPageKey, "Roles_Security_Manager");
      WebKeywords.Add(ObjectPrivilegesPageKey, "Object_Privileges_Security_Manager");
      WebKeywords.Add(ProxyPrivilegePageKey, "Proxy_Security_Manager");

      CommonHelpKeywords.AddWebKeywordTable(WebKeywords);
    }
    #endregion
  }
}
