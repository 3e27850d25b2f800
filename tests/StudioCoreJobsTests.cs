using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Projects;
using Xunit;
using SaveOptions = Devart.Shell.SaveOptions;

namespace Tests
{
  // The studio's core jobs through the classes that the studio's start joins (Studio/registry).
  public class StudioCoreJobsTests : IDisposable
  {
    static readonly string Bin = Path.GetDirectoryName(typeof(StudioCoreJobsTests).Assembly.Location);
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    // The project service as the start finds it: the service's module in the installer's registry data.
    static IProjectService ProjectService()
    {
      string root = Path.Combine(Bin, "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string, string> value = (path, name) => XElement.Load(Path.Combine(root, path, "values.xml"))
        .Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
      string module = value(Path.Combine("services", typeof(IProjectService).GUID.ToString("B")), "Module").ToLowerInvariant();
      var instance = (IModule)typeof(IModule).Assembly.CreateInstance(value(Path.Combine("modules", module), "Class"));
      return (IProjectService)instance.GetService(typeof(IProjectService).GUID);
    }

    [Fact]
    public void AProjectWithAFolderAndAScriptIsSavedAndReopened()
    {
      string path = Path.Combine(dir, "Sales.dbp"), script = Path.Combine(dir, "orders.sql");
      File.WriteAllText(script, "SELECT 1;");
      IProjectService service = ProjectService();
      var project = (DbProject)service.CreateProject(Guid.Empty, path, true);
      var node = (ProjectNode)project.GetChild(null, 0);
      node.AddNewFolder();
      var folder = (ProjectFolder)project.GetChild(node, 0);
      folder.AddFileItem(script);
      Assert.True(project.Modified);
      // The shell's document service saves a project through the workspace.
      var workspace = (IProjectWorkspace)service;
      SaveOptions options = SaveOptions.NoPromt;
      string fileName = null;
      Assert.True(workspace.PreSaveProject(project, ref options, ref fileName) && workspace.SaveProject(project, ref options, ref fileName));
      Assert.False(project.Modified);

      IProjectService reopened = ProjectService();
      // A missing file, or one that is no project file, opens no project (the shell then says so).
      Assert.Null(reopened.CreateProject(Guid.Empty, Path.Combine(dir, "none.dbp"), false));
      File.WriteAllText(Path.Combine(dir, "bad.dbp"), "SELECT 1;");
      Assert.Null(reopened.CreateProject(Guid.Empty, Path.Combine(dir, "bad.dbp"), false));
      var again = (IProject)reopened.CreateProject(Guid.Empty, path, false);
      Assert.Equal("Sales", again.Name);
      Assert.False(again.IsNew);
      INode againFolder = again.GetChild(again.GetChild(null, 0), 0);
      Assert.Equal("NewFolder1", againFolder.Text);
      Assert.Same(againFolder, again.GetItemByMoniker(script, true).ParentNode);
      Assert.Equal(Guid.Empty, reopened.SelectProjectFactory(script));
    }

    // File > New Project of the MySQL provider (002's provider module resolves "ProjectWizard" from the provider's
    // container, filled by the start's registration): 001's wizard on a new project that the project service places
    // in the documents folder; with no import only its name and options pages show, and Create saves the project.
    [Fact]
    public void TheMySqlProvidersNewProjectWizardWalksItsPagesAndSavesTheProject()
    {
      Guid[] replaced = { typeof(IProjectService).GUID, typeof(IShell).GUID, typeof(IUIShell).GUID };
      object[] previous = replaced.Select(id => ServiceManager.TryGetService(id)).ToArray();
      var ui = new Moq.Mock<IUIShell>();
      try
      {
        ServiceManager.AddService(replaced[0], ProjectService());
        ServiceManager.AddService(replaced[1], Moq.Mock.Of<IShell>(s => s.IdeType == IdeType.Standalone && s.LocaleInfo == System.Globalization.CultureInfo.InvariantCulture));
        ServiceManager.AddService(replaced[2], ui.Object);
        Type registration = typeof(IShell).Assembly.GetType("Devart.SytaTor.MySql.MySqlProjectIocModuleRegistration", true);
        var root = new IocContainer();
        ((IIocModuleRegistration)Activator.CreateInstance(registration)).Register(root.CreateContainer(Guid.NewGuid()));
        var wizard = (Devart.SytaTor.Wizards.ProjectWizard)root.GetChilden().Single().Resolve<IWizard>("ProjectWizard");
        Assert.EndsWith(Path.Combine("NewProject1", "NewProject1.dbp"), wizard.Project.ProjectPath);
        wizard.SetProperty("ProjectPath", Path.Combine(dir, "Shop", "Shop.dbp"));
        var connection = new Moq.Mock<IDataConnection>();
        var support = new Moq.Mock<IDataConnectionSupport>();
        support.SetupGet(c => c.DataConnection).Returns(connection.Object);
        connection.SetupGet(c => c.ConnectionSupport).Returns(support.Object);
        wizard.ConnectionSupport = support.Object;
        wizard.Restart();
        wizard.NextPage();
        Assert.Equal("PageProjectName", wizard.CurrentPageId);
        wizard.NextPage();
        Assert.Equal("PageProjectOptions", wizard.CurrentPageId);
        Assert.True(wizard.PrepareToExecute());
        Assert.True(Directory.Exists(Path.Combine(dir, "Shop")));
        wizard.DoExecute();
        ui.Verify(u => u.SaveProject(wizard.Project, SaveOptions.NoPromt));
        Assert.Same(connection.Object, wizard.ProjectConnection);
      }
      finally
      {
        for (int i = 0; i < replaced.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(replaced[i], previous[i]);
          else
            ServiceManager.RegisterService(replaced[i], id => null);
      }
    }

    // SQL > Execute Current (048's ConnectedDocument.ExecuteCurrent_Invoke) runs the batch under the caret, as the SQL
    // document's editor source finds it between GO lines; a caret on a GO line runs nothing.
    [Fact]
    public void ExecuteCurrentTakesTheBatchUnderTheCaretBetweenGoLines()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      string file = Path.Combine(dir, "a.sql");
      File.WriteAllText(file, "SELECT 1;\r\nGO\r\n\r\nSELECT name\r\nFROM t;\r\ngo\r\nSELECT 2;");
      using (var form = new System.Windows.Forms.Form()) // closed, it disposes the editor and its source
      {
        form.Controls.Add((System.Windows.Forms.Control)editor);
        Assert.True(editor.LoadFromFile(file));
        var source = (IDbSource)editor.EditorSource;
        Func<int, string> batch = line =>
        {
          IScriptContext context = source.TryGetScriptContext(new System.Drawing.Point(0, line), TextAction.Execute);
          return context == null ? null : source.GetText(context, false);
        };
        Assert.Equal("SELECT 1;", batch(0));
        Assert.Equal("SELECT name" + Environment.NewLine + "FROM t;", batch(4));
        Assert.Equal("SELECT 2;", batch(6));
        Assert.Null(batch(5));
      }
    }

    // File > Open (071's Open dialog on the shell's document service): the project service's filter comes first, an
    // entry of its own, so the dialog takes the filter (pairs of name and pattern).
    [Fact]
    public void TheOpenDialogListsTheProjectFilterBeforeTheDocumentFilters()
    {
      Guid id = typeof(IProjectService).GUID;
      object previous = ServiceManager.TryGetService(id);
      try
      {
        ServiceManager.AddService(id, ProjectService());
        var documents = (IDocumentService)Activator.CreateInstance(typeof(IShell).Assembly.GetType("Devart.Shell.DocumentService", true), true);
        string[] filter = documents.GetOpenDialogFilter(FilterUsages.OpenDocuments).Split('|');
        Assert.Equal(new[] { "Database Projects (*.dbp)", "*.dbp" }, filter.Take(2));
        Assert.Equal(0, filter.Length % 2);
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(id, previous);
        else
          ServiceManager.RegisterService(id, service => null);
      }
    }
  }
}
