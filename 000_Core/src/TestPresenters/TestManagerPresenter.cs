using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DatabaseModels;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;
using MetadataServices;
using SupportFiles;

namespace TestPresenters
{
  /// <summary>
  /// The test manager's presenter: lists the databases of the chosen connection (each with whether its framework
  /// version is supported), a database's test classes when it is expanded, the tests of the current node in the
  /// grid, and keeps the checked counts; running goes through the shared test runner (TestPresenterBase).
  /// </summary>
  internal class TestManagerPresenter : TestPresenterBase<TestManagerView, TestManagerModel>
  {
    private readonly IRepositoryService repository = ServiceManager.GetService<IRepositoryService>();
    private readonly Dictionary<TreeNodeModel, IList<TestViewModel>> tests = new Dictionary<TreeNodeModel, IList<TestViewModel>>();
    private IDataConnectionSupport connection;

    protected override IEnumerable<TestViewModel> Tests => tests.Values.SelectMany(list => list);

    protected override void Subscribe()
    {
      base.Subscribe();
      View.ConnectionChanged += async (s, e) => { connection = e.Value; await LoadDatabases(); };
      View.RefreshClicked += async (s, e) => await LoadDatabases();
      View.DatabaseExpanded += async (s, e) => await LoadClasses(e.Value);
      View.CurrentNodeChanged += (s, e) => Model.GridModel = e.Value != null && tests.TryGetValue(e.Value, out var list) ? list : null;
      View.TestCheckedChanged += (s, e) => { e.Model.IsChecked = e.NewCheckState; UpdateChecked(); };
      View.ClassCheckedChanged += (s, e) => Check(e.Model, e.NewCheckState);
      View.DatabaseCheckedChanged += (s, e) => { foreach (TreeNodeModel node in e.Model.Classes ?? new ObservableCollection<TreeNodeModel>()) Check(node, e.NewCheckState); };
    }

    /// <summary>The databases of the connection, as the tree's roots; without a connection the tree is empty.</summary>
    public async Task LoadDatabases()
    {
      Model.IsRefreshing = true;
      try
      {
        tests.Clear();
        Model.Databases.Clear();
        if (connection == null || repository == null)
          return;
        foreach (IDbObjectModel database in await repository.LoadDatabases(connection, true))
        {
          Version version = (database as TestDatabaseModel)?.GetSecondaryVersion();
          Model.Databases.Add(new TreeNodeModel(database.Name, true) { IsVersionCompatible = version == null || SupportResources.IsSupportedVersion(version) });
        }
      }
      finally
      {
        Model.IsRefreshing = false;
        UpdateChecked();
      }
    }

    /// <summary>The test classes of a database (its schemas) and the tests of each class (their procedures).</summary>
    public async Task LoadClasses(TreeNodeModel database)
    {
      var classes = new ObservableCollection<TreeNodeModel>();
      foreach (IDbObjectModel schema in await repository.LoadSchemas(connection, database.Name))
      {
        var node = new TreeNodeModel(schema.Name, false);
        IList<TestViewModel> list = (await repository.LoadChildObjects(connection, database.Name, schema.Name)).Select(test => new TestViewModel(test)).ToList();
        tests[node] = list;
        node.TestsCount = list.Count;
        classes.Add(node);
      }
      database.Classes = classes;
      database.TestsCount = classes.Sum(node => node.TestsCount);
      database.IsExpanded = true;
      UpdateChecked();
    }

    private void Check(TreeNodeModel node, bool isChecked)
    {
      if (tests.TryGetValue(node, out var list))
        foreach (TestViewModel test in list)
          test.IsChecked = isChecked;
      UpdateChecked();
    }

    /// <summary>Counts the checked tests of each class and database, and whether any test is checked.</summary>
    private void UpdateChecked()
    {
      foreach (TreeNodeModel database in Model.Databases)
      {
        foreach (TreeNodeModel node in database.Classes ?? new ObservableCollection<TreeNodeModel>())
        {
          node.CheckedCount = tests.TryGetValue(node, out var list) ? list.Count(test => test.IsChecked) : 0;
          node.IsChecked = node.TestsCount > 0 && node.CheckedCount == node.TestsCount;
          node.HasChecked = node.CheckedCount > 0;
        }
        database.CheckedCount = database.Classes?.Sum(node => node.CheckedCount) ?? 0;
        database.IsChecked = database.TestsCount > 0 && database.CheckedCount == database.TestsCount;
        database.HasChecked = database.CheckedCount > 0;
      }
      Model.HasChecked = Tests.Any(test => test.IsChecked);
    }
  }
}
