using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
  public class ConnectionCreationTests : IDisposable
  {
    // The schema export wizard reads a template's connection string with CheckConnectionStringCapability and shows an
    // ArgumentException as "invalid template file": a string that no builder reads, or none, must fail before any
    // connection is looked up or made.
    [Theory]
    [InlineData("Data Source=srv;Initial Catalog")]
    [InlineData("")]
    public void CreateConnection_RejectsAnUnreadableConnectionString(string connectionString)
    {
      Assert.ThrowsAny<ArgumentException>(() => SytaTorUtils.CreateConnection(Guid.NewGuid(), Guid.Empty, "backup.xml", null,
        connectionString, "name", ConnectionCreationOptions.CheckConnectionStringCapability | ConnectionCreationOptions.StorePassword, false));
    }

    // The connection list (035 DataConnectionService, 054 DataConnection, 035's connection editor form) on a provider of
    // the test's own, whose connection opens through the framework's SqlClient (no SQL Server can be had here). The
    // shell's services that the list calls are replaced, and put back after each test.
    static readonly Guid ProviderId = new Guid("6d1c3c83-2f4f-4b8e-9a53-35b0c0ffee35");
    const string ProviderName = "h35b test provider";
    static readonly string ProviderKey = @"Software\Devart\sytaTor Common Settings\Connections\" + ProviderName;
    static readonly Guid[] replaced = { typeof(IUIShell).GUID, typeof(IShell).GUID, typeof(IOutputService).GUID, typeof(IMessageService).GUID,
      typeof(IDocumentService).GUID, typeof(IIocContainer).GUID, typeof(IDatabaseProviderService).GUID, typeof(IDataConnectionService).GUID,
      typeof(IWindowService).GUID };
    readonly ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
    readonly List<string> output = new List<string>();

    public ConnectionCreationTests()
    {
      Registry.CurrentUser.DeleteSubKeyTree(ProviderKey, false);
      ServiceManager.AddService(typeof(IUIShell).GUID, Fake.Of<IUIShell>((m, a) => m == "get_GUIMode" ? (object)GUIMode.Console : null));
      ServiceManager.AddService(typeof(IShell).GUID, Fake.Of<IShell>((m, a) => null));
      ServiceManager.AddService(typeof(IOutputService).GUID, Fake.Of<IOutputService>((m, a) => { if (m == "OutputString") output.Add((string)a[1]); return null; }));
      ServiceManager.AddService(typeof(IMessageService).GUID, Fake.Of<IMessageService>((m, a) => null));
      IIocContainer providerContainer = Fake.Of<IIocContainer>((m, a) => null);
      ServiceManager.AddService(typeof(IIocContainer).GUID, Fake.Of<IIocContainer>((m, a) => m == "get_Item" ? providerContainer : null));
      ServiceManager.AddService(typeof(IDocumentService).GUID, Fake.Of<IDocumentService>((m, a) => m == "GetEnumerator" ? new object[0].GetEnumerator() : null));
      // The start's window service, with no window open: the connection toolbar's handlers walk it when a connection is added.
      ServiceManager.AddService(typeof(IWindowService).GUID, Fake.Of<IWindowService>((m, a) => m == "GetEnumerator" ? ((IEnumerable<IWindow>)new IWindow[0]).GetEnumerator() : null));
      object provider = Fake.Of<IDatabaseProvider>((m, a) => m == "get_Guid" ? (object)ProviderId : m == "get_DisplayName" ? ProviderName
        : m == "CreateObject" ? ((string)a[0] == "DataConnectionSupport" ? Support() : (string)a[0] == "DataConnectionEditor" ? new Editor() : null) : null, typeof(IFactory));
      factory = Fake.Of<IDatabaseProviderObjectFactory>((m, a) => m == "CreateObject" ? Support() : null, typeof(IFactory));
      ServiceManager.AddService(typeof(IDatabaseProviderService).GUID, Fake.Of<IDatabaseProviderService>((m, a) =>
        m == "get_Count" ? (object)1 : m == "get_Item" && (a[0] is int || ProviderId.Equals(a[0])) ? provider : null));
    }

    public void Dispose()
    {
      ServiceRegistrations.Restore(replaced, previous);
      Registry.CurrentUser.DeleteSubKeyTree(ProviderKey, false);
    }

    // The studio's start: the connection list is created (loading what is stored) and registered as the service.
    static DataConnectionService Start()
    {
      var service = new DataConnectionService(true);
      ServiceManager.AddService(typeof(IDataConnectionService).GUID, service);
      return service;
    }

    // New, edit (through the connection editor form, as Modify Connection runs it), test (up to the server, which cannot
    // be reached), delete; the list is kept across a restart, the password only where it is saved.
    [Fact]
    public void ConnectionManager_NewEditTestDelete_ListKeptAcrossRestart()
    {
      DataConnectionService service = Start();
      IDataConnection first = service.CreateConnection(ProviderId, "Data Source=nosuchhost.invalid;User ID=sa;Password=one;Connect Timeout=3", "Sales", false);
      IDataConnection second = service.CreateConnection(ProviderId, "Data Source=other.invalid;User ID=dev", "Stock", false);
      Assert.Equal(new[] { "Sales", "Stock" }, service.GetConnections().Select(c => c.Name));
      Assert.Equal("Data Source=nosuchhost.invalid;User ID=sa;Connect Timeout=3", first.DisplayConnectionString);

      Editor.Next = Tuple.Create("Archive", "Data Source=archive.invalid;User ID=dev");
      var timer = new Timer { Interval = 200 };
      timer.Tick += delegate
      {
        Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "StudioConnectionEditorForm");
        if (form == null)
          return;
        timer.Stop();
        ((IButtonControl)form.Controls.Find("btOK", true)[0]).PerformClick();
      };
      timer.Start();
      service.ModifyConnection(second, null);
      Assert.Equal("Archive", second.Name);
      Assert.Contains(output, line => line.Contains("ConnectionModifiedRename"));

      Assert.ThrowsAny<SqlException>(() => first.Open());

      service.RemoveConnection(first);
      Assert.Equal(new[] { "Archive" }, service.GetConnections().Select(c => c.Name));
      service.Unload();

      DataConnectionService restarted = Start();
      IDataConnection kept = Assert.Single(restarted.GetConnections());
      Assert.Equal("Archive", kept.Name);
      Assert.Equal("Data Source=archive.invalid;User ID=dev", kept.DisplayConnectionString);
      Assert.Equal(second.Id, kept.Id);
    }

    // The stored connections are numbered subkeys "0", "1", ... "10": they load in number order, not in the subkeys'
    // text order (where "10" comes before "2"); a password that is not saved is not written.
    [Fact]
    public void Restart_KeepsTheOrderOfMoreThanTenConnections_AndNoUnsavedPassword()
    {
      DataConnectionService service = Start();
      string[] names = Enumerable.Range(1, 12).Select(i => "Server " + i).ToArray();
      foreach (string name in names)
        service.CreateConnection(ProviderId, "Data Source=" + name.Replace(' ', '_') + ".invalid;User ID=sa", name, false);
      service.SaveConnections();
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProviderKey + @"\10"))
        Assert.Null(key.GetValue("Password"));

      Assert.Equal(names, Start().GetConnections().Select(c => c.Name));
    }

    // A saved password is written encrypted (bytes, not its text) and read back at the next start.
    [Fact]
    public void SavedPassword_WrittenEncrypted_ReadBackAtRestart()
    {
      DataConnectionService service = Start();
      service.CreateConnection(ProviderId, "Data Source=nosuchhost.invalid;User ID=sa;Password=s3cret", "Sales", false);
      service.SaveConnections();
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProviderKey + @"\0"))
        Assert.IsType<byte[]>(key.GetValue("Password"));
      Assert.Equal("s3cret", Assert.Single(Start().GetConnections()).SecurityInfo["Password"]);
    }

    // A connection stored before the SecurityInfo key: the encrypted password stands alone beside the other values.
    [Fact]
    public void SavedPasswordWithoutSecurityInfo_ReadBackAtRestart()
    {
      DataConnectionService service = Start();
      service.CreateConnection(ProviderId, "Data Source=nosuchhost.invalid;User ID=sa;Password=s3cret", "Sales", false);
      service.SaveConnections();
      Registry.CurrentUser.DeleteSubKeyTree(ProviderKey + @"\0\SecurityInfo");
      Assert.Equal("s3cret", Assert.Single(Start().GetConnections()).SecurityInfo["Password"]);
    }

    // Refresh of the whole list (the explorer's root, a null node) reads the stored connections again: they stay in the
    // list and in storage.
    [Fact]
    public void RefreshOfTheWholeList_KeepsTheStoredConnections()
    {
      DataConnectionService service = Start();
      service.CreateConnection(ProviderId, "Data Source=a.invalid;User ID=sa", "Sales", false);
      service.CreateConnection(ProviderId, "Data Source=b.invalid;User ID=dev", "Stock", false);
      service.SaveConnections();
      service.StartRefresh(null);
      Assert.Equal(new[] { "Sales", "Stock" }, service.GetConnections().Select(c => c.Name));
      Assert.Equal(new[] { "Sales", "Stock" }, Start().GetConnections().Select(c => c.Name));
    }

    // The package's settings export of the connection list (054 ConnectionPersistence on XmlStorageGeneral): written into
    // a setting element and read back as the settings import hands it (on the element's first child); a stored connection
    // that the list already has is skipped, another one is added.
    [Fact]
    public void SettingsExport_ConnectionsReadBack_AnExistingOneSkipped()
    {
      DataConnectionService service = Start();
      service.CreateConnection(ProviderId, "Data Source=a.invalid;User ID=sa", "Sales", false);
      IDataConnection stock = service.CreateConnection(ProviderId, "Data Source=b.invalid;User ID=dev", "Stock", false);
      Type persistence = typeof(DataConnectionService).Assembly.GetType("ConnectionPersistence", true);
      var text = new StringWriter();
      using (var writer = new System.Xml.XmlTextWriter(text))
      {
        writer.WriteStartElement("Settings");
        persistence.GetMethod("SaveConnections").Invoke(null, new object[] { writer });
        writer.WriteEndElement();
      }
      service.RemoveConnection(stock);

      var reader = new System.Xml.XmlTextReader(new StringReader(text.ToString()));
      reader.Read();
      reader.Read();
      persistence.GetMethod("LoadConnections").Invoke(null, new object[] { reader });
      Assert.Equal(new[] { "Sales", "Stock" }, service.GetConnections().Select(c => c.Name));
      Assert.Equal(System.Xml.XmlNodeType.EndElement, reader.NodeType);
    }

    // The provider's connection: the secret parameters are the password; opening goes to the server through SqlClient.
    // The studio's start (README "Start"): the installer's registry data beside Studio.exe names the module of the
    // connection and provider services, which hands them as the shell asks for them (IModule.GetService); /setup loads
    // the modules and the module's SetupUI adds the connection commands and toolbar to the UI cache.
    [Fact]
    public void TheStudiosRegistryJoinsTheConnectionListToItsStart()
    {
      string bin = Path.GetDirectoryName(typeof(ConnectionCreationTests).Assembly.Location);
      string root = Path.Combine(bin, "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string, string, string> value = (folder, key, name) => XElement.Load(Path.Combine(root, folder, key.ToLowerInvariant(), "values.xml"))
        .Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
      string module = value("services", typeof(IDataConnectionService).GUID.ToString("B"), "Module");
      Assert.Equal(module, value("services", typeof(IDatabaseProviderService).GUID.ToString("B"), "Module"));
      var instance = (IModule)typeof(IModule).Assembly.CreateInstance(value("modules", module, "Class"));
      Assert.IsType<DataConnectionService>(instance.GetService(typeof(IDataConnectionService).GUID));
      Assert.IsAssignableFrom<IDatabaseProviderService>(instance.GetService(typeof(IDatabaseProviderService).GUID));

      string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "studio-" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Studio.exe") + "\" /console /setup") { UseShellExecute = false };
        psi.EnvironmentVariables["HOME"] = home;
        psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
        psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(bin, "registry");
        using (Process studio = Process.Start(psi))
        {
          Assert.True(studio.WaitForExit(120000), "Studio.exe /setup did not end");
          Assert.Equal(0, studio.ExitCode);
        }
        string cache = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(home, ".config", "Devart", "sytaTor Studio", "uicache.dat")));
        Assert.Contains("ConnectionList", cache);
        Assert.Contains("BeginTransaction", cache);
      }
      finally
      {
        Directory.Delete(home, true);
      }
    }

    // The connection editor's category box (035's selector) holds image combo items that wrap the provider's
    // categories: a chosen category is read back by its id when the editor is closed with OK.
    [Fact]
    public void TheConnectionEditorsCategoryBoxGivesTheChosenCategorysId()
    {
      Guid[] ids = { typeof(ICategoryService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        Guid id = Guid.NewGuid();
        var category = Fake.Of<ICategory>((m, a) => m == "get_Id" ? (object)id : m == "get_Name" ? "Production" : null);
        var categories = Fake.Of<ICategoryProvider>((m, a) => m == "GetCategories" ? new[] { category } : null);
        var images = Fake.Of<ICategoryImageProvider>((m, a) => m == "GetImage" ? new System.Drawing.Bitmap(16, 16) : null);
        ServiceManager.AddService(typeof(ICategoryService).GUID, Fake.Of<ICategoryService>((m, a) =>
          m == "GetCategoryProvider" ? categories : m == "GetCategoryImageProvider" ? (object)images : null));
        using (var selector = new Devart.SytaTor.Controls.CategorySelectorControl(ProviderId))
        {
          Assert.Equal(Guid.Empty, selector.CategoryId);
          selector.CategoryId = id;
          Assert.Equal(id, selector.CategoryId);
        }
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    // A connection's category marker drawn beside its icon: the marker on the left of an icon is a
    // composite of its own, not the one built earlier with the marker on the right.
    [Fact]
    public void ACategoryMarkerLeftOfAnIconIsDrawnOnTheLeft()
    {
      var category = new Category(Guid.NewGuid(), "Production", CategoryShape.Circle, System.Drawing.Color.Red);
      if (!(ServiceManager.Images is Devart.Shell.Utils.ImageRepository)) // a mock left by another test has no image size
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      using (var provider = new CategoryImageProvider())
      using (var icon = new System.Drawing.Bitmap(16, 16))
      {
        provider.GetComplexImage(category, icon, ImageLocationType.Right);
        var left = (System.Drawing.Bitmap)provider.GetComplexImage(category, icon, ImageLocationType.Left);

        Assert.Equal(255, left.GetPixel(8, 8).A);
      }
    }

    static object factory;

    static IDataConnectionSupport Support()
    {
      string connectionString = null;
      IDataConnection connection = null;
      SchemaType schemaType = SchemaType.None;
      IHierarchy objects = Fake.Of<IHierarchy>((m, a) => null);
      Func<string, string> host = cs => new DbConnectionStringBuilder { ConnectionString = cs ?? "" }.TryGetValue("Data Source", out object value) ? (string)value : "";
      return Fake.Of<IDataConnectionSupport>((m, a) =>
      {
        switch (m)
        {
          case "get_Provider": return ProviderId;
          case "get_Factory": return factory;
          case "CopyTo": ((IDataConnectionSupport)a[0]).ConnectionString = connectionString; return null;
          case "get_ConnectionString": return connectionString;
          case "set_ConnectionString": connectionString = (string)a[0]; return null;
          case "get_DataConnection": return connection;
          case "set_DataConnection": connection = (IDataConnection)a[0]; return null;
          case "get_SchemaType": return schemaType;
          case "set_SchemaType": schemaType = (SchemaType)a[0]; return null;
          case "get_Hierarchy": return objects;
          case "GetDefaultName": return host(connectionString);
          case "IsNameAutoGenerated": return ((string)a[0]).StartsWith(host(connectionString), StringComparison.Ordinal);
          case "GetSecurityInfo":
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return new Dictionary<string, string> { { "Password", builder.TryGetValue("Password", out object password) ? (string)password : null } };
          case "GetProperty": return a[0] as string == "Encoding" ? null : (object)true;
          case "LoginEquivalentTo": return host((string)a[0]) == host(connectionString);
          case "Open":
            using (var sql = new SqlConnection(connectionString))
              sql.Open();
            return null;
        }
        return null;
      });
    }

    // The provider's connection editor: what the user types is Next (name, connection string).
    class Editor : UserControl, IDataConnectionEditor
    {
      public static Tuple<string, string> Next;
      public object ConnectionString => Next.Item2;
      public bool IsConnectionStringUsable => true;
      public string HelpKeyword => "";
      public event EventHandler Change;
      public void LoadProperties(IDataConnection connection) { }
      public void SaveProperties(IDataConnection connection)
      {
        connection.Name = Next.Item1;
        connection.DisplayConnectionString = Next.Item2;
      }
      public void OnConnectionStringChanged() => Change?.Invoke(this, EventArgs.Empty);
    }

    // The login form while its attempt runs (Connect pressed, ConnectFormBase greys its controls): Connect is greyed,
    // and Stop, which ends an attempt on a server that does not answer, stays enabled with the panel that holds it.
    [Fact]
    public void TheLoginFormKeepsStopEnabledWhileItsAttemptRuns()
    {
      using (var form = new ConnectFormBase())
      {
        typeof(ConnectFormBase).GetMethod("EnableControls", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, false });
        Func<string, Control> button = name => (Control)typeof(ConnectFormBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        Assert.False(button("btConnect").Enabled);
        Assert.True(button("btCancel").Enabled, "Stop is greyed while the attempt runs");
      }
    }

    // A database action (attach, detach, encryption) refuses edits of the connection it works on while it is open;
    // another connection of the list can still be edited.
    [Fact]
    public void ADatabaseActionRefusesEditsOfItsOwnConnectionOnly()
    {
      DataConnectionService service = Start();
      IDataConnection used = service.CreateConnection(ProviderId, "Data Source=used.invalid;User ID=sa", "Sales", false);
      IDataConnection other = service.CreateConnection(ProviderId, "Data Source=other.invalid;User ID=dev", "Stock", false);
      var action = new DatabaseAction { ConnectionSupport = used.ConnectionSupport };
      try
      {
        Assert.Throws<OperationCanceledException>(() => service.ModifyConnection(used, null));
        Editor.Next = Tuple.Create("Archive", "Data Source=archive.invalid;User ID=dev");
        var timer = new Timer { Interval = 200 };
        timer.Tick += delegate
        {
          Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "StudioConnectionEditorForm");
          if (form != null)
          {
            timer.Stop();
            ((IButtonControl)form.Controls.Find("btOK", true)[0]).PerformClick();
          }
        };
        timer.Start();
        service.ModifyConnection(other, null);
        Assert.Equal("Archive", other.Name);
      }
      finally
      {
        action.Dispose();
        action.ConnectionSupport = null;
        service.Unload();
      }
    }

    // The studio's provider list fills from the providers' containers when first asked: its count, which the server list
    // and the connection grid read before any provider, already counts them.
    [Fact]
    public void TheProviderListCountsItsProvidersBeforeAnyIsRead()
    {
      var root = new IocContainer();
      new IocContainer(ProviderId, root);
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      var providers = (IDatabaseProviderService)new DataConnectionModule().GetService(typeof(IDatabaseProviderService).GUID);
      Assert.Equal(1, providers.Count);
    }

    class DatabaseAction : DatabaseActionPresenter
    {
      readonly Control view = new Form { Text = "Detach Database" };
      public override Control View => view;
      public override string GetScript() => string.Empty;
      public override void CancelAction() { }
    }

    // An interface answered by a function of the member's name and arguments (a value type's default otherwise).
    class Fake : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> answer;
      readonly Type[] types;
      Fake(Type type, Func<string, object[], object> answer, Type[] more) : base(type) { this.answer = answer; types = more.Concat(new[] { type }).ToArray(); }
      public static T Of<T>(Func<string, object[], object> answer, params Type[] more) => (T)new Fake(typeof(T), answer, more).GetTransparentProxy();
      public string TypeName { get; set; }
      public bool CanCastTo(Type type, object o) => types.Any(type.IsAssignableFrom);
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        try
        {
          object value = answer(call.MethodName, call.Args);
          Type type = ((MethodInfo)call.MethodBase).ReturnType;
          if (value == null && type.IsValueType && type != typeof(void))
            value = Activator.CreateInstance(type);
          return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
        catch (Exception x)
        {
          return new ReturnMessage(x, call);
        }
      }
    }
  }
}
