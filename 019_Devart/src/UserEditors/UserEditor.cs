/*
 * Configures the editor for users by setting up the general page and adding proxy, roles, users,
 * virtual roles, system privilege, object privilege and SSL pages. Before a script is built for an
 * ed25519 user with a password, it asks the server for the authentication string and stores it on
 * the user. The password is cleared once changes are applied. Pages refresh through
 * UpdateEditorPageControls, which knows three page names, and the roles page is skipped during
 * loading when the server lacks database role support.
 */
using System.Text;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.MySql;
using Devart.SytaTor.Data;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.Utils;
using Devart.SytaTor.MySql;
using PrivilegeEditors;
using SecurityPages;

namespace UserEditors
{
  internal class UserEditor : ObjectEditorBase
  {
    public UserEditor(IIocContainer container)
      : base(container)
    {
      editorPages["General"].EditorPageType = typeof(GeneralEditorPage);
      editorPages["General"].ImageId = 0x0578;
      editorPages["General"].HelpKeyword = SecurityPageKeys.GeneralPageKey;

      editorPages.Add(new EditorPageInfo("PageProxyPrivileges", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpProxy_Text, ContextName, string.Empty, 0x58A,
        typeof(ProxyPrivilegesEditorPage), SecurityPageKeys.ProxyPrivilegePageKey));

      editorPages.Add(new EditorPageInfo("PageRoles", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text, ContextName, string.Empty, 0x057b,
        typeof(RolesEditorPage), SecurityPageKeys.RolesPageKey));

      editorPages.Add(new EditorPageInfo("PageUsers", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text, ContextName, string.Empty, 0x0578,
        typeof(UsersEditorPage), SecurityPageKeys.UsersPageKey));

      // The virtual roles page uses the same roles help keyword as PageRoles.
      editorPages.Add(new EditorPageInfo("VirtualRoles", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpVirtualRoles_Text, ContextName, string.Empty, 0x057b,
        typeof(VirtualRolesEditorPage), SecurityPageKeys.RolesPageKey));

      editorPages.Add(new EditorPageInfo("SystemPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text, ContextName, string.Empty, 0x0579,
        typeof(SystemPrivilegesEditorPage), SecurityPageKeys.SystemPrivilegesPageKey));

      editorPages.Add(new EditorPageInfo("ObjectPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text, ContextName, string.Empty, 0x057E,
        typeof(ObjectPrivilegesEditorPage), SecurityPageKeys.ObjectPrivilegesPageKey));

      editorPages.Add(new EditorPageInfo("PageUserSSL", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpSSL_Text, ContextName, string.Empty, 0x0584,
        typeof(SslEditorPage), SecurityPageKeys.SslPageKey));

      objectCreated = DbStringsRes.UserCreated;
      objectAltered = DbStringsRes.UserAltered;
    }

    public void RefreshTabPages(DbObject grantorUser)
    {
      EditorControl.UpdateTabPages(grantorUser);
    }

    protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
    {
      base.TuneMinimalSynchronizationOptions(options);
      options.SetValue("IncludeUseDatabase", false);
    }

    protected override void TuneSynchronizationOptions(IOptionGroup options)
    {
      base.TuneSynchronizationOptions(options);
      options.SetValue("IncludeUseDatabase", false);
    }

    protected override void BeforeGetScript()
    {
      base.BeforeGetScript();

      // Only users on servers that support authentication plugins go on to this step, so roles and
      // other servers return after the base call.
      if (this.LocalObject.ObjectType != "User" ||
        !this.LocalObject.ServerInformation.IsPropertySupported("SupportsAuthenticationPlugins"))
        return;
      MySqlUser user = (MySqlUser)LocalObject;
      // Returns unless the plugin is ed25519 and a non-blank password has been typed; for example,
      // after a save the password is null, so the query is skipped.
      if (user.AuthenticationPlugin != "ed25519" || string.IsNullOrWhiteSpace(user.Password))
        return;
      // The password goes into the SELECT through NameConverter.ValidateString, and the scalar
      // result is cast to a byte array and read as ASCII to build the string.
      string authString = Encoding.ASCII.GetString((byte[])QueryHelper.ExecuteScalar(LocalObject.ConnectionSupport,
        string.Format("SELECT ed25519_password({0})", NameConverter.ValidateString(user.Password)), null));
      user.AuthenticationPluginString = authString;
    }

    protected override void AfterApplyChanges()
    {
      base.AfterApplyChanges();
      // Clearing the password after a save means a later script will not convert it again unless a
      // new one is entered.
      if (LocalObject.ObjectType == "User")
        ((MySqlUser)LocalObject).Password = null;
    }

    protected override void LoadToControlsPage(DbObject localObject, IEditorPage editorPage, bool isException)
    {
      // On servers without DatabaseRole support the roles page is never passed to the base loader.
      if (editorPage is RolesEditorPage &&
        !LocalObject.ServerInformation.IsPropertySupported("DatabaseRole"))
        return;
      base.LoadToControlsPage(localObject, editorPage, isException);
    }

    /// <summary>
    /// The editor control is cast to IEditorTabsControl, so any other control type throws an
    /// InvalidCastException here.
    /// </summary>
    internal void RefreshEditorControl()
    {
      ((IEditorTabsControl)EditorControl).UpdateVirtualRolesControl();
    }

    internal void UpdateEditorPageControls(string EditorPageName)
    {
      EditorPage page = null;
      // Only SystemPrivileges, VirtualRoles and PageProxyPrivileges are handled, and any other
      // name leaves page null, so nothing happens.
      if (EditorPageName == "SystemPrivileges")
        page = (EditorPage)editorPages["SystemPrivileges"].EditorPage;
      else if (EditorPageName == "VirtualRoles")
        page = (EditorPage)editorPages["VirtualRoles"].EditorPage;
      else if (EditorPageName == "PageProxyPrivileges")
        page = (EditorPage)editorPages["PageProxyPrivileges"].EditorPage;
      if (page != null)
        page.UpdateControls();
    }
  }
}
