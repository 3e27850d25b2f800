/*
 * The editor for MySQL users. The constructor swaps in a user-specific General page and registers
 * the proxy, role, member, virtual role, system privilege, object privilege and SSL pages. Both
 * synchronization option sets are tuned to turn IncludeUseDatabase off and GenerateGrants on.
 * Before a script is built, an ed25519 password is encoded by a server query, and after changes
 * are applied the password is cleared. Helper methods let pages ask for the auth plugin list or
 * for a named privilege page to be refreshed.
 */
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Common;
using Devart.SytaTor.Controls;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Controls;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Integration;
using Devart.Shell.UI;
using Devart.Windows.Forms;

namespace Devart.SytaTor.MySql.Security.Design
{
  internal class MySqlUserSecurityEditor : MySqlSecurityEditor
  {
    public MySqlUserSecurityEditor(Devart.Shell.IIocContainer container)
      : base(container)
    {
      // The "General" entry must already exist; only its page type, image and help keyword are
      // replaced here.
      EditorPages["General"].EditorPageType = typeof(MySqlUserSecurityEditorPage1);
      EditorPages["General"].ImageId = 1400;
      EditorPages["General"].HelpKeyword = SecurityHelpKeywords.HelpKeywordUserGeneral;

      // The ids given here are the keys RefreshPrivilegies looks up, and "PageProxyPrivileges"
      // matches the Id that MySqlProxyPrivilegesEditorPage reports.
      EditorPages.Add(new EditorPageInfo(
          "PageProxyPrivileges",
          MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpProxy_Text,
          string.Empty,
          1418,
          typeof(MySqlProxyPrivilegesEditorPage),
          SecurityHelpKeywords.HelpKeywordUserProxy));

      EditorPages.Add(new EditorPageInfo(
          "PageRoles",
          MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text,
          string.Empty,
          1403,
          typeof(RoleMemberShipPage),
          SecurityHelpKeywords.HelpKeywordRoleRoleMemberShip));

      EditorPages.Add(new EditorPageInfo(
          "PageUsers",
          MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text,
          string.Empty,
          1400,
          typeof(MemberPage),
          SecurityHelpKeywords.HelpKeywordRoleMember));

      EditorPages.Add(new EditorPageInfo(
          "VirtualRoles",
          MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpVirtualRoles_Text,
          string.Empty,
          1403,
          typeof(MySqlVirtualRolesEditorPage),
          SecurityHelpKeywords.HelpKeywordRoleRoleMemberShip));

      EditorPages.Add(new EditorPageInfo(
          "SystemPrivileges",
          MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text,
          string.Empty,
          1401,
          typeof(MySqlSystemPrivilegeEditorPage),
          SecurityHelpKeywords.HelpKeywordRoleSystem));

      EditorPages.Add(new EditorPageInfo(
          "ObjectPrivileges",
          MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text,
          string.Empty,
          1406,
          typeof(MySqlObjectPrivilegeEditorPage),
          SecurityHelpKeywords.HelpKeywordRoleObject));

      EditorPages.Add(new EditorPageInfo(
          "PageUserSSL",
          MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpSSL_Text,
          string.Empty,
          1412,
          typeof(MySqlUserSSLEditorPage),
          SecurityHelpKeywords.HelpKeywordUserSSL));

      // These are the messages for a created user and an altered user.
      objectCreated = DbStringsRes.UserCreated;
      objectAltered = DbStringsRes.UserAltered;
    }

    public void UpdateTabPages(DbObject localObject)
    {
      EditorControl.UpdateTabPages(localObject);
    }

    protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
    {
      base.TuneMinimalSynchronizationOptions(options);
      options.SetValue("IncludeUseDatabase", false);
      var grouop = new Devart.Shell.Common.OptionGroup.SimpleOptionGroup();
      // The GenerateGrants group is registered only when the options implement
      // ISchemaComparisonOptions; otherwise just IncludeUseDatabase is changed.
      grouop.AddOption("GenerateGrants", true);
      (options as ISchemaComparisonOptions)?.RegisterOptionGroup(grouop);
    }

    protected override void TuneSynchronizationOptions(IOptionGroup options)
    {
      base.TuneSynchronizationOptions(options);
      // These are the same adjustments as for the minimal options, so both sets leave
      // IncludeUseDatabase off and GenerateGrants on.
      options.SetValue("IncludeUseDatabase", false);

      var grouop = new Devart.Shell.Common.OptionGroup.SimpleOptionGroup();
      grouop.AddOption("GenerateGrants", true);
      (options as ISchemaComparisonOptions)?.RegisterOptionGroup(grouop);
    }

    protected override void BeforeGetScript()
    {
      base.BeforeGetScript();
      //encode password manually
      if (LocalObject.ObjectType == "User" && LocalObject.ServerInformation.IsPropertySupported("SupportsAuthenticationPlugins"))
      {
        MySqlUser user = (MySqlUser)LocalObject;
        // This runs only for the ed25519 plugin with a non-blank password. In every other case,
        // AuthenticationPluginString is left as it is.
        if (user.AuthenticationPlugin == "ed25519" && !string.IsNullOrWhiteSpace(user.Password))
        {
          var nameConverter = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>();
          // The password passes through ValidateString before it is concatenated into the SELECT
          // text.
          string validatedPassword = nameConverter.ValidateString(user.Password);

          string q = "SELECT ed25519_password(" + validatedPassword + ")";
          // The query runs on the user's connection, in the database from GetDatabaseName. The
          // result must be a byte array, which is decoded as ASCII into the plugin string.
          object o = QueryHelper.ExecuteScalar(LocalObject.ConnectionSupport, q, DbObjectUtils.GetDatabaseName(LocalObject));

          string s = System.Text.Encoding.ASCII.GetString((byte[]) o);
          user.AuthenticationPluginString = s;
        }
      }
    }

    protected override void AfterApplyChanges()
    {
      base.AfterApplyChanges();

      // After the password is cleared, later scripts for this object no longer carry it, and
      // BeforeGetScript skips the ed25519 step while it stays blank.
      if (LocalObject.ObjectType == "User")
        ((MySqlUser)LocalObject).Password = null;
    }

    protected override void LoadToControlsPage(DbObject dbObject, IEditorPage page, bool byClick)
    {
      // The role membership page is not loaded when the server does not support DatabaseRole.
      if (page is RoleMemberShipPage && !LocalObject.ServerInformation.IsPropertySupported("DatabaseRole"))
        return;
      base.LoadToControlsPage(dbObject, page, byClick);
    }

    internal void RefreshAuthPlugin()
    {
      ((MySqlUserSecurityEditorControl) this.EditorControl).UpdateAuthPlugins();
    }

    internal void RefreshPrivilegies(string page)
    {
      SecurityEditorPage editorPage = null;
      // Only these three ids are recognized. Any other id leaves editorPage null, and nothing is
      // refreshed.
      if (page == "SystemPrivileges")
        editorPage = (SecurityEditorPage)EditorPages["SystemPrivileges"].EditorPage;
      else if (page == "VirtualRoles")
        editorPage = (SecurityEditorPage)EditorPages["VirtualRoles"].EditorPage;
      else if (page == "PageProxyPrivileges")
        editorPage = (SecurityEditorPage)EditorPages["PageProxyPrivileges"].EditorPage;

      // The null-conditional call also covers a registered page whose EditorPage is null.
      editorPage?.UpdateControls();
    }
  }
}
