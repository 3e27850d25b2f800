using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.SytaTor;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using Devart.Shell.Controls;
using Moq;
using Xunit;

namespace Tests
{
  // The schema export's fields: the archive comment is a memo popup edit (077's MemoEditForm over its memo). The
  // schema export module's wizards, as each provider's wizard factory makes them by the names the module asks.
  public class SchemaExportTests
  {
    static readonly Guid SqlProviderId = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440"); // 055 Constants.SqlProviderId

    // The SQL Server export wizard lists its pages (connection, objects, options, errors, progress, finish) and starts
    // on its connection page (012's), whose Next opens the connection: the unreachable server's error stops it there.
    [Fact]
    public void TheSqlServerSchemaExportWizardGoesFromItsConnectionPageToTheServer()
    {
      using (new SqlServerExplorerTests()) // the SQL provider's container and the shell services, put back after
      {
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
        ServiceManager.AddService(typeof(IDataConnectionService).GUID, new Devart.SytaTor.DataConnectionService(false));
        IIocContainer provider = ServiceManager.GetContainer(SqlProviderId);
        var support = provider.Resolve<IDataConnectionSupport>();
        support.ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=shop;User ID=sa;Password=secret;Connect Timeout=3";
        var wizard = (Wizard)provider.Resolve<IWizardFactory>().CreateWizard("SchemaExportWizard");
        wizard.SetProperty("ConnectionSupport", support);
        wizard.Restart();
        wizard.NextPage();
        Assert.Equal("PageSchemaConnection", wizard.CurrentPageId);
        var steps = new System.Collections.Generic.List<WizardPageInfo>();
        wizard.GetSteps(steps);
        Assert.Equal(new[] { "PageSchemaConnection", "PageSchemaMode", "PageDdlOptions", "PageErrorsOptions", "PageProgress", "PageFinish" },
          steps.Select(p => p.Id));
        Exception reported = null;
        ExceptionHandler shellHandler = ServiceManager.HandleExceptionDelegate;
        ServiceManager.HandleExceptionDelegate = (sender, e) => reported = e;
        try
        {
          Assert.Throws<OperationCanceledException>(() => wizard.NextPage()); // the page stays
        }
        finally
        {
          ServiceManager.HandleExceptionDelegate = shellHandler;
        }
        Assert.IsType<System.Data.SqlClient.SqlException>(reported);
        Assert.Equal("PageSchemaConnection", wizard.CurrentPageId);
      }
    }

    // The MySQL import wizard runs a script file of its own into the server's database (MariaDB here) to its end.
    [Fact]
    public void TheMySqlSchemaImportWizardRunsAScriptFileIntoTheDatabase()
    {
      string table = "z04_" + Guid.NewGuid().ToString("N").Substring(0, 8);
      string file = Path.Combine(Path.GetTempPath(), table + ".sql");
      File.WriteAllText(file, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20));\nINSERT INTO " + table + " VALUES (1, 'one'), (2, 'two');\n");
      Guid[] shell = { typeof(IOutputService).GUID, typeof(IErrorListService).GUID, typeof(IMessageService).GUID, typeof(IOptionService).GUID,
        typeof(IModuleManager).GUID, typeof(IImageRepository).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(shell);
      ServiceManager.AddService(shell[0], new Mock<IOutputService>().Object);
      ServiceManager.AddService(shell[1], new Mock<IErrorListService>().Object);
      ServiceManager.AddService(shell[2], new Mock<IMessageService>().Object);
      ServiceManager.AddService(shell[3], Mock.Of<IOptionService>(o => o.GetValue(It.IsAny<string>(), It.IsAny<string>()) == (object)false));
      ServiceManager.AddService(shell[4], new Mock<IModuleManager>().Object); // no explorer to refresh
      ServiceManager.AddService(shell[5], new Devart.Shell.Utils.ImageRepository());
      var syncInvoke = ServiceManager.SyncInvoke;
      var invoker = new SynchronizeInvokeEx(); // this thread is the UI thread, which the run reports to
      ServiceManager.SyncInvoke = invoker;
      var studio = (IDisposable)Activator.CreateInstance(typeof(MySqlProviderTests).GetNestedType("Registered", BindingFlags.NonPublic));
      ServiceManager.AddService(typeof(IShell).GUID, Mock.Of<IShell>(s => s.LocaleInfo == System.Globalization.CultureInfo.InvariantCulture)); // put back by Registered
      try
      {
        var container = (IIocContainer)studio.GetType().GetField("Container").GetValue(studio);
        var support = (IDataConnectionSupport)studio.GetType().GetMethod("Support").Invoke(studio, null);
        support.ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
        support.Open();
        support.DataConnection = Mock.Of<IDataConnection>(c => c.Name == "studio_test.127.0.0.1" && c.ConnectionSupport == support); // its entry in the list
        var wizard = (Devart.SytaTor.Wizards.ExecuteScriptWizard)container.Resolve<IWizardFactory>().CreateWizard("SchemaImportWizard");
        wizard.SetProperty("ConnectionSupport", support);
        wizard.DatabaseName = "studio_test";
        wizard.FileName = file;
        wizard.Restart();
        wizard.NextPage();
        Assert.Equal("PageExecuteScriptFile", wizard.CurrentPageId);
        wizard.CurrentPage.SaveState(); // the file, its database and encoding, as the page's Restore button leaves them
        int done = 0; // DoExecute tells its end, and the run on its own thread its own
        wizard.ExecutionDone += (sender, e) => System.Threading.Interlocked.Increment(ref done);
        wizard.DoExecute();
        for (int i = 0; i < 300 && done < 2; i++)
        {
          Application.DoEvents();
          System.Threading.Thread.Sleep(100);
        }
        Assert.Equal(2, done);
        Assert.Equal(WizardResultState.Finish, wizard.Result.State);
        Assert.True(string.IsNullOrEmpty(wizard.Result.Description), wizard.Result.Description); // no error count beside the success
        using (var connection = (System.Data.IDbConnection)typeof(MySqlProviderTests).GetMethod("Connect", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null))
        using (var command = connection.CreateCommand())
        {
          command.CommandText = "SELECT COUNT(*) FROM " + table;
          Assert.Equal(2L, Convert.ToInt64(command.ExecuteScalar()));
          command.CommandText = "DROP TABLE " + table;
          command.ExecuteNonQuery();
        }
        support.Dispose();
      }
      finally
      {
        ServiceManager.SyncInvoke = syncInvoke;
        invoker.Dispose();
        studio.Dispose();
        ServiceRegistrations.Restore(shell, previous);
        File.Delete(file);
      }
    }

    // From a fresh start the import takes the first saved connection (its provider makes the wizard), though the
    // connection list has not been asked for yet in the session.
    [Fact]
    public void TheFirstSavedConnectionIsTheCurrentOneBeforeTheConnectionListIsUsed()
    {
      Guid[] service = { typeof(IDataConnectionService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(service);
      var saved = Mock.Of<IDataConnection>();
      ServiceManager.RegisterService(service[0], _ => Mock.Of<IDataConnectionService>(s => s.Count == 1 && s[0] == saved));
      try
      {
        Assert.Same(saved, SytaTorUtils.GetCurrentConnection(true));
      }
      finally
      {
        ServiceRegistrations.Restore(service, previous);
      }
    }

    [Fact]
    public void TheCommentPopupOffersOkOnlyAfterAnEditAndOkTakesTheMemoText()
    {
      using (var form = new Form())
      {
        var edit = new MemoPopupEdit();
        form.Controls.Add(edit);
        form.Show();
        edit.EditValue = "nightly";

        edit.ShowPopup();
        var popup = (PopupContainerForm)typeof(PopupBaseEdit).GetProperty("PopupForm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(edit);
        var memo = (MemoEdit)popup.PopupControl.Controls[0];
        Assert.Equal("nightly", memo.Text);
        Assert.False(popup.OkButton.Enabled);
        memo.Text = "nightly\r\nfull backup";
        Assert.True(popup.OkButton.Enabled);
        edit.ClosePopup();
        Assert.Equal("nightly\r\nfull backup", edit.EditValue);

        edit.ShowPopup();
        memo.Text = "dropped";
        edit.CancelPopup();
        Assert.Equal("nightly\r\nfull backup", edit.EditValue);
      }
    }
  }
}
