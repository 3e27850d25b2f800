using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Xunit;

namespace Tests
{
  // 051's Git client as its VersionControlFactory creates it, on a scripts folder of our own: a clone of a
  // bare repository on this machine (the "server"), run through the git command line (stubs/NGit).
  public class SourceControlTests : IDisposable
  {
    private readonly string root = Path.Combine(Path.GetTempPath(), "h21-vc-" + Guid.NewGuid().ToString("N"));
    private readonly string remote;
    private readonly string scripts;

    public SourceControlTests()
    {
      remote = Path.Combine(root, "server.git");
      scripts = Path.Combine(root, "scripts");
      Directory.CreateDirectory(root);
      Git(root, "init", "-q", "--bare", remote);
      Git(root, "clone", "-q", remote, scripts);
      Git(scripts, "config", "user.name", "Tester");
      Git(scripts, "config", "user.email", "tester@example.org");
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id int);\n");
      Git(scripts, "add", "tables.sql");
      Git(scripts, "commit", "-q", "-m", "first");
      Git(scripts, "push", "-q", "-u", "origin", "HEAD");
    }

    public void Dispose()
    {
      try { Directory.Delete(root, true); } catch (IOException) { }
    }

    private static string Git(string folder, params string[] arguments) => Run("git", folder, arguments);

    private static string Run(string program, string folder, params string[] arguments)
    {
      var info = new ProcessStartInfo(program, string.Join(" ", arguments.Select(a => a.Contains(' ') ? "\"" + a + "\"" : a)))
      { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using (var process = Process.Start(info))
      {
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
        return output;
      }
    }

    private GitRepositoryInfo Link() => new GitRepositoryInfo { Name = "shop scripts", ServerUri = remote, LocalFolder = scripts };

    private IVersionControlClient Connect()
    {
      IVersionControlClient client = VersionControlFactory.CreateClient(Link());
      client.Connect();
      return client;
    }

    [Fact]
    public void LinkOfAScriptsFolderIsWrittenAndReadBack()
    {
      var serializer = new RepositoryInfoSerializer();
      var text = new StringWriter();
      using (var writer = XmlWriter.Create(text))
        serializer.Serialize(writer, Link());
      var read = (GitRepositoryInfo)serializer.Deserialize(XmlReader.Create(new StringReader(text.ToString())));
      Assert.Equal(VersionControlType.Git, read.VersionControl);
      Assert.Equal(new[] { "shop scripts", remote, scripts }, new[] { read.Name, read.ServerUri, read.LocalFolder });
    }

    [Fact]
    public void ChangedScriptIsSeenAgainstTheRepositoryText()
    {
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id int, name text);\n");
      using (IVersionControlClient client = Connect())
        Assert.Equal("CREATE TABLE t (id int);\n", client.GetFileText("tables.sql"));
    }

    [Fact]
    public void CommitOfAddedAndChangedScriptsReachesTheServer()
    {
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id int, name text);\n");
      File.WriteAllText(Path.Combine(scripts, "views.sql"), "CREATE VIEW v AS SELECT 1;\n");
      using (IVersionControlClient client = Connect())
        client.CheckIn(new IRevisionItem[]
        {
          new RevisionItemStub(ChangeType.Added, "views.sql"),
          new RevisionItemStub(ChangeType.Modified, "tables.sql")
        }, "views and names");
      Assert.Equal("views and names", Git(remote, "log", "-1", "--format=%s").Trim());
      Assert.Equal(new[] { "tables.sql", "views.sql" }, Git(remote, "ls-tree", "--name-only", "HEAD").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void HistoryOfAScriptListsItsRevisionsNewestFirst()
    {
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id int, name text);\n");
      Git(scripts, "commit", "-q", "-a", "-m", "second");
      Git(scripts, "push", "-q");
      using (IVersionControlClient client = Connect())
      {
        IRevision[] history = client.GetHistory("tables.sql");
        Assert.Equal(new[] { "second", "first" }, history.Select(r => r.Comment.Trim()).ToArray());
        Assert.Equal(new[] { ChangeType.Modified, ChangeType.Added }, history.Select(r => r.Changeset.Single().ChangeType).ToArray());
        Assert.Equal("Tester", history[0].UserName);
      }
    }

    [Fact]
    public void GetLatestBringsAnotherUsersCommitIntoTheScriptsFolder()
    {
      string other = Path.Combine(root, "other");
      Git(root, "clone", "-q", remote, other);
      File.WriteAllText(Path.Combine(other, "views.sql"), "CREATE VIEW v AS SELECT 1;\n");
      Git(other, "add", "views.sql");
      Git(other, "-c", "user.name=Other", "-c", "user.email=o@example.org", "commit", "-q", "-m", "theirs");
      Git(other, "push", "-q");
      using (IVersionControlClient client = Connect())
        Assert.Equal(new[] { "views.sql" }, client.CheckOut());
      Assert.Equal("CREATE VIEW v AS SELECT 1;\n", File.ReadAllText(Path.Combine(scripts, "views.sql")));
    }

    // 051's Mercurial client (stubs/Mercurial, through the hg command line) on a clone of a repository of our own:
    // an added script is committed and pushed, and the script's history lists both revisions.
    [Fact]
    public void MercurialCommitReachesTheServerAndItsHistory()
    {
      string server = Path.Combine(root, "server.hg"), clone = Path.Combine(root, "hg-scripts");
      Hg(root, "init", server);
      Hg(root, "clone", "-q", server, clone);
      File.AppendAllText(Path.Combine(clone, ".hg", "hgrc"), "[ui]\nusername = Tester\n");
      File.WriteAllText(Path.Combine(clone, "tables.sql"), "CREATE TABLE t (id int);\n");
      Hg(clone, "commit", "-q", "-A", "-m", "first");
      Hg(clone, "push", "-q");
      File.WriteAllText(Path.Combine(clone, "tables.sql"), "CREATE TABLE t (id int, name text);\n");
      File.WriteAllText(Path.Combine(clone, "views.sql"), "CREATE VIEW v AS SELECT 1;\n");
      using (IVersionControlClient client = VersionControlFactory.CreateClient(new MercurialRepositoryInfo { Name = "shop scripts", ServerUri = server, LocalFolder = clone }))
      {
        client.Connect();
        client.CheckIn(new IRevisionItem[] { new RevisionItemStub(ChangeType.Added, "views.sql"), new RevisionItemStub(ChangeType.Modified, "tables.sql") }, "views and names");
        Assert.Equal(new[] { "views and names", "first" }, client.GetHistory("tables.sql").Select(r => r.Comment.Trim()).ToArray());
      }
      Assert.Equal("views and names", Hg(server, "log", "-l", "1", "--template", "{desc}"));
      Assert.Equal("CREATE VIEW v AS SELECT 1;\n", Hg(server, "cat", "-r", "tip", "views.sql"));
    }

    private static string Hg(string folder, params string[] arguments) => Run("hg", folder, arguments);

    [Fact]
    public void ScriptMissingFromTheRepositoryIsReportedAsNotFound()
    {
      using (IVersionControlClient client = Connect())
        Assert.Throws<RevisionItemNotFoundException>(() => client.GetFileText("procedures.sql"));
    }

    [Fact]
    public void RejectedPushRollsTheLocalCommitBack()
    {
      // Someone else pushed first: the server is ahead, so the push is refused.
      string other = Path.Combine(root, "other");
      Git(root, "clone", "-q", remote, other);
      Git(other, "-c", "user.name=Other", "-c", "user.email=o@example.org", "commit", "-q", "--allow-empty", "-m", "theirs");
      Git(other, "push", "-q");
      string head = Git(scripts, "rev-parse", "HEAD");
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id bigint);\n");
      using (IVersionControlClient client = Connect())
        Assert.ThrowsAny<VersionControlException>(() => client.CheckIn(new IRevisionItem[] { new RevisionItemStub(ChangeType.Modified, "tables.sql") }, "mine"));
      Assert.Equal(head, Git(scripts, "rev-parse", "HEAD"));
    }

    [Fact]
    public void RejectedPushKeepsTheEditedScriptInTheScriptsFolder()
    {
      string other = Path.Combine(root, "other");
      Git(root, "clone", "-q", remote, other);
      Git(other, "-c", "user.name=Other", "-c", "user.email=o@example.org", "commit", "-q", "--allow-empty", "-m", "theirs");
      Git(other, "push", "-q");
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id bigint);\n");
      using (IVersionControlClient client = Connect())
        Assert.ThrowsAny<VersionControlException>(() => client.CheckIn(new IRevisionItem[] { new RevisionItemStub(ChangeType.Modified, "tables.sql") }, "mine"));
      Assert.Equal("CREATE TABLE t (id bigint);\n", File.ReadAllText(Path.Combine(scripts, "tables.sql")));
    }

    // The studio's first start (ShellBase): the MEF service reads the exports of the assemblies that Studio.exe.config
    // lists, then the IoC container service lets each [IocRegistration] module register and caches the registrations.
    // 051's module gives the service that keeps the linked repositories, saved in vc.xml in the shell's config folder
    // and read back by the next start. Run in a domain of its own, so that the shell services it sets stay out of the
    // other tests.
    [Fact]
    public void TheStudiosContainerGivesTheRepositoryListThatKeepsALinkAcrossRestarts()
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(StartTwiceWithALink);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void StartTwiceWithALink()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      ServiceManager.AddService(typeof(IShell).GUID, new ConfigFolderShell(folders[0]).GetTransparentProxy());
      Assembly studio = typeof(IMefService).Assembly;
      var mef = (ICacheable)Activator.CreateInstance(studio.GetType("Devart.Shell.MefService", true), Path.Combine(Path.GetDirectoryName(studio.Location), "Studio.exe.config"));
      mef.SaveToCache(new MemoryStream());
      ServiceManager.AddService(typeof(IMefService).GUID, mef);
      ServiceManager.AddService(typeof(IModuleManager).GUID, new Moq.Mock<IModuleManager>().Object); // the start's module manager, which 037's registration asks
      Type containerService = studio.GetType("Devart.Shell.IocContainerService", true);
      var containers = (ICacheable)Activator.CreateInstance(containerService, true);
      ServiceManager.AddService(typeof(IIocContainer).GUID, containers);
      var cache = new MemoryStream();
      containers.SaveToCache(cache);

      var service = ServiceManager.Container.Resolve<IVersionControlService>();
      Assert.Same(service, ServiceManager.Container.Resolve<IVersionControlService>());
      service.AddRepository(new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] });
      Assert.Throws<InvalidOperationException>(() => service.AddRepository(new GitRepositoryInfo { Name = "Shop Scripts" }));
      // 020's source control service keeps the databases' links to repositories, saved in sclinks.xml.
      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.DatabaseToVersionControlLink", true), true);
      link.Database = "shop";
      link.RepositoryInfo = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      link.UpdateConnection("Data Source=localhost;Initial Catalog=shop", "local", Guid.NewGuid());
      ServiceManager.Container.Resolve<Devart.SytaTor.SourceControl.ISourceControlService>().AddLink(link);

      // The next start reads the registrations from the UI cache.
      containers = (ICacheable)Activator.CreateInstance(containerService, true);
      ServiceManager.AddService(typeof(IIocContainer).GUID, containers);
      cache.Position = 0;
      containers.LoadFromCache(cache);
      var read = (GitRepositoryInfo)ServiceManager.Container.Resolve<IVersionControlService>().FindRepository("SHOP SCRIPTS");
      Assert.Equal(new[] { folders[1], folders[2] }, new[] { read.ServerUri, read.LocalFolder });
      var again = ServiceManager.Container.Resolve<Devart.SytaTor.SourceControl.ISourceControlService>().Links.Single();
      Assert.Equal(new[] { link.Id.ToString(), "shop", "local", link.Provider.ToString(), folders[1] }, new[] { again.Id.ToString(), again.Database, again.ConnectionName, again.Provider.ToString(), ((GitRepositoryInfo)again.RepositoryInfo).ServerUri });
    }

    // The New Repository command (051) opens the repository dialog (053's RepositoryEditorForm, registered by 052);
    // the user picks Git, gives the remote, the name, user and mail, and OK links the repository to the list.
    [Fact]
    public void NewRepositoryCommandLinksAGitRepositoryThroughTheDialog()
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(LinkThroughTheDialog);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    // The studio's start (ShellBase) as far as the version control windows need it: config folder, UI thread, the features that the product's shell (Program's ProductShell) adds, MEF exports, images, IoC modules.
    private static Assembly StartStudio(string configFolder)
    {
      ServiceManager.AddService(typeof(IShell).GUID, new ConfigFolderShell(configFolder).GetTransparentProxy());
      ServiceManager.SyncInvoke = new SynchronizeInvokeEx();
      Assembly studio = typeof(IMefService).Assembly;
      var features = Activator.CreateInstance(studio.GetType("Devart.Shell.FeaturesService", true), true);
      object shell = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(studio.GetType("Devart.Shell.Studio.ProductShell", true));
      typeof(ShellBase).GetField("initParameters_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shell, new ShellInitParameters());
      typeof(ShellBase).GetMethod("InitializeFeatures", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shell, new[] { features });
      ServiceManager.AddService(typeof(IFeaturesService).GUID, features);
      var mef = (ICacheable)Activator.CreateInstance(studio.GetType("Devart.Shell.MefService", true), Path.Combine(Path.GetDirectoryName(studio.Location), "Studio.exe.config"));
      mef.SaveToCache(new MemoryStream());
      ServiceManager.AddService(typeof(IMefService).GUID, mef);
      ServiceManager.AddService(typeof(IModuleManager).GUID, new Moq.Mock<IModuleManager>().Object); // the start's module manager, which 037's registration asks
      ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      var containers = (ICacheable)Activator.CreateInstance(studio.GetType("Devart.Shell.IocContainerService", true), true);
      ServiceManager.AddService(typeof(IIocContainer).GUID, containers);
      containers.SaveToCache(new MemoryStream());
      return studio;
    }

    private static void LinkThroughTheDialog()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      Assembly studio = StartStudio(folders[0]);

      // Windows always has the personal certificate stores that the Git editor lists; Mono makes them on first use.
      foreach (var location in new[] { System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine })
        new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, location).Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
      EventHandler fill = null;
      string[] gitKinds = null;
      VersionControlType[] offered = null;
      string folderError = null, nameError = null;
      int nameInk = -1;
      fill = (sender, e) =>
      {
        var form = System.Windows.Forms.Application.OpenForms.OfType<IRepositoryEditorForm>().FirstOrDefault() as System.Windows.Forms.Form;
        if (form == null)
          return;
        System.Windows.Forms.Application.Idle -= fill;
        var kinds = ((DevExpress.XtraEditors.ImageComboBoxEdit)form.GetType().GetField("cbSourceControlSystem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Properties.Items.Cast<DevExpress.XtraEditors.Controls.ImageComboBoxItem>();
        gitKinds = kinds.Where(k => (VersionControlType)k.Value == VersionControlType.Git).Select(k => k.Description).ToArray();
        offered = kinds.Select(k => (VersionControlType)k.Value).ToArray();
        // OK on the working folder editor with its fields empty keeps the dialog open and shows the folder's error beside it.
        Invoke(form, "btOk_Click", null, EventArgs.Empty);
        object folderEditor = form.GetType().GetProperty("CurrentEditor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        folderError = ((DevExpress.XtraEditors.BaseEdit)folderEditor.GetType().GetField("edDatabaseFolder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(folderEditor)).ErrorText;
        Assert.Equal(System.Windows.Forms.DialogResult.None, form.DialogResult);
        // With a folder given and the name cleared, OK keeps the dialog open with the name's error beside it.
        object folderModel = folderEditor.GetType().GetProperty("ViewModel").GetValue(folderEditor);
        object folderName = folderModel.GetType().GetProperty("NameViewModel").GetValue(folderModel);
        var folderPath = folderModel.GetType().GetProperty("DatabaseFolderViewModel").GetValue(folderModel);
        folderPath.GetType().GetProperty("Folder").SetValue(folderPath, folders[2]);
        folderName.GetType().GetProperty("Name").SetValue(folderName, string.Empty);
        Invoke(form, "btOk_Click", null, EventArgs.Empty);
        nameError = ((DevExpress.XtraEditors.BaseEdit)folderEditor.GetType().GetField("edRepositoryName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(folderEditor)).ErrorText;
        Assert.Equal(System.Windows.Forms.DialogResult.None, form.DialogResult);
        Invoke(form, "SetCurrentEditorType", VersionControlType.Git);
        object editor = form.GetType().GetProperty("CurrentEditor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        object model = editor.GetType().GetProperty("ViewModel").GetValue(editor);
        foreach (var value in new[] { Tuple.Create("UserName", "Tester"), Tuple.Create("Mail", "tester@example.org"), Tuple.Create("ServerUri", folders[1]) })
          model.GetType().GetProperty(value.Item1).SetValue(model, value.Item2);
        var name = model.GetType().GetMethod("GetSettings").Invoke(model, null);
        name.GetType().GetProperty("Name").SetValue(name, "shop scripts");
        // The name field's own paint draws no text of its own under its text box (it stayed drawn there when typed into).
        var nameEdit = (System.Windows.Forms.Control)editor.GetType().GetField("edRepositoryName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
        using (var bitmap = new System.Drawing.Bitmap(nameEdit.Width, nameEdit.Height))
        {
          using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
          {
            graphics.Clear(System.Drawing.Color.White);
            Invoke(nameEdit, "OnPaint", new System.Windows.Forms.PaintEventArgs(graphics, nameEdit.ClientRectangle));
          }
          nameInk = 0;
          for (int y = 0; y < bitmap.Height; y++)
            for (int x = 0; x < bitmap.Width; x++)
              nameInk += bitmap.GetPixel(x, y).GetBrightness() < 0.3f ? 1 : 0;
        }
        Invoke(form, "btOk_Click", null, EventArgs.Empty);
      };
      System.Windows.Forms.Application.Idle += fill;
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.VersionControl.VersionControlModule", true), true);
      // The module's start runs the trial check before its commands are registered: the test begins behind it.
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      var status = default(CommandStatus);
      module.GetType().GetMethod("NewRepository_Invoke", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, status, null });

      var linked = (GitRepositoryInfo)ServiceManager.Container.Resolve<IVersionControlService>().FindRepository("shop scripts");
      Assert.Equal(folders[1], linked.ServerUri);
      Assert.Equal(new[] { "Git" }, gitKinds); // the kinds' list names Git once (its second names are no rows of their own)
      Assert.DoesNotContain(VersionControlType.Conversation, offered); // kinds with no editor are not offered
      Assert.Equal(Devart.SytaTor.VersionControlSR.EmptyFolderName, folderError);
      Assert.Equal(Devart.SytaTor.SourceControlSR.ErrorNoRepositoryNameEntered, nameError);
      Assert.Equal(0, nameInk);
      // The next start reads the link that the dialog wrote (a remote one: no local folder) back from vc.xml.
      var next = (IVersionControlService)Activator.CreateInstance(studio.GetType("Devart.SytaTor.VersionControl.VersionControlService", true), true);
      Assert.Equal(folders[1], ((GitRepositoryInfo)next.FindRepository("shop scripts")).ServerUri);
    }

    // In a new repository dialog, Subversion opens its editor, whose name follows the address; Test on a file address
    // of our own reaches the Subversion client (SharpSvn), and its answer is what the dialog shows.
    [Fact]
    public void SubversionEditorOpensInANewDialogAndItsTestReachesTheClient() => InStudio(OpenSubversionEditor);

    // Team Foundation Server opens its editor, whose model takes the fields' input; Test stops at the client with its error.
    [Fact]
    public void TeamFoundationServerEditorOpensInANewDialogAndTakesInput() => InStudio(OpenTfsEditor);

    private void InStudio(CrossAppDomainDelegate job)
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(job);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    // The New Repository dialog in add mode with the kind picked as the user picks it; answers the editor's view model.
    private static object PickKind(VersionControlType type)
    {
      StartStudio(((string[])AppDomain.CurrentDomain.GetData("folders"))[0]);
      var form = new RepositoryEditorForm(ServiceManager.Container) { RepositoryInfo = null };
      var kinds = (DevExpress.XtraEditors.ImageComboBoxEdit)form.GetType().GetField("cbSourceControlSystem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
      kinds.SelectedItem = kinds.Properties.Items.Cast<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().Single(k => (VersionControlType)k.Value == type);
      object editor = form.GetType().GetProperty("CurrentEditor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
      return editor.GetType().GetProperty("ViewModel").GetValue(editor);
    }

    private static void OpenSubversionEditor()
    {
      object model = PickKind(VersionControlType.Subversion);
      var info = (SvnRepositoryInfo)model.GetType().GetProperty("RepositoryInfo").GetValue(model);
      string url = new Uri(((string[])AppDomain.CurrentDomain.GetData("folders"))[0]).AbsoluteUri;
      model.GetType().GetProperty("ServerUri").SetValue(model, url);
      Assert.Equal(new[] { url, url }, new[] { info.ServerUri.AbsoluteUri, info.Name });
      // SharpSvn is a mixed-mode assembly: Mono can't run its native code, and the client says so instead of ending the process.
      var answer = Assert.Throws<VersionControlException>(() => info.TestConnection(System.Threading.CancellationToken.None));
      Assert.Equal("SharpSvn holds native code, which Mono can't run.", answer.Message);
    }

    private static void OpenTfsEditor()
    {
      object model = PickKind(VersionControlType.TeamFoundationServer);
      var info = (TfsRepositoryInfo)model.GetType().GetProperty("RepositoryInfo").GetValue(model);
      model.GetType().GetProperty("ServerUri").SetValue(model, "http://127.0.0.1:1/tfs");
      model.GetType().GetProperty("IsWindowsAuthenticationUsed").SetValue(model, false);
      Assert.Equal(new object[] { "http://127.0.0.1:1/tfs", true }, new object[] { info.ServerUri.AbsoluteUri, model.GetType().GetProperty("IsStandardAuthentiactionUsed").GetValue(model) });
      // No Team Foundation client library can be had here: the client stops there.
      var answer = Assert.Throws<VersionControlException>(() => info.TestConnection(System.Threading.CancellationToken.None));
      Assert.Equal("The Team Foundation client libraries are not installed.", answer.Message);
    }

    // New Repository's dialog opens the Vault and Perforce editors and their fields take typed input into the repository
    // info. Vault's Test stops at the server (none can be had here) with its error; Perforce's workspace comes from the
    // server, whose list stops with its error, so Test asks for a workspace.
    [Fact]
    public void NewRepositoryDialogOpensTheVaultEditorAndTestStopsAtTheServer()
    {
      string[] seen = TestInTheDialog(VersionControlType.Vault, "127.0.0.1:1", "edRepository");
      Assert.Equal(new[] { "Vault", "tester", "shop" }, seen.Take(3));
      Assert.Contains("System.Net.WebException", seen[3]);
    }

    [Fact]
    public void NewRepositoryDialogOpensThePerforceEditorAndItsWorkspacesStopAtTheServer()
    {
      string[] seen = TestInTheDialog(VersionControlType.Perforce, "127.0.0.1:1", "edPassword");
      Assert.Equal(new[] { "Perforce", "tester", "shop" }, seen.Take(3));
      Assert.Equal(Devart.SytaTor.SourceControlSR.WorkspaceNotSet, seen[3]);
      Assert.Contains("Connect to server failed", seen[4]);
    }

    private string[] TestInTheDialog(VersionControlType kind, string server, string field)
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root });
        domain.SetData("input", new object[] { kind, server, field });
        domain.DoCallBack(TestThroughTheDialog);
        return (string[])domain.GetData("seen");
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void TestThroughTheDialog()
    {
      var input = (object[])AppDomain.CurrentDomain.GetData("input");
      Assembly studio = StartStudio(((string[])AppDomain.CurrentDomain.GetData("folders"))[0]);
      var seen = new string[5];
      ServiceManager.HandleExceptionDelegate = (sender, e) => seen[3] = e.ToString();
      EventHandler fill = null;
      fill = (sender, e) =>
      {
        var form = System.Windows.Forms.Application.OpenForms.OfType<IRepositoryEditorForm>().FirstOrDefault() as System.Windows.Forms.Form;
        if (form == null)
          return;
        System.Windows.Forms.Application.Idle -= fill;
        try
        {
          Invoke(form, "SetCurrentEditorType", input[0]);
          object editor = form.GetType().GetProperty("CurrentEditor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
          Func<string, System.Windows.Forms.Control> control = name => (System.Windows.Forms.Control)editor.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
          control("cbServerUrl").Text = (string)input[1];
          control("cbUserName").Text = "tester";
          control((string)input[2]).Text = "shop";
          var info = ((IRepositoryEditorForm)form).RepositoryInfo;
          var vault = info as VaultRepositoryInfo;
          var perforce = info as PerforceRepositoryInfo;
          seen[0] = info.VersionControl.ToString();
          seen[1] = (vault != null ? vault.AuthenticationInfo : perforce.AuthenticationInfo).User;
          seen[2] = vault != null ? vault.Repository : perforce.AuthenticationInfo.Password;
          if (perforce != null)
            try { Invoke(editor, "cbWorkspace_GetEntries", true); }
            catch (TargetInvocationException error) { seen[4] = error.InnerException.Message; }
          object model = editor.GetType().GetProperty("ViewModel").GetValue(editor);
          Invoke(form, "btTest_Click", null, EventArgs.Empty);
          for (var wait = Stopwatch.StartNew(); (bool)model.GetType().GetMethod("IsConnectionTesting").Invoke(model, null) && wait.Elapsed < TimeSpan.FromSeconds(30);)
            System.Windows.Forms.Application.DoEvents();
          if (perforce != null)
            seen[3] = ((DevExpress.XtraEditors.BaseEdit)control("edWorkspace")).ErrorText;
        }
        finally
        {
          form.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
      };
      System.Windows.Forms.Application.Idle += fill;
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.VersionControl.VersionControlModule", true), true);
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      module.GetType().GetMethod("NewRepository_Invoke", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, default(CommandStatus), null });
      AppDomain.CurrentDomain.SetData("seen", seen);
    }

    // 020's Link command on a database: the link wizard opens on its link page with the database's name and the stored
    // repositories to choose from; going on with no repository chosen is refused with its message.
    [Fact]
    public void LinkCommandOpensTheLinkWizardOnTheStoredRepositories()
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(LinkWizardFromTheCommand);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void LinkWizardFromTheCommand()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      Assembly studio = StartStudio(folders[0]);
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      ServiceManager.AddService(typeof(Devart.SytaTor.IDataConnectionService).GUID, new Moq.Mock<Devart.SytaTor.IDataConnectionService>().Object);
      var style = new Moq.Mock<IVisualStyleService>();
      style.Setup(v => v.GetColor(Moq.It.IsAny<SkinColors>())).Returns(System.Drawing.Color.White);
      ServiceManager.AddService(typeof(IVisualStyleService).GUID, style.Object);
      // The product's image strips were not shipped: the page's glyphs (1006, 1821, 2701...) come from blank strips of our own.
      foreach (int strip in new[] { 10, 18, 27 })
        ((Devart.Shell.Utils.ImageRepository)ServiceManager.Images).AddImageStrip(new System.Drawing.Bitmap(1600, 16), strip, System.Drawing.Color.Fuchsia);
      ServiceManager.Container.Resolve<IVersionControlService>().AddRepository(new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] });
      var database = new Moq.Mock<Devart.SytaTor.IDatabase>();
      database.SetupGet(d => d.Name).Returns("shop");
      string[] seen = null;
      Exception refused = null;
      EventHandler look = null;
      look = (sender, e) =>
      {
        var form = System.Windows.Forms.Application.OpenForms.OfType<Devart.Shell.Wizards.WizardForm>().FirstOrDefault();
        if (form == null)
          return;
        System.Windows.Forms.Application.Idle -= look;
        var wizard = (Devart.Shell.Wizards.Wizard)Field(form, "wizard");
        object model = wizard.GetType().GetProperty("ViewModel").GetValue(wizard);
        var repositories = (Devart.SytaTor.VersionControl.ViewModels.RepositoryManagerViewModel)model.GetType().GetProperty("RepositoryManagerViewModel").GetValue(model);
        seen = new[] { wizard.CurrentPage.GetType().Name, (string)model.GetType().GetProperty("Database").GetValue(model), string.Join(",", repositories.RepositoryViewModels.Select(r => r.Name)) };
        refused = Record.Exception(() => wizard.NextPage());
        form.Close();
      };
      System.Windows.Forms.Application.Idle += look;
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlModule", true), true);
      Invoke(module, "LinkDatabase_Invoke", null, default(CommandStatus), database.Object);
      Assert.Equal(new[] { "LinkPage", "shop", "shop scripts" }, seen);
      Assert.Equal("ErrorNoRepositorySelected", Assert.IsType<MessageException>(refused).Message);
    }

    // The options of a database's link, as the source control document's SetLink takes them from the source control
    // service: made in the SQL Server provider's container, on the link's scripts folder, with a new link folder under
    // the studio's (the "SourceControl" option group's root) and the comparison's backup turned off.
    [Fact]
    public void LinkOptionsAreMadeInTheProvidersContainer()
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(OptionsOfALink);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void OptionsOfALink()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      Assembly studio = StartStudio(folders[0]);
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlModule", true), true);
      // The options service gives the module's "SourceControl" group (registered to it in Studio/registry) at its defaults.
      IOptionGroup global = ((IOptionProvider)module).CreateOptionGroup("SourceControl");
      global.SetDefaults();
      var options = new Moq.Mock<IOptionService>();
      options.Setup(o => o.GetValue("SourceControl", Moq.It.IsAny<string>())).Returns((string group, string name) => global.GetValue(name));
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.DatabaseToVersionControlLink", true), true);
      link.Database = "shop";
      link.RepositoryInfo = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      link.UpdateConnection("Data Source=127.0.0.1;Initial Catalog=shop", "local", new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440")); // 055 Constants.SqlProviderId
      var service = ServiceManager.Container.Resolve<Devart.SytaTor.SourceControl.ISourceControlService>();
      var made = (Devart.SytaTor.SourceControl.ISourceControlOptions)service.GetType().GetMethod("GetSourceControlOptions").Invoke(service, new object[] { link });
      Assert.Equal("SqlSourceControlOptions", made.GetType().Name);
      Assert.Equal(folders[2], made.SourceFolderPath);
      Assert.Equal(Path.Combine(folders[0], "SourceControl"), Path.GetDirectoryName(Path.GetDirectoryName(made.DatabaseFolderPath)));
      Assert.Equal(false, made.SchemaComparisonOptions.GetValue("BackupDatabase"));
    }

    // 020's New Source Control Document command on a database's link (the SQL Server provider's, to the git repository):
    // the document opens in a window with its activity view, and its first refresh (posted half a second later) checks
    // the scripts folder out and describes the database, whose server can't be reached here: the refresh ends failed,
    // with the server's error in the error list (the scripts folder's side stops at the database's collation, which it
    // reads from the server before the folder), and Commit with nothing listed is refused; the document then closes
    // and the studio's domain unloads.
    [Fact]
    public void SourceControlDocumentOpensOnALinkAndItsRefreshStopsAtTheServer()
    {
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(DocumentOnALink);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void DocumentOnALink()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      var compare = typeof(TextCompareTests).GetMethod("Service", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      Assembly studio = StartStudio(folders[0]);
      ServiceManager.AddService(typeof(ITextCompareService).GUID, compare);
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      var sqlProvider = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440"); // 055 Constants.SqlProviderId
      IIocContainer sql = ServiceManager.GetContainer(sqlProvider);
      var modules = new Moq.Mock<IModuleManager>(); // the start's module manager loads the provider's module (037's)
      modules.Setup(m => m.LoadModule(typeof(Devart.SytaTor.SqlServer.SqlProviderModule).GUID)).Returns(() => new Devart.SytaTor.SqlServer.SqlProviderModule());
      ServiceManager.AddService(typeof(IModuleManager).GUID, modules.Object);
      var providers = new Moq.Mock<Devart.SytaTor.IDatabaseProviderService>();
      providers.Setup(p => p[sqlProvider]).Returns(() => sql.Resolve<Devart.SytaTor.IDatabaseProvider>());
      ServiceManager.AddService(typeof(Devart.SytaTor.IDatabaseProviderService).GUID, providers.Object);
      var connections = new Moq.Mock<Devart.SytaTor.IDataConnectionService>();
      connections.Setup(c => c.GetEnumerator()).Returns(() => Enumerable.Empty<Devart.SytaTor.IDataConnection>().GetEnumerator());
      ServiceManager.AddService(typeof(Devart.SytaTor.IDataConnectionService).GUID, connections.Object);
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlModule", true), true);
      IOptionGroup global = ((IOptionProvider)module).CreateOptionGroup("SourceControl"); // the module's group at its defaults
      global.SetDefaults();
      var options = Moq.Mock.Get(ServiceManager.Options); // the compare's option host
      options.Setup(o => o.GetValue("SourceControl", Moq.It.IsAny<string>())).Returns((string group, string name) => global.GetValue(name));
      options.Setup(o => o.GetValue("Document", "WriteToSqlLog")).Returns(false);
      var languages = new Moq.Mock<Devart.Shell.LanguageService.ILanguagesSupplierService>(); // the compare pane asks the database's language by its id
      languages.Setup(l => l.GetLanguageService(Moq.It.IsAny<Guid>())).Returns(() => (Devart.Shell.LanguageService.ILanguageService)Devart.SytaTor.IocContainerExtensions.ResolveDbLanguage(sql));
      ServiceManager.AddService(typeof(Devart.Shell.LanguageService.ILanguagesSupplierService).GUID, languages.Object);
      var errors = new System.Collections.Generic.List<string>();
      var errorList = new Moq.Mock<IErrorListService> { DefaultValue = Moq.DefaultValue.Mock };
      errorList.Setup(l => l.Add(Moq.It.IsAny<IError>())).Callback((IError e) => errors.Add(e.Description));
      ServiceManager.AddService(typeof(IErrorListService).GUID, errorList.Object);
      var reports = new Moq.Mock<IErrorReportService>(); // the shell's error reports: a failure of the document's action is a message for its error list
      reports.Setup(r => r.IsMessageException(Moq.It.IsAny<object>(), Moq.It.IsAny<Exception>())).Returns(true);
      ServiceManager.AddService(typeof(IErrorReportService).GUID, reports.Object);
      ServiceManager.AddService(typeof(IStatusBarService).GUID, new Moq.Mock<IStatusBarService>().Object); // the progress writes the step to the status bar
      var output = new System.Collections.Generic.List<string>();
      var outputs = new Moq.Mock<IOutputService>();
      outputs.Setup(o => o.EndGroup("General", Moq.It.IsAny<string>(), false)).Callback((string pane, string text, bool activate) => output.Add(text));
      ServiceManager.AddService(typeof(IOutputService).GUID, outputs.Object);
      var messages = new System.Collections.Generic.List<string>();
      var messageService = new Moq.Mock<IMessageService>();
      messageService.Setup(m => m.ShowWarning(Moq.It.IsAny<System.Windows.Forms.IWin32Window>(), Moq.It.IsAny<string>())).Callback((System.Windows.Forms.IWin32Window owner, string text) => messages.Add(text));
      ServiceManager.AddService(typeof(IMessageService).GUID, messageService.Object);

      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.DatabaseToVersionControlLink", true), true);
      link.Database = "shop";
      link.RepositoryInfo = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      link.UpdateConnection("Data Source=127.0.0.1,1;Initial Catalog=shop;User ID=sa;Password=secret;Connect Timeout=3", "local", sqlProvider);
      using (var form = new System.Windows.Forms.Form { Size = new System.Drawing.Size(1000, 700) })
      {
        var factory = (IDocumentFactory)Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlDocumentFactory", true), true);
        IDocument document = null;
        var documents = new Moq.Mock<IDocumentService>();
        documents.Setup(d => d.CreateDocument(Moq.It.IsAny<string>(), "Design", factory.GetType().GUID, true, Moq.It.IsAny<System.Text.Encoding>(), null, null))
          .Returns((string moniker, string view, Guid id, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item) => document = factory.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, null));
        var windows = new Moq.Mock<IWindowService>();
        windows.Setup(w => w.CreateDocumentWindow(Moq.It.IsAny<IDocument>())).Returns((IDocument d) =>
        {
          d.Window = new Moq.Mock<IDocumentWindow>().Object;
          form.Controls.Add((System.Windows.Forms.Control)d.Views.Cast<IDocumentView>().First().Control);
          ((System.Windows.Forms.Control)form.Controls[0]).Dock = System.Windows.Forms.DockStyle.Fill;
          form.Show();
          return d.Window;
        });
        ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
        Invoke(module, "NewSourceControlDocument_Invoke", null, default(CommandStatus), link);
        Assert.Equal("Source Control: shop", document.Name);
        Pump(() => output.Count > 0);
        Assert.Equal(new[] { "SourceControlOutput" }, output);
        object view = form.Controls[0];
        object presenter = view.GetType().GetProperty("Presenter").GetValue(view);
        var tasks = (System.Collections.IEnumerable)Field(Field(presenter, "progressControlPresenter"), "<DataSource>k__BackingField");
        var steps = tasks.Cast<Devart.SytaTor.Controls.TaskViewModel>().ToDictionary(t => t.Description, t => t.Status.ToString());
        Assert.Equal("Completed", steps["TaskInfoCheckout"]); // the scripts folder's pull from the repository
        Assert.Equal("Failed", steps["TaskInfoRefreshDatabaseRepository"]);
        Assert.StartsWith("Snix_Connect", errors[0]); // SqlClient's error for a server that does not answer
        Assert.Equal("Failed", steps["TaskInfoRefreshSourceFolderRepository"]); // the scripts folder's side reads the database's collation first
        Assert.Contains(errors, e => e.StartsWith("ExecuteReader requires an open")); // SqlDatabase.CollationName's query, on the connection the server refused
        object activity = studio.GetType("Devart.SytaTor.SourceControl.Views.DocumentView", true).GetMethod("FindOrCreateView").Invoke(((System.Windows.Forms.Control)form.Controls[0]), new object[] { studio.GetType("Devart.SytaTor.SourceControl.Views.ActivityView", true) });
        Assert.True((bool)activity.GetType().GetProperty("ButtonsEnabled").GetValue(activity));
        activity.GetType().GetProperty("Comment").SetValue(activity, "views");
        Invoke(Field(activity, "presenter"), "Commit");
        Assert.Equal(new[] { "NoObjectsMarkedForCommit" }, messages);
        document.Dispose();
      }
    }

    // 020's get latest and commit steps (CheckoutAlgorithmItem, CheckinAlgorithmItem), registered as its source control
    // document registers them and run as its AlgorithmUtils runs them, on a database's link to the repository: each
    // takes its client from the studio's client manager.
    [Fact]
    public void SourceControlStepsGetLatestThenCommitOnTheLinkedRepository()
    {
      string other = Path.Combine(root, "other");
      Git(root, "clone", "-q", remote, other);
      File.WriteAllText(Path.Combine(other, "procs.sql"), "CREATE PROCEDURE p AS SELECT 1;\n");
      Git(other, "add", "procs.sql");
      Git(other, "-c", "user.name=Other", "-c", "user.email=o@example.org", "commit", "-q", "-m", "theirs");
      Git(other, "push", "-q");
      File.WriteAllText(Path.Combine(scripts, "views.sql"), "CREATE VIEW v AS SELECT 1;\n");
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(GetLatestThenCommit);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
      Assert.True(File.Exists(Path.Combine(scripts, "procs.sql")));
      Assert.Equal("views", Git(remote, "log", "-1", "--format=%s").Trim());
      Assert.Equal(new[] { "procs.sql", "tables.sql", "views.sql" }, Git(remote, "ls-tree", "--name-only", "HEAD").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    private static void GetLatestThenCommit()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      Assembly studio = StartStudio(folders[0]);
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      Type Part(string name) => studio.GetType("Devart.SytaTor.SourceControl." + name, true);
      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(Part("DatabaseToVersionControlLink"), true);
      link.RepositoryInfo = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      Part("SourceControlModel").GetProperty("Link").SetValue(model, link);
      object properties = Activator.CreateInstance(Part("SourceControlProperties"), ServiceManager.Container, model);
      object steps = Part("SourceControlProperties").GetProperty("AlgorithmItems").GetValue(properties);
      object Run(string kind, string type, Action<object> prepare)
      {
        object itemType = Enum.Parse(Part("AlgorithmItemType"), kind);
        steps.GetType().GetMethod("Register").Invoke(steps, new[] { itemType, Part(type), 1 });
        object step = steps.GetType().GetMethod("LockAlgorithmItem").Invoke(steps, new[] { itemType });
        prepare(step);
        object info = Activator.CreateInstance(Part("TaskInfo"), itemType, Enum.Parse(Part("DataSourceType"), "SourceFolder"), Enum.Parse(Part("DataSourceType"), "None"));
        step.GetType().GetMethod("Execute").Invoke(step, new[] { System.Threading.CancellationToken.None, info });
        return step;
      }
      Run("Checkout", "CheckoutAlgorithmItem", step => { });
      Run("Checkin", "CheckinAlgorithmItem", step =>
      {
        step.GetType().GetProperty("RevisionItems").SetValue(step, new IRevisionItem[] { new RevisionItemStub(ChangeType.Added, "views.sql") });
        step.GetType().GetProperty("Comment").SetValue(step, "views");
      });
    }

    // 020's revert step on the link (RevertAlgorithmItem): an added script is deleted, and its folder goes with it only
    // when nothing is left there, so a subfolder that holds other local scripts stays.
    [Fact]
    public void RevertingAnAddedScriptKeepsTheSubfoldersBesideIt()
    {
      Directory.CreateDirectory(Path.Combine(scripts, "new", "old"));
      File.WriteAllText(Path.Combine(scripts, "new", "views.sql"), "CREATE VIEW v AS SELECT 1;\n");
      File.WriteAllText(Path.Combine(scripts, "new", "old", "procs.sql"), "CREATE PROCEDURE p AS SELECT 1;\n");
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts });
        domain.DoCallBack(RevertAnAddedScript);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
      Assert.False(File.Exists(Path.Combine(scripts, "new", "views.sql")));
      Assert.True(File.Exists(Path.Combine(scripts, "new", "old", "procs.sql")));
    }

    private static void RevertAnAddedScript()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      Assembly studio = StartStudio(folders[0]);
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      Type Part(string name) => studio.GetType("Devart.SytaTor.SourceControl." + name, true);
      var link = (Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink)Activator.CreateInstance(Part("DatabaseToVersionControlLink"), true);
      link.RepositoryInfo = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      Part("SourceControlModel").GetProperty("Link").SetValue(model, link);
      object properties = Activator.CreateInstance(Part("SourceControlProperties"), ServiceManager.Container, model);
      object steps = Part("SourceControlProperties").GetProperty("AlgorithmItems").GetValue(properties);
      object itemType = Enum.Parse(Part("AlgorithmItemType"), "Revert");
      steps.GetType().GetMethod("Register").Invoke(steps, new[] { itemType, Part("RevertAlgorithmItem"), 1 });
      object step = steps.GetType().GetMethod("LockAlgorithmItem").Invoke(steps, new[] { itemType });
      step.GetType().GetProperty("RevisionItems").SetValue(step, new IRevisionItem[] { new RevisionItemStub(ChangeType.Added, "new/views.sql") });
      object info = Activator.CreateInstance(Part("TaskInfo"), itemType, Enum.Parse(Part("DataSourceType"), "SourceFolder"), Enum.Parse(Part("DataSourceType"), "None"));
      step.GetType().GetMethod("Execute").Invoke(step, new[] { System.Threading.CancellationToken.None, info });
    }

    // The commit and get latest lists keep what the user checked: a new comparison's pairs are matched to the checked
    // ones by name, schema and kind (case aside), and the others are taken out of the script (020's ComparisonUtils).
    [Fact]
    public void ANewComparisonKeepsInTheScriptOnlyThePairsTheUserChecked()
    {
      Devart.SytaTor.Compare.ISchemaComparisonObject Pair(string name, string type)
      {
        var dbObject = new Moq.Mock<Devart.SytaTor.IDbObject>();
        dbObject.SetupGet(o => o.Name).Returns(name);
        dbObject.SetupGet(o => o.SchemaName).Returns("dbo");
        dbObject.SetupGet(o => o.ObjectType).Returns(type);
        var pair = new Moq.Mock<Devart.SytaTor.Compare.ISchemaComparisonObject>();
        pair.SetupGet(o => o.Source).Returns(dbObject.Object);
        pair.SetupProperty(o => o.IncludeInScript, true);
        pair.SetupProperty(o => o.IncludedAsDependency, false);
        return pair.Object;
      }
      var pairs = new[] { Pair("Orders", "Table"), Pair("Orders", "View"), Pair("Items", "Table") };
      var result = new Moq.Mock<Devart.SytaTor.Compare.IComparisonResult>();
      result.SetupGet(r => r.ComparisonObjects).Returns(pairs.Cast<Devart.SytaTor.Comparison.Data.IComparisonObject>().ToList());
      Type Part(string name) => typeof(Devart.SytaTor.SourceControl.ISourceControlService).Assembly.GetType("Devart.SytaTor.SourceControl." + name, true);
      var checkedList = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(Part("ComparisonObject")));
      checkedList.Add(Activator.CreateInstance(Part("ComparisonObject"), Pair("ORDERS", "Table")));
      Part("Utils.ComparisonUtils").GetMethod("FilterComparisonResult", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { result.Object, checkedList });
      Assert.Equal(new[] { true, false, false }, pairs.Select(p => p.IncludeInScript));
      Assert.All(pairs, p => Assert.False(p.IncludedAsDependency));
    }

    // The three-way comparison (020's ThreeWayCompareAlgorithmItem) sorts the database's and the scripts' changes
    // against the last synchronized state: a table altered on both sides and still different between them is a
    // conflict, and a view made in the database alone, with no script counterpart, does not stop the sorting.
    [Fact]
    public void ATableAlteredDifferentlyInTheDatabaseAndTheScriptsIsAConflict()
    {
      Devart.SytaTor.Comparison.Data.IComparisonObject Pair(string name, string type, Devart.SytaTor.Compare.ComparisonState state)
      {
        var dbObject = new Moq.Mock<Devart.SytaTor.IDbObject>();
        dbObject.SetupGet(o => o.Name).Returns(name);
        dbObject.SetupGet(o => o.SchemaName).Returns("dbo");
        dbObject.SetupGet(o => o.ObjectType).Returns(type);
        var pair = new Moq.Mock<Devart.SytaTor.Comparison.Data.IComparisonObject>();
        pair.SetupGet(o => o.Source).Returns(dbObject.Object);
        pair.SetupGet(o => o.State).Returns(state);
        return pair.Object;
      }
      Devart.SytaTor.Compare.IComparisonResult Result(params Devart.SytaTor.Comparison.Data.IComparisonObject[] pairs)
      {
        var result = new Moq.Mock<Devart.SytaTor.Compare.IComparisonResult>();
        result.SetupGet(r => r.ComparisonObjects).Returns(pairs.ToList());
        return result.Object;
      }
      var altered = Devart.SytaTor.Compare.ComparisonState.Different;
      var databaseToBase = Result(Pair("Orders", "Table", altered), Pair("Recent", "View", Devart.SytaTor.Compare.ComparisonState.SourceOnly));
      var scriptsToBase = Result(Pair("Orders", "Table", altered));
      var databaseToScripts = Result(Pair("Orders", "Table", altered));
      Type Part(string name) => typeof(Devart.SytaTor.SourceControl.ISourceControlService).Assembly.GetType("Devart.SytaTor.SourceControl." + name, true);
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      object compare = Activator.CreateInstance(Part("ThreeWayCompareAlgorithmItem"), model, null);
      compare.GetType().GetMethod("BuildResult", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(compare, new object[] { databaseToBase, scriptsToBase, databaseToScripts, System.Threading.CancellationToken.None });
      var conflicts = ((System.Collections.IEnumerable)Part("SourceControlModel").GetProperty("ConflictedObjects").GetValue(model)).Cast<object>();
      Assert.Equal(new[] { "Orders" }, conflicts.Select(c => ((Devart.SytaTor.IDbObject)c.GetType().GetProperty("Source").GetValue(c)).Name));
    }

    // A conflict resolved as theirs (020's DedicatedSourceControl) becomes a remote change with the scripts' side as its
    // source: the sides trade places, and a table that differs between them still differs.
    [Fact]
    public void AConflictResolvedAsTheirsStaysDifferentWithItsSidesExchanged()
    {
      var database = new Moq.Mock<Devart.SytaTor.IDbObject>().Object;
      var script = new Moq.Mock<Devart.SytaTor.IDbObject>().Object;
      var pair = new Moq.Mock<Devart.SytaTor.Comparison.Data.IComparisonObject>();
      pair.SetupGet(o => o.Source).Returns(database);
      pair.SetupGet(o => o.Target).Returns(script);
      pair.SetupGet(o => o.State).Returns(Devart.SytaTor.Compare.ComparisonState.Different);
      Type Part(string name) => typeof(Devart.SytaTor.SourceControl.ISourceControlService).Assembly.GetType("Devart.SytaTor.SourceControl." + name, true);
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      object conflict = Activator.CreateInstance(Part("ComparisonObject"), pair.Object);
      var conflicts = (System.Collections.IList)Part("SourceControlModel").GetProperty("ConflictedObjects").GetValue(model);
      conflicts.Add(conflict);
      object sourceControl = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(Part("DedicatedSourceControl"));
      Part("SourceControl").GetProperty("Model", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sourceControl, model);
      var resolved = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(Part("ComparisonObject")));
      resolved.Add(conflict);
      Part("SourceControl").GetMethod("ResolveConflictTheirs").Invoke(sourceControl, new object[] { resolved });
      object remote = ((System.Collections.IEnumerable)Part("SourceControlModel").GetProperty("RemotelyChangedObjects").GetValue(model)).Cast<object>().Single();
      Assert.Empty(conflicts);
      Assert.Same(script, Part("ComparisonObject").GetProperty("Source").GetValue(remote));
      Assert.Same(database, Part("ComparisonObject").GetProperty("Target").GetValue(remote));
      Assert.Equal(Devart.SytaTor.Compare.ComparisonState.Different, Part("ComparisonObject").GetProperty("State").GetValue(remote));
    }

    // The comparison module's pair (020's ComparisonStates.ComparisonPair) is flipped when it becomes a remote change: its
    // sides trade places, one-sided states with them, and pairs found identical or different stay so.
    [Fact]
    public void AFlippedComparisonPairKeepsWhetherItsSidesDiffer()
    {
      Type pairType = typeof(Devart.SytaTor.SourceControl.ISourceControlService).Assembly.GetType("ComparisonStates.ComparisonPair", true);
      Devart.SytaTor.Compare.ComparisonState Flipped(Devart.SytaTor.Compare.ComparisonState state)
      {
        var compared = new Moq.Mock<Devart.SytaTor.Comparison.Data.IComparisonObject>();
        compared.SetupGet(o => o.Source).Returns(new Moq.Mock<Devart.SytaTor.IDbObject>().Object);
        compared.SetupGet(o => o.State).Returns(state);
        object pair = Activator.CreateInstance(pairType, compared.Object);
        pairType.GetMethod("FlipComparison").Invoke(null, new[] { pair });
        Assert.Null(pairType.GetMethod("GetSource").Invoke(pair, null));
        return (Devart.SytaTor.Compare.ComparisonState)pairType.GetMethod("GetState").Invoke(pair, null);
      }
      Assert.Equal(Devart.SytaTor.Compare.ComparisonState.Identical, Flipped(Devart.SytaTor.Compare.ComparisonState.Identical));
      Assert.Equal(Devart.SytaTor.Compare.ComparisonState.Different, Flipped(Devart.SytaTor.Compare.ComparisonState.Different));
      Assert.Equal(Devart.SytaTor.Compare.ComparisonState.TargetOnly, Flipped(Devart.SytaTor.Compare.ComparisonState.SourceOnly));
    }

    // The one-way comparison of the database with the scripts (020's OneWayCompareAlgorithmItem) lists as locally changed
    // what was altered, made or dropped in the database, and leaves out what is the same on both sides.
    [Fact]
    public void AnObjectMadeInTheDatabaseAloneIsListedAsLocallyChanged()
    {
      Devart.SytaTor.Comparison.Data.IComparisonObject Pair(string name, Devart.SytaTor.Compare.ComparisonState state)
      {
        var dbObject = new Moq.Mock<Devart.SytaTor.IDbObject>();
        dbObject.SetupGet(o => o.Name).Returns(name);
        dbObject.SetupGet(o => o.SchemaName).Returns("dbo");
        dbObject.SetupGet(o => o.ObjectType).Returns("Table");
        var pair = new Moq.Mock<Devart.SytaTor.Comparison.Data.IComparisonObject>();
        pair.SetupGet(o => o.Source).Returns(dbObject.Object);
        pair.SetupGet(o => o.State).Returns(state);
        return pair.Object;
      }
      var result = new Moq.Mock<Devart.SytaTor.Compare.IComparisonResult>();
      result.SetupGet(r => r.ComparisonObjects).Returns(new[] { Pair("Orders", Devart.SytaTor.Compare.ComparisonState.Different), Pair("Items", Devart.SytaTor.Compare.ComparisonState.Identical),
        Pair("Recent", Devart.SytaTor.Compare.ComparisonState.SourceOnly) }.ToList());
      Type Part(string name) => typeof(Devart.SytaTor.SourceControl.ISourceControlService).Assembly.GetType("Devart.SytaTor.SourceControl." + name, true);
      object model = Activator.CreateInstance(Part("SourceControlModel"));
      object compare = Activator.CreateInstance(Part("OneWayCompareAlgorithmItem"), model, null);
      compare.GetType().GetMethod("CollectChanges", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(compare, new object[] { result.Object });
      var changed = ((System.Collections.IEnumerable)Part("SourceControlModel").GetProperty("LocallyChangedObjects").GetValue(model)).Cast<object>();
      Assert.Equal(new[] { "Orders", "Recent" }, changed.Select(c => ((Devart.SytaTor.IDbObject)c.GetType().GetProperty("Source").GetValue(c)).Name));
    }

    // The revision history dialog (053, registered by 052 in the studio's module container) lists the linked repository's
    // revisions; two selected revisions show their changed script, older on the left, newer on the right, in the
    // text compare's view (042's service, as TextComparerModule gives it).
    [Theory]
    [InlineData("dialog")]
    [InlineData("document")] // 020's history document (its HistoryPanel on 052's HistoryView), on a database link to the repository
    [InlineData("command")] // the same document, opened by 020's module on its Changes History command through its document factory
    public void HistoryDialogComparesTwoRevisionsOfAScriptInTheCompareView(string host)
    {
      File.WriteAllText(Path.Combine(scripts, "tables.sql"), "CREATE TABLE t (id int, name text);\n");
      Git(scripts, "commit", "-q", "-a", "-m", "second", "--date=2030-01-01T00:00:00");
      Git(scripts, "push", "-q");
      AppDomain domain = AppDomain.CreateDomain("studio", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.SetData("folders", new[] { root, remote, scripts, host });
        domain.DoCallBack(CompareFromHistory);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    private static void CompareFromHistory()
    {
      var folders = (string[])AppDomain.CurrentDomain.GetData("folders");
      var compare = typeof(TextCompareTests).GetMethod("Service", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      Assembly studio = StartStudio(folders[0]);
      ServiceManager.AddService(typeof(ITextCompareService).GUID, compare);
      // The client manager loads 051's module (through the played module manager), whose start runs the trial check: the test begins behind it.
      studio.GetType("TrialChecks", true).GetMethod("Check", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
      IIocContainer module = ServiceManager.Container.GetChilden().First(c => c.IsRegistered<IRevisionHistoryForm>());
      var repository = new GitRepositoryInfo { Name = "shop scripts", ServerUri = folders[1], LocalFolder = folders[2] };
      using (var form = folders[3] == "dialog" ? (System.Windows.Forms.Form)module.Resolve<IRevisionHistoryForm>() : new System.Windows.Forms.Form())
      {
        object view;
        if (form is Devart.SytaTor.VersionControl.Controls.RevisionHistoryForm dialog)
        {
          dialog.Initialize(repository, null);
          view = Field(form, "historyView");
        }
        else
        {
          ServiceManager.AddService(typeof(IErrorListService).GUID, new Moq.Mock<IErrorListService>().Object); // the shell's error list, which the document reports to
          var link = new Moq.Mock<Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink>();
          link.SetupGet(l => l.Provider).Returns(module.Id);
          link.SetupGet(l => l.RepositoryInfo).Returns(repository);
          link.SetupGet(l => l.Database).Returns("shop");
          var document = folders[3] == "document" ? new Devart.SytaTor.SourceControl.HistoryDocument("history") : FromHistoryCommand(studio, link.Object);
          if (folders[3] == "document")
            document.Initialize(link.Object, null);
          view = Field(Field(document, "control"), "history");
          form.Controls.Add((System.Windows.Forms.Control)Field(document, "control"));
        }
        form.Show();
        var revisions = (DevExpress.XtraGrid.Views.Grid.GridView)Field(view, "gvRevisions");
        Pump(() => revisions.DataRowCount == 2);
        revisions.ClearSelection();
        revisions.SelectRow(0);
        revisions.SelectRow(1);
        var control = (Devart.Shell.TextCompare.TextCompareControl)Field(Field(view, "textCompareHostControl"), "textCompareControl");
        Pump(() => control.UnitsContainer[Devart.Shell.TextCompare.UnitIndex.Second].Editor.Text.Contains("name text"));
        Assert.Equal("CREATE TABLE t (id int);", control.UnitsContainer[Devart.Shell.TextCompare.UnitIndex.First].Editor.Text.Trim());
        // The second row was picked before the first pick's list came: the changed script is listed once.
        Assert.Equal(1, ((DevExpress.XtraGrid.Views.Grid.GridView)Field(view, "gvRevisionItems")).DataRowCount);
      }
    }

    // The module's Changes History command on a link: the shell's documents and windows (stood in) make the document
    // through the module's registered factory and give it a window; the document comes back initialized on the link.
    private static Devart.SytaTor.SourceControl.HistoryDocument FromHistoryCommand(Assembly studio, Devart.SytaTor.SourceControl.IDatabaseToVersionControlLink link)
    {
      var factory = (IDocumentFactory)Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlDocumentFactory", true), true);
      var documents = new Moq.Mock<IDocumentService>();
      IDocument created = null;
      documents.Setup(d => d.CreateDocument(Moq.It.IsAny<string>(), "Design", factory.GetType().GUID, true, Moq.It.IsAny<System.Text.Encoding>(), null, null))
        .Returns((string moniker, string view, Guid id, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item) => created = factory.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, null));
      var windows = new Moq.Mock<IWindowService>();
      windows.Setup(w => w.CreateDocumentWindow(Moq.It.IsAny<IDocument>())).Returns(new Moq.Mock<IDocumentWindow>().Object);
      ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
      ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
      object module = Activator.CreateInstance(studio.GetType("Devart.SytaTor.SourceControl.SourceControlModule", true), true);
      Invoke(module, "ChangesHistory_Invoke", null, default(CommandStatus), link);
      Assert.Equal("History: shop", created.Name);
      return (Devart.SytaTor.SourceControl.HistoryDocument)created;
    }

    private static object Field(object target, string name)
    {
      for (Type type = target.GetType(); ; type = type.BaseType)
        if (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) is FieldInfo field)
          return field.GetValue(target);
    }

    private static void Pump(Func<bool> done)
    {
      for (int i = 0; i < 500 && !done(); i++)
      {
        System.Windows.Forms.Application.DoEvents();
        System.Threading.Thread.Sleep(20);
      }
      if (!done())
        throw new TimeoutException("The history window did not get there.");
    }

    private static void Invoke(object target, string method, params object[] arguments) =>
      target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).Invoke(target, arguments);

    // The shell as far as the service asks it: its config folder and locale (other members answer null or zero).
    private class ConfigFolderShell : RealProxy
    {
      private readonly string folder;
      public ConfigFolderShell(string folder) : base(typeof(IShell)) { this.folder = folder; }
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        Type type = ((MethodInfo)call.MethodBase).ReturnType;
        return new ReturnMessage(call.MethodName == "get_ConfigFolder" ? folder : call.MethodName == "get_LocaleInfo" ? System.Globalization.CultureInfo.InvariantCulture : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
      }
    }

    // A pending change as the source control part hands it to CheckIn.
    private class RevisionItemStub : IRevisionItem
    {
      public RevisionItemStub(ChangeType changeType, string path) { ChangeType = changeType; Path = path; }
      public RevisionItemType ItemType => RevisionItemType.File;
      public ChangeType ChangeType { get; }
      public string NativeChangeTypeText => ChangeType.ToString();
      public string Path { get; }
      public string OldPath => null;
    }
  }
}
