using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using DevExpress.XtraTab;
using Xunit;
using SchemaType = Devart.SytaTor.SchemaType;

namespace Tests
{
  // The security manager's object editor (018's DbObjectEditorControl on DbSecurityEditor): a user or role is
  // edited on its pages as a local copy, scripted to DDL against the object as given, and applied on its connection.
  public class SecurityTests
  {
    // A user or role of its own, scripted as the server's DDL.
    public class Principal : DbObject
    {
      public Principal(string kind, string name, bool notCreated, IDataConnectionSupport connection)
      {
        Kind = kind; Name = name; IsNotCreated = notCreated; this.connection = connection;
      }
      private readonly IDataConnectionSupport connection;
      public string Kind;
      public SortedSet<string> Privileges = new SortedSet<string>();
      public override string Name { get; set; }
      public override bool IsNotCreated { get; set; }
      public override IDataConnectionSupport ConnectionSupport => connection;
      public override IDbObject CloneTo(IDbObject destinationObject)
      {
        var copy = (Principal)destinationObject ?? new Principal(Kind, Name, IsNotCreated, connection);
        copy.Name = Name; copy.IsNotCreated = IsNotCreated; copy.Privileges = new SortedSet<string>(Privileges);
        return copy;
      }
      public override string GetDdlText(IOptionGroup options) =>
        string.Join("\n", new[] { $"CREATE {Kind} {Name};" }.Concat(Privileges.Select(p => $"GRANT {p} TO {Name};")));
      public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
      {
        var old = ((Principal)originalObject).Privileges;
        return string.Join("\n", Privileges.Except(old).Select(p => $"GRANT {p} TO {Name};")
          .Concat(old.Except(Privileges).Select(p => $"REVOKE {p} FROM {Name};")));
      }
      public override string FullName { get; set; }
      public override string Owner { get; set; }
      public override string SchemaName { get; set; }
      public override Type ObjectClass { get; set; }
      public override string ObjectType { get; set; }
      public override IDbObject OwnerObject { get; set; }
      public override long ObjectId { get; set; }
      public override DbObjectState ObjectState { get; set; }
      public override IDbObjectModel Model => null;
      public override string UID => Name;
      public override ITextAddress Location => null;
      public override IServerInformation ServerInformation => null;
      public override SchemaType SchemaType => default(SchemaType);
      public override bool IsSystem => false;
      public override IDbObject SortEntity => this;
      public override void CheckObjectValid() { }
      public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache) => throw new NotSupportedException();
      public override bool Describe(bool force, IOptionGroup options = null) => true;
      public override void DescribeAs(IDbObject dbObject) => throw new NotSupportedException();
      public override string GetAlternativePath(SchemaType schemaType) => Name;
      public override string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) => GetAlterText(originalObject, options);
      public override string GetDdlText(IOptionGroup options, IServerInformation serverInformation) => GetDdlText(options);
      public override string GetDropText(IOptionGroup options) => $"DROP {Kind} {Name};";
      public override string GetDropText(IOptionGroup options, IServerInformation serverInformation) => GetDropText(options);
      public override string GetPath() => Name;
      public override string GetPath(SchemaType schemaType) => Name;
      public override string GetRenameText(string newName) => throw new NotSupportedException();
      public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation) => throw new NotSupportedException();
      public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup) => new string[0];
      public override bool IsGroupDescribed(string groupName) => true;
      public override void PartialCopyTo(IDbObject dbObject, params string[] data) => CloneTo(dbObject);
      public override void CopyTo(IDbObject dbObject, bool copyState) => CloneTo(dbObject);
      public override bool PartialDescribe(bool force, params string[] data) => true;
      public override void Rename(string newName) => Name = newName;
      public override void SetGroupDescribed(string groupName, bool value) { }
    }

    // A connection that records the scripts run on it.
    class Connection : RealProxy
    {
      public readonly List<string> Executed = new List<string>();
      public Connection() : base(typeof(IDataConnectionSupport)) { }
      public IDataConnectionSupport Support => (IDataConnectionSupport)GetTransparentProxy();
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        if (call.MethodName != "ExecuteNonQuery")
          throw new NotSupportedException(call.MethodName);
        Executed.Add((string)call.Args[0]);
        return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
      }
    }

    // The General page: the principal's name and its INSERT privilege.
    public class PrincipalPage : SecurityEditorPage
    {
      public readonly TextBox NameBox = new TextBox();
      public readonly CheckBox Insert = new CheckBox();
      public PrincipalPage()
      {
        Controls.Add(NameBox);
        Controls.Add(Insert);
        NameBox.TextChanged += (s, e) => { if (!Loading) { LocalObject.Name = NameBox.Text; WasChanged = true; } };
        Insert.CheckedChanged += (s, e) =>
        {
          if (Loading) return;
          var privileges = ((Principal)LocalObject).Privileges;
          if (Insert.Checked) privileges.Add("INSERT"); else privileges.Remove("INSERT");
          WasChanged = true;
        };
      }
      protected override void LoadToControlsInternal(DbObject dbObject)
      {
        NameBox.Text = dbObject.Name;
        Insert.Checked = ((Principal)dbObject).Privileges.Contains("INSERT");
      }
    }

    public class FailingPage : SecurityEditorPage
    {
      public FailingPage() { throw new InvalidOperationException("no rights"); }
    }

    public class PrincipalEditorControl : DbObjectEditorControl
    {
      public readonly XtraTabPage Privileges = new XtraTabPage();
      public PrincipalEditorControl()
      {
        tabControl.TabPages.Add(Privileges);
        RegisterTabPage("Privileges", -1, Privileges);
      }
      public XtraTabControl Tabs => tabControl;
      protected override DbSecurityEditor CreateObjectEditor()
      {
        var editor = new DbSecurityEditor(null);
        editor.EditorPages["General"].EditorPageType = typeof(PrincipalPage);
        editor.EditorPages.Add(new EditorPageInfo("Privileges", "Privileges", editor.ContextName, string.Empty, -1, typeof(FailingPage), null));
        return editor;
      }
    }

    static PrincipalEditorControl NewControl()
    {
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new ImageRepository());
      return new PrincipalEditorControl();
    }

    static PrincipalPage GeneralPage(PrincipalEditorControl control) =>
      (PrincipalPage)control.DbObjectEditor.EditorPages["General"].EditorPage;

    [Fact]
    public void ANewUserEditedOnItsGeneralPageIsScriptedAsItsCreateDdl()
    {
      using (var control = NewControl())
      {
        var user = new Principal("USER", "", true, new Connection().Support);
        int changes = 0;
        control.DbObjectChanged += (s, e) => changes++;
        control.Initialize(user, null);
        Assert.Equal(0, changes);

        GeneralPage(control).NameBox.Text = "bob";
        GeneralPage(control).Insert.Checked = true;

        Assert.Equal(2, changes);
        Assert.Equal("CREATE USER bob;\nGRANT INSERT TO bob;", control.GetCurrentAlterText(true));
        Assert.Equal(control.GetCurrentDdlText(false), control.GetCurrentAlterText(false));
        Assert.Equal("", user.Name);
      }
    }

    [Fact]
    public void ARolesGrantedPrivilegeIsAppliedAsItsAlterScriptOnTheConnection()
    {
      using (var control = NewControl())
      {
        var connection = new Connection();
        var role = new Principal("ROLE", "auditors", false, connection.Support);
        role.Privileges.Add("SELECT");
        control.Initialize(role, null);
        GeneralPage(control).Insert.Checked = true;

        Assert.Equal("GRANT INSERT TO auditors;", control.GetCurrentAlterText(true));
        Assert.Equal(ApplyChangesResult.Success, control.ApplyChanges());
        Assert.Equal(new[] { "GRANT INSERT TO auditors;" }, connection.Executed);
        Assert.Equal(new[] { "INSERT", "SELECT" }, role.Privileges);
        Assert.Equal("", control.GetCurrentAlterText(true));

        // Unchecking gives the revoke; rejecting drops the edit and shows the object again.
        GeneralPage(control).Insert.Checked = false;
        Assert.Equal("REVOKE INSERT FROM auditors;", control.GetCurrentAlterText(true));
        control.DbObjectEditor.RejectChanges();
        Assert.True(GeneralPage(control).Insert.Checked);
        Assert.False(control.DbObjectEditor.IsModified);
        Assert.Equal("", control.GetCurrentAlterText(true));
      }
    }

    [Fact]
    public void APageThatFailsToLoadLeavesThePreviousPageSelected()
    {
      using (var form = new Form())
      using (var control = NewControl())
      {
        form.Controls.Add(control);
        control.Visible = true;
        form.Show();
        control.Initialize(new Principal("USER", "bob", false, new Connection().Support), null);

        control.Tabs.SelectedTabPage = control.Privileges;

        Assert.Equal("General", (string)control.Tabs.SelectedTabPage.Tag);
        Assert.Null(control.DbObjectEditor.EditorPages["Privileges"].EditorPage);
        Assert.Same(GeneralPage(control), control.DbObjectEditor.ActiveEditorPage);
      }
    }

    // A MySQL user's General page: its password, its global SELECT privilege and the grant option.
    public class MySqlUserPage : SecurityEditorPage
    {
      public readonly TextBox Password = new TextBox();
      public readonly CheckBox Select = new CheckBox();
      public readonly CheckBox GrantOption = new CheckBox();
      public MySqlUserPage()
      {
        Controls.Add(Password);
        Controls.Add(Select);
        Controls.Add(GrantOption);
        GrantOption.CheckedChanged += (s, e) =>
        {
          if (Loading) return;
          ((MySqlUser)LocalObject).SystemPrivileges.Add(new PrivilegeBase("Grant Option"));
          WasChanged = true;
        };
        Password.TextChanged += (s, e) => { if (!Loading) { ((MySqlUser)LocalObject).Password = Password.Text; WasChanged = true; } };
        Select.CheckedChanged += (s, e) =>
        {
          if (Loading) return;
          var privileges = ((MySqlUser)LocalObject).SystemPrivileges;
          if (Select.Checked) privileges.Add(new PrivilegeBase("Select")); else privileges.RemoveAt(privileges.IndexOf("Select"));
          WasChanged = true;
        };
      }
      protected override void LoadToControlsInternal(DbObject dbObject) =>
        Select.Checked = ((MySqlUser)dbObject).SystemPrivileges.IndexOf("Select") >= 0;
    }

    public class MySqlUserEditorControl : DbObjectEditorControl
    {
      protected override DbSecurityEditor CreateObjectEditor()
      {
        var editor = new DbSecurityEditor(null);
        editor.EditorPages["General"].EditorPageType = typeof(MySqlUserPage);
        return editor;
      }
    }

    [Fact]
    public void AMySqlUsersPasswordAndPrivilegesAreScriptedAsCreateUserAndGrant()
    {
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new ImageRepository());
      using (var control = new MySqlUserEditorControl())
      {
        var connection = new Connection();
        var user = new MySqlUser("o'brien", "localhost", connection.Support);
        control.Initialize(user, null);
        var page = (MySqlUserPage)control.DbObjectEditor.EditorPages["General"].EditorPage;
        page.Password.Text = "p\\w'd";
        page.Select.Checked = true;

        Assert.Equal("CREATE USER 'o''brien'@'localhost' IDENTIFIED BY 'p\\\\w''d' REQUIRE NONE WITH MAX_QUERIES_PER_HOUR 0 MAX_UPDATES_PER_HOUR 0 MAX_CONNECTIONS_PER_HOUR 0 MAX_USER_CONNECTIONS 0;\n"
          + "GRANT SELECT ON *.* TO 'o''brien'@'localhost';", control.GetCurrentAlterText(true));

        // Once created, only what changed is scripted: the privilege taken away and the grant option given.
        user.IsNotCreated = false;
        user.SystemPrivileges.Add(new PrivilegeBase("Select"));
        control.Initialize(user, null);
        page = (MySqlUserPage)control.DbObjectEditor.EditorPages["General"].EditorPage;
        page.Select.Checked = false;
        page.GrantOption.Checked = true;
        Assert.Equal("REVOKE SELECT ON *.* FROM 'o''brien'@'localhost';\nGRANT USAGE ON *.* TO 'o''brien'@'localhost' WITH GRANT OPTION;",
          control.GetCurrentAlterText(true));
        Assert.Equal(ApplyChangesResult.Success, control.ApplyChanges());
        Assert.Single(connection.Executed);
        Assert.Equal(new[] { "Grant Option" }, user.SystemPrivileges.Select(p => p.Name));
      }
    }

    // A MySQL 8 server: it supports the security properties and is not embedded.
    class MySqlServer : Connection
    {
      readonly Devart.SytaTor.Security.MySql.MySqlSecurity security = new Devart.SytaTor.Security.MySql.MySqlSecurity(new[] { "Select", "Reload", "Shutdown", "Super", "Create User", "Replication Client", "Grant Option" });
      public MySqlServer(Devart.SytaTor.Security.MySql.MySqlSecurity security = null) { this.security = security ?? this.security; }
      class Info : RealProxy
      {
        public Info() : base(typeof(IServerInformation)) { }
        public override IMessage Invoke(IMessage msg)
        {
          var call = (IMethodCallMessage)msg;
          object value = call.MethodName == "get_ServerVersionNumber" ? 80023 : call.MethodName == "IsPropertySupported" ? (object)true : throw new NotSupportedException(call.MethodName);
          return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
      }
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        if (call.MethodName == "get_ServerInformation")
          return new ReturnMessage(new Info().GetTransparentProxy(), null, 0, call.LogicalCallContext, call);
        if (call.MethodName == "GetProperty")
          return new ReturnMessage((string)call.InArgs[0] == "SecurityObject" ? security : (object)false, null, 0, call.LogicalCallContext, call);
        return base.Invoke(msg);
      }
    }

    // The security editor with one of 019's pages as its General page, made from its type as the editor makes pages.
    public class MySqlPageEditorControl : DbObjectEditorControl
    {
      public static string PageType;
      protected override DbSecurityEditor CreateObjectEditor()
      {
        var editor = new DbSecurityEditor(null);
        editor.EditorPages["General"].EditorPageType = typeof(DbSecurityEditor).Assembly.GetType(PageType, true);
        return editor;
      }
      public Control Field(string name) => ((Control)DbObjectEditor.EditorPages["General"].EditorPage).Controls.Find(name, true)[0];
    }

    static MySqlPageEditorControl EditOn(string pageType, DbObject principal)
    {
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new ImageRepository());
      MySqlPageEditorControl.PageType = pageType;
      var control = new MySqlPageEditorControl();
      control.Initialize(principal, null);
      return control;
    }

    [Fact]
    public void AMySqlUsersSslRequirementSetOnItsSslPageIsAppliedAsAlterUserRequire()
    {
      var server = new MySqlServer();
      var user = new MySqlUser("ann", "%", server.Support) { IsNotCreated = false };
      using (var control = EditOn("MySqlSecurity.Editors.MySqlUserSslEditorPage", user))
      {
        ((DevExpress.XtraEditors.ComboBoxEdit)control.Field("cbAuthentication")).SelectedIndex = (int)Authentications.Specified;
        control.Field("edCipher").Text = "DHE-RSA-AES256-SHA";
        control.Field("edSubject").Text = "/CN=o'neil";
        Assert.Equal("ALTER USER 'ann'@'%' REQUIRE CIPHER 'DHE-RSA-AES256-SHA' AND SUBJECT '/CN=o''neil';", control.GetCurrentAlterText(true));
        Assert.Equal(ApplyChangesResult.Success, control.ApplyChanges());
        Assert.Equal(new[] { "ALTER USER 'ann'@'%' REQUIRE CIPHER 'DHE-RSA-AES256-SHA' AND SUBJECT '/CN=o''neil';" }, server.Executed);
        Assert.Equal(Authentications.Specified, user.Authentication);

        // Back to plain SSL: the requirement alone is scripted.
        ((DevExpress.XtraEditors.ComboBoxEdit)control.Field("cbAuthentication")).SelectedIndex = (int)Authentications.Ssl;
        Assert.Equal("ALTER USER 'ann'@'%' REQUIRE SSL;", control.GetCurrentAlterText(true));
      }
    }

    [Fact]
    public void AnSslRequirementOfGivenValuesWithNoneGivenIsRefusedBeforeAnythingRuns()
    {
      var server = new MySqlServer();
      using (var control = EditOn("MySqlSecurity.Editors.MySqlUserSslEditorPage", new MySqlUser("ann", "%", server.Support) { IsNotCreated = false }))
      {
        ((DevExpress.XtraEditors.ComboBoxEdit)control.Field("cbAuthentication")).SelectedIndex = (int)Authentications.Specified;
        Assert.Throws<MessageException>(() => control.ApplyChanges());
        Assert.Empty(server.Executed);
      }
    }

    [Fact]
    public void ANewMySqlRoleNamedOnItsGeneralPageIsScriptedAsCreateRole()
    {
      var role = new MySqlRole("", "%", new MySqlServer().Support);
      role.SystemPrivileges.Add(new PrivilegeBase("Select"));
      using (var control = EditOn("MySql.Security.MySqlGeneralEditorPage", role))
      {
        control.Field("edName").Text = "readers";
        control.Field("edHost").Text = " localhost ";
        Assert.Equal("CREATE ROLE 'readers'@'localhost';\nGRANT SELECT ON *.* TO 'readers'@'localhost';", control.GetCurrentAlterText(true));
      }
    }
  
    [Fact]
    public void APredefinedRoleCheckedOnTheRolesPageIsGrantedAsTheServersPrivilegesItHolds()
    {
      var user = new MySqlUser("ann", "%", new MySqlServer().Support) { IsNotCreated = false };
      using (var control = EditOn("MySqlSecurity.RolesEditor.MySqlRolesEditorPage", user))
      {
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)control.Field("dgPrivileges")).MainView;
        Action<string, bool> check = (role, on) => view.SetRowCellValue(view.LocateByValue(0, view.Columns["Name"], role), view.Columns["Granted"], on);
        check("ProcessAdmin", true);
        Assert.Equal("GRANT RELOAD, SUPER ON *.* TO 'ann'@'%';", control.GetCurrentAlterText(true));

        // A role taken away keeps what another checked role holds (UserAdmin: Create User, Reload).
        check("UserAdmin", true);
        check("ProcessAdmin", false);
        Assert.Equal("GRANT CREATE USER, RELOAD ON *.* TO 'ann'@'%';", control.GetCurrentAlterText(true));
      }
    }
  
    [Fact]
    public void AGlobalPrivilegeAndTheGrantOptionCheckedOnTheGlobalPrivilegesPageAreGranted()
    {
      var user = new MySqlUser("ann", "%", new MySqlServer().Support) { IsNotCreated = false };
      using (var control = EditOn("MySqlSecurity.SystemPrivilegesEditor.MySqlSystemPrivilegesEditorPage", user))
      {
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)control.Field("dgPrivileges")).MainView;
        // The grant option is no row of the grid: its check box stands above it.
        Assert.Equal(DevExpress.XtraGrid.GridControl.InvalidRowHandle, view.LocateByValue(0, view.Columns["Name"], "Grant Option"));
        view.SetRowCellValue(view.LocateByValue(0, view.Columns["Name"], "Select"), view.Columns["Granted"], true);
        ((DevExpress.XtraEditors.CheckEdit)control.Field("chkWithGrantOptions")).Checked = true;
        Assert.Equal("GRANT SELECT ON *.* TO 'ann'@'%' WITH GRANT OPTION;", control.GetCurrentAlterText(true));
      }
    }

    [Fact]
    public void AGlobalPrivilegeTakenAndOneGivenOnTheGlobalPrivilegesPageAreARevokeAndGrantTheLocalServerReads()
    {
      var user = new MySqlUser("ann", "%", new MySqlServer().Support) { IsNotCreated = false };
      user.SystemPrivileges.Add(new PrivilegeBase("Reload"));
      string ddl;
      using (var control = EditOn("MySqlSecurity.SystemPrivilegesEditor.MySqlSystemPrivilegesEditorPage", user))
      {
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)control.Field("dgPrivileges")).MainView;
        view.SetRowCellValue(view.LocateByValue(0, view.Columns["Name"], "Reload"), view.Columns["Granted"], false);
        view.SetRowCellValue(view.LocateByValue(0, view.Columns["Name"], "Select"), view.Columns["Granted"], true);
        ddl = control.GetCurrentAlterText(true);
        Assert.Equal("REVOKE RELOAD ON *.* FROM 'ann'@'%';\nGRANT SELECT ON *.* TO 'ann'@'%';", ddl);
      }
      // studio_test holds no grant option: the server reads each statement and refuses the right, not the syntax.
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql.MySqlConnection", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(type, "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test"))
      {
        connection.Open();
        foreach (string statement in ddl.Split('\n'))
        {
          IDbCommand command = connection.CreateCommand();
          command.CommandText = statement;
          var refused = Record.Exception(() => command.ExecuteNonQuery());
          Assert.True(refused != null && refused.Message.Contains("Access denied"), refused?.Message);
        }
      }
    }

    [Fact]
    public void ThePrivilegesTheLocalServerShowsAreThoseThePredefinedRolesPageGrants()
    {
      // The server's privileges as the connection support answers its "SecurityObject" (SHOW PRIVILEGES on its own link).
      OnLocalServer(hierarchy =>
      {
        hierarchy.ConnectionSupport.Open();
        var security = (Devart.SytaTor.Security.MySql.MySqlSecurity)hierarchy.ConnectionSupport.GetProperty("SecurityObject");
        var user = new MySqlUser("ann", "%", new MySqlServer(security).Support) { IsNotCreated = false };
        using (var control = EditOn("MySqlSecurity.RolesEditor.MySqlRolesEditorPage", user))
        {
          var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)control.Field("dgPrivileges")).MainView;
          view.SetRowCellValue(view.LocateByValue(0, view.Columns["Name"], "UserAdmin"), view.Columns["Granted"], true);
          Assert.Equal("GRANT CREATE USER, RELOAD ON *.* TO 'ann'@'%';", control.GetCurrentAlterText(true));
        }
      });
    }

    // Apply ends with the user's general page dating a default password expiry by the server's password lifetime,
    // which the MySQL connection reads as it opens (a flag stood in its place, and its cast stopped Apply).
    [Fact]
    public void ApplyOnTheUsersGeneralPageTakesTheLocalServersPasswordLifetime()
    {
      OnLocalServer(hierarchy =>
      {
        hierarchy.ConnectionSupport.Open();
        var user = new MySqlUser("ann", "%", hierarchy.ConnectionSupport) { IsNotCreated = false, AuthenticationPlugin = "mysql_native_password" };
        using (var control = EditOn("MySqlUserEditors.MySqlUserEditorPage", user))
          Assert.Equal(ApplyChangesResult.Success, control.ApplyChanges()); // nothing changed: no script runs
        Assert.IsType<int>(hierarchy.ConnectionSupport.ServerInformation.GetProperty("DefaultPasswordLifeTime"));
      });
    }

    // A MySQL 8 server that the user's general page also asks for its login and embedded state.
    class MySqlLoginServer : MySqlServer
    {
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        if (call.MethodName == "LoginEquivalentTo" || call.MethodName == "get_ConnectionString")
          return new ReturnMessage(call.MethodName == "LoginEquivalentTo" ? (object)false : "", null, 0, call.LogicalCallContext, call);
        return base.Invoke(msg);
      }
    }

    [Fact]
    public void AUsersExpiryLockAndLimitEditedOnItsGeneralPageAreAnAlterUserTheLocalServerAccepts()
    {
      var user = new MySqlUser("h19g_tmp", "localhost", new MySqlLoginServer().Support) { IsNotCreated = false, AuthenticationPlugin = "mysql_native_password" };
      string ddl;
      using (var control = EditOn("MySqlUserEditors.MySqlUserEditorPage", user))
      {
        control.Field("cbExpireInterval").Text = "30";
        ((DevExpress.XtraEditors.CheckEdit)control.Field("cbAccountLock")).Checked = true;
        ((DevExpress.XtraEditors.SpinEdit)control.Field("edMaxQueries")).Value = 100;
        ddl = control.GetCurrentAlterText(true);
        Assert.Equal("ALTER USER 'h19g_tmp'@'localhost' WITH MAX_QUERIES_PER_HOUR 100 MAX_UPDATES_PER_HOUR 0 MAX_CONNECTIONS_PER_HOUR 0 MAX_USER_CONNECTIONS 0 PASSWORD EXPIRE INTERVAL 30 DAY ACCOUNT LOCK;", ddl);

        // Never expiring: only that changes against the user as given.
        control.Field("cbExpireInterval").Text = "";
        ((RadioButton)control.Field("rbNever")).Checked = true;
        ((DevExpress.XtraEditors.CheckEdit)control.Field("cbAccountLock")).Checked = false;
        ((DevExpress.XtraEditors.SpinEdit)control.Field("edMaxQueries")).Value = 0;
        Assert.Equal("ALTER USER 'h19g_tmp'@'localhost' PASSWORD EXPIRE NEVER;", control.GetCurrentAlterText(true));
      }
      // The studio_test account may not alter users: the server reads the statement and refuses the right, not the syntax.
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql.MySqlConnection", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(type, "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test"))
      {
        connection.Open();
        IDbCommand command = connection.CreateCommand();
        command.CommandText = ddl;
        var refused = Record.Exception(() => command.ExecuteNonQuery());
        Assert.True(refused == null || refused.Message.Contains("CREATE USER privilege"), refused?.Message);
      }
    }
  

    [Fact]
    public void AnExpiryIntervalOutsideOneTo65535DaysIsRefusedBeforeAnythingRuns()
    {
      var server = new MySqlLoginServer();
      using (var control = EditOn("MySqlUserEditors.MySqlUserEditorPage", new MySqlUser("ann", "%", server.Support) { IsNotCreated = false, AuthenticationPlugin = "mysql_native_password" }))
      {
        control.Field("cbExpireInterval").Text = "70000";
        Assert.Throws<MessageException>(() => control.ApplyChanges());
        Assert.Empty(server.Executed);
      }
    }

    // Security opens 019's MySQL security manager: its control reads the "MySqlOptions" group that Studio/registry gives
    // the manager's module, and shows the tree that the MySQL container's registrations make for its connection: the
    // accounts that the local MariaDB shows studio_test, as users, or grouped under their hosts. A user's object names
    // itself (ToString) as the manager's header shows it.
    [Fact]
    public void TheMySqlSecurityManagersRegistrationsListTheAccountsTheLocalServerShowsByUserAndByHost()
    {
      OnLocalServer(hierarchy =>
      {
        Assert.Contains("studio_test@localhost", Children(hierarchy, null).Select(n => n.NodeObject + "@" + ((MySqlUser)n.NodeObject).Host));
        hierarchy.SchemaType = SchemaType.Host;
        INode host = Children(hierarchy, null).Single(n => n.Text == "localhost");
        Assert.Contains("studio_test", Children(hierarchy, host).Select(n => n.Text));
        Assert.True(((MySqlUser)hierarchy.SecurityObject.CreateDbObject("User")).IsNotCreated);
      });
    }

    // The manager's tree (DbSecurityHierarchyControl, 043's hierarchy control) takes the hierarchy at top level and
    // shows the accounts that it reads in the background.
    [Fact]
    public void TheSecurityTreeShowsTheAccountsItsHierarchyReadsInTheBackground()
    {
      OnLocalServer(hierarchy =>
      {
        if (ServiceManager.Images == null)
          ServiceManager.AddService(typeof(IImageRepository).GUID, new ImageRepository());
        var refreshed = new ManualResetEvent(false);
        using (var form = new Form())
        using (var tree = new DbSecurityHierarchyControl { Dock = DockStyle.Fill })
        {
          form.Controls.Add(tree);
          // The control's window is made (its events come on its thread) but not shown: its loading text is painted
          // in the skin's colour, which only the studio gives.
          Assert.NotEqual(IntPtr.Zero, tree.Handle);
          tree.Hierarchy = hierarchy;
          hierarchy.Refreshed += (s, e) => refreshed.Set();
          Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return refreshed.WaitOne(0); }, 20000));
          Assert.Contains("studio_test", tree.Nodes.Cast<Crownwood.DotNetMagic.Controls.Node>().Select(n => n.Text));
        }
      });
    }

    // The security manager's Refresh (and Save, Undo) is a bar item bound to a shell command (BindButton): when the window
    // updates its controls, the item takes the state that the window's own update handler gives the command.
    [Fact]
    public void AToolbarItemBoundToACommandFollowsTheStateTheWindowsHandlerGivesIt()
    {
      var refresh = new Moq.Mock<ICommand>();
      refresh.SetupGet(c => c.Name).Returns("Refresh");
      refresh.SetupGet(c => c.Group).Returns("Standard");
      refresh.SetupProperty(c => c.Enabled, false);
      object previous = ServiceManager.TryGetService(typeof(ICommandService).GUID);
      ServiceManager.AddService(typeof(ICommandService).GUID, Moq.Mock.Of<ICommandService>(s => s.FindCommand("Refresh", "Standard") == refresh.Object));
      try
      {
        using (var window = new BoundWindow())
        {
          window.Refreshing = false;
          window.UpdateNow();
          Assert.True(window.Item.Enabled);
          // A click runs the command on this window alone, whatever window is active (a SQL document's Save would save it).
          window.Item.PerformClick();
          Moq.Mock.Get(ServiceManager.Commands).Verify(s => s.InvokeCommand(refresh.Object, window, Moq.It.Is<IEnumerable<ICommandTarget>>(chain => chain.Single() == window)));
          window.Refreshing = true;
          window.UpdateNow();
          Assert.False(window.Item.Enabled);
        }
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(ICommandService).GUID, previous);
        else
          ServiceManager.RegisterService(typeof(ICommandService).GUID, _ => null);
      }
    }

    public class BoundWindow : ToolWindowControlWithToolbar
    {
      public readonly DevExpress.XtraBars.BarButtonItem Item = new DevExpress.XtraBars.BarButtonItem { Enabled = false };
      public bool Refreshing;

      public BoundWindow()
      {
        RegisterCommandHandlers("Refresh", "Standard", (ICommand c, ref CommandStatus s, object p) => { }, (ICommand c, ref CommandStatus s, object p) => c.Enabled = !Refreshing);
        BindButton(Item, "Refresh", "Standard", false, false);
      }

      public void UpdateNow()
      {
        UpdateControls();
      }
    }

    static void OnLocalServer(Action<ISecurityDataConnectionHierarchy> run)
    {
      Type module = typeof(IOptionGroup).Assembly.GetType("Devart.SytaTor.SecurityManager.MySql.MySqlSecurityManagerModule", true);
      Assert.Equal(false, ((IOptionProvider)Activator.CreateInstance(module, true)).CreateOptionGroup("MySqlOptions").GetValue("GroupByHost"));
      var root = new IocContainer();
      Guid id = RegisterMySql(root);
      Guid[] replaced = { typeof(IIocContainer).GUID, typeof(IShell).GUID, typeof(IDatabaseProviderService).GUID };
      object[] previous = replaced.Select(service => ServiceManager.TryGetService(service)).ToArray();
      var factory = root[id].Resolve<IDatabaseProviderObjectFactory>();
      var mySql = Moq.Mock.Of<IDatabaseProvider>(provider => provider.Guid == id && provider.CreateObject("Factory") == factory);
      ServiceManager.AddService(replaced[0], root);
      ServiceManager.AddService(replaced[1], new Moq.Mock<IShell>().Object);
      ServiceManager.AddService(replaced[2], Moq.Mock.Of<IDatabaseProviderService>(providers => providers[id] == mySql));
      try
      {
        var support = (IDataConnectionSupport)((IFactory)factory).CreateObject("DataConnectionSupport");
        support.ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
        run(root[id].Resolve<ISecurityDataConnectionHierarchy>(support));
      }
      finally
      {
        for (int i = 0; i < replaced.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(replaced[i], previous[i]);
          else
            ServiceManager.RegisterService(replaced[i], _ => null);
      }
    }

    // The MySQL provider's and security manager's registrations in their container under the root; answers its id.
    static Guid RegisterMySql(IocContainer root)
    {
      IIocContainerBuilder builder = null;
      Guid id = Guid.Empty;
      foreach (string name in new[] { "Devart.SytaTor.MySql.MySqlIocModuleRegistration", "Devart.SytaTor.Security.MySql.MySqlSecurityIocModuleRegistration" })
      {
        Type registration = typeof(IOptionGroup).Assembly.GetType(name, true);
        id = new Guid(((IocRegistrationAttribute)Attribute.GetCustomAttribute(registration, typeof(IocRegistrationAttribute))).ContainerId);
        ((IIocModuleRegistration)Activator.CreateInstance(registration)).Register(builder = builder ?? root.CreateContainer(id));
      }
      return id;
    }

    // The security manager's own user editor (000_Core's MySqlUserEditorControl, as 019's manager control makes it) on a user of a MySQL 8 server.
    static Devart.SytaTor.Security.MySql.MySqlUserEditorControl UserEditor(MySqlUser user)
    {
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new ImageRepository());
      var root = new IocContainer();
      var control = new Devart.SytaTor.Security.MySql.MySqlUserEditorControl(root[RegisterMySql(root)], null);
      control.Initialize(user, null);
      return control;
    }

    // A limit typed in its box on the General page and left (Tab) marks the user modified (the manager then enables Save and
    // View Changes) and is scripted as ALTER USER. Mono's number box dropped typed text that was left without Enter.
    [Fact]
    public void ALimitTypedOnTheUsersGeneralPageAndLeftMarksTheUserModifiedAndIsScriptedAsAlterUser()
    {
      var user = new MySqlUser("ann", "%", new MySqlLoginServer().Support) { IsNotCreated = false, AuthenticationPlugin = "mysql_native_password" };
      using (var control = UserEditor(user))
      {
        int changed = 0;
        control.DbObjectChanged += delegate { changed++; };
        var page = (Control)control.DbObjectEditor.EditorPages["General"].EditorPage;
        Control box = page.Controls.Find("edMaxQueries", true)[0];
        TextBox typed = box.Controls[0].Controls.OfType<TextBox>().Single();
        typed.Text = "5";
        Assert.Equal(0, changed);
        typeof(Control).GetMethod("OnLostFocus", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(typed, new object[] { EventArgs.Empty });
        Assert.NotEqual(0, changed);
        Assert.Equal("ALTER USER 'ann'@'%' WITH MAX_QUERIES_PER_HOUR 5 MAX_UPDATES_PER_HOUR 0 MAX_CONNECTIONS_PER_HOUR 0 MAX_USER_CONNECTIONS 0;", control.GetCurrentAlterText(true));
      }
    }

    // The user editor has tabs for the predefined roles and global privileges pages; a page loads when its tab is chosen.
    [Fact]
    public void TheUserEditorsRolesAndGlobalPrivilegesTabsLoadTheirPagesWhenChosen()
    {
      var user = new MySqlUser("ann", "%", new MySqlLoginServer().Support) { IsNotCreated = false, AuthenticationPlugin = "mysql_native_password" };
      using (var control = UserEditor(user))
      {
        var tabs = control.Controls.OfType<XtraTabControl>().Single();
        Assert.Equal(new[] { "General", "VirtualRoles", "SystemPrivileges" }, tabs.TabPages.Cast<XtraTabPage>().Select(tab => (string)tab.Tag));
        Assert.Null(control.DbObjectEditor.EditorPages["SystemPrivileges"].EditorPage);
        Assert.NotEqual(IntPtr.Zero, tabs.Handle); // a tab is chosen on a tab control that is made
        tabs.SelectedTabPage = (XtraTabPage)tabs.TabPages[2];
        var page = (Control)control.DbObjectEditor.EditorPages["SystemPrivileges"].EditorPage;
        Assert.Same(tabs.TabPages[2], page.Parent);
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)page.Controls.Find("dgPrivileges", true)[0]).MainView;
        // Reload's Granted cell ticked in its editor (a check box, the column holding booleans) and left.
        view.FocusedRowHandle = view.LocateByValue(0, view.Columns["Name"], "Reload");
        view.FocusedColumn = view.Columns["Granted"];
        view.ShowEditor();
        ((DevExpress.XtraEditors.CheckEdit)view.ActiveEditor).Checked = true;
        view.CloseEditor();
        Assert.Equal("GRANT RELOAD ON *.* TO 'ann'@'%';", control.GetCurrentAlterText(true));
      }
    }

    // A connectable tool window whose closing is stopped as the security manager stops it on Cancel of its "save changes?"
    // question (DbSecurityManager.SaveChanges throws OperationCanceledException).
    public class CancellingWindow : ConnectableToolWindowControl
    {
      public CancellingWindow() : base(Guid.Empty) { }
      public override void OnClosing() => throw new OperationCanceledException();
    }

    // Cancel keeps the window: its closing (by File > Exit or its own close) is refused, no exception escapes.
    [Fact]
    public void CancelOnTheSaveChangesQuestionKeepsTheWindowOpen()
    {
      Guid[] replaced = { typeof(IDataConnectionService).GUID, typeof(IImageRepository).GUID, typeof(IShell).GUID, typeof(IVisualStyleService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
      ServiceManager.AddService(replaced[0], new Moq.Mock<IDataConnectionService> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[1], new Moq.Mock<IImageRepository> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[2], new Moq.Mock<IShell> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[3], new Moq.Mock<IVisualStyleService> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      try
      {
        using (var window = new CancellingWindow())
          Assert.False(window.OnToolWindowClosing());
      }
      finally
      {
        ServiceRegistrations.Restore(replaced, previous);
      }
    }

    // A security manager of its own; the tree's deletions reach it as OnNodeDeleted.
    public class Manager : DbSecurityManager
    {
      public Manager() : base(new IocContainer(), Guid.Empty) { }
      protected override DbPrincipal ConnectionCurrentUser => null;
      public void Deleted(INode node) => OnNodeDeleted(node);
    }

    // A node deleted in the tree while the edited object holds unsaved edits leaves them marked modified, so that the
    // manager still asks to save them before moving on, or to keep them when the edited object itself was deleted.
    [Fact]
    public void ANodeDeletedInTheTreeKeepsTheEditedObjectsUnsavedEditsMarked()
    {
      Guid[] replaced = { typeof(IDataConnectionService).GUID, typeof(IImageRepository).GUID, typeof(IShell).GUID, typeof(IVisualStyleService).GUID, typeof(ICommandService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
      ServiceManager.AddService(replaced[0], new Moq.Mock<IDataConnectionService> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[1], new Moq.Mock<IImageRepository> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[2], new Moq.Mock<IShell> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[3], new Moq.Mock<IVisualStyleService> { DefaultValue = Moq.DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[4], Moq.Mock.Of<ICommandService>(s => s.FindCommand("Refresh", "Standard") == Moq.Mock.Of<ICommand>(c => c.ToolTip == "Refresh")));
      try
      {
        using (var manager = new Manager())
        {
          var modified = typeof(DbSecurityManager).GetField("isObjectModified", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
          modified.SetValue(manager, true);
          manager.Deleted(Moq.Mock.Of<INode>(n => n.NodeObject == new Principal("USER", "bob", false, null)));
          Assert.True((bool)modified.GetValue(manager));
        }
      }
      finally
      {
        ServiceRegistrations.Restore(replaced, previous);
      }
    }

    static List<INode> Children(ISecurityDataConnectionHierarchy hierarchy, INode node)
    {
      Exception error = null;
      EventHandler<HierarchyAsyncErrorEventArgs> failed = (sender, e) => error = e.Exception;
      hierarchy.AsyncError += failed;
      hierarchy.StartRefresh(node);
      Assert.True(SpinWait.SpinUntil(() => !hierarchy.IsRefreshing, 20000));
      hierarchy.AsyncError -= failed;
      Assert.Null(error);
      return hierarchy.GetChildren(node).Cast<INode>().ToList();
    }
  }
}
