using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Devart.Shell;
using Devart.SqlBackupReader;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.Backup;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using BackupSetInfo = Devart.SytaTor.Wizards.SqlServer.BackupSetInfo;
using BackupSetType = Devart.SytaTor.Wizards.SqlServer.BackupSetType;
using Xunit;

namespace Tests
{
  // Part 037: the SQL Server backup wizard's script, built by 037's BackupScriptGenerator from the
  // settings its pages chose.
  public class SqlServerProviderTests : IDisposable
  {
    static readonly Guid[] replaced = { typeof(IIocContainer).GUID };
    readonly ServiceInfo[] previous = ServiceRegistrations.Save(replaced);

    public SqlServerProviderTests()
    {
      // The SQL Server provider's container answers its name rules: brackets, quotes doubled.
      var names = Fake.Of<ISchemaObjectNameConverter>((m, a) =>
        m == "Validate" ? "[" + ((string)a[0]).Replace("]", "]]") + "]" : m == "DoubleStringQuote" ? ((string)a[0]).Replace("'", "''") : null);
      var provider = Fake.Of<IIocContainer>((m, a) => m == "Resolve" ? names : null);
      ServiceManager.AddService(typeof(IIocContainer).GUID, Fake.Of<IIocContainer>((m, a) => m == "get_Item" ? provider : null));
    }

    public void Dispose()
    {
      ServiceRegistrations.Restore(replaced, previous);
    }

    static string Script(SqlBackupSettings settings)
    {
      Type type = typeof(SqlBackupSettings).Assembly.GetType("Devart.SytaTor.SqlServer.BackupScripting.BackupScriptGenerator", true);
      return ((IScriptGenerator)Activator.CreateInstance(type, settings)).Generate(null);
    }

    static SqlBackupSettings Settings(int serverVersion)
    {
      var server = Fake.Of<IServerInformation>((m, a) => m == "get_ServerVersionNumber" ? (object)serverVersion : null);
      var settings = new SqlBackupSettings { Database = "Sho'p", ConnectionSupport = Fake.Of<IDataConnectionSupport>((m, a) => m == "get_ServerInformation" ? server : null) };
      settings.FilesList.Add(@"C:\backup\shop.bak");
      return settings;
    }

    [Fact]
    public void BackupScript_IsBuiltFromTheWizardsSettings()
    {
      SqlBackupSettings settings = Settings(13000000);
      settings.BackupType = BackupType.Diff;
      settings.BackupToExisting = false;
      settings.MediaSetName = "Week's";
      settings.BackupSetName = "Nightly";
      settings.BackupSetExpireDay = 7;
      settings.PerformChecksum = true;
      settings.VerifyBackup = true;
      Assert.Equal(Lines(
        "BACKUP DATABASE [Sho'p]",
        @"TO DISK = N'C:\backup\shop.bak' WITH DIFFERENTIAL, NO_COMPRESSION, NAME = N'Nightly', RETAINDAYS = 7, FORMAT, INIT, MEDIANAME = N'Week''s', NOREWIND, NOUNLOAD, CHECKSUM",
        "GO",
        "declare @backupSetId as int",
        "select @backupSetId = position from msdb..backupset where database_name=N'Sho''p' and backup_set_id=(select max(backup_set_id) from msdb..backupset where database_name=N'Sho''p' )",
        "if @backupSetId is null begin raiserror(N'Verify failed. Backup information for database ''Sho''p'' not found.', 16, 1) end",
        @"RESTORE VERIFYONLY FROM DISK = N'C:\backup\shop.bak' WITH  FILE = @backupSetId,  NOUNLOAD,  NOREWIND",
        "GO", ""), Script(settings));
    }

    // A log backup appended to the existing media set: no compression (not with an existing set), no format,
    // the tail of the log left unrecovered; a copy-only one; filegroups alone where the whole database is not backed up.
    [Fact]
    public void BackupScript_LogToExistingMedia_AndFilegroups()
    {
      SqlBackupSettings settings = Settings(13000000);
      settings.BackupType = BackupType.Log;
      settings.CopyOnlyBackup = true;
      settings.CheckMediaSetName = true;
      settings.MediaSetName = "Set";
      settings.RecoverTransactionLog = false;
      settings.AddBatchDelimeter = false;
      settings.BackupSetExpireType = BackupSetExpireType.ByDate;
      settings.BackupSetExpireDate = new DateTime(2027, 3, 7);
      Assert.Equal(Lines("BACKUP LOG [Sho'p]", @"TO DISK = N'C:\backup\shop.bak' WITH COPY_ONLY, EXPIREDATE = N'03/07/2027', NOFORMAT, NOINIT, NOSKIP, MEDIANAME = N'Set', NOREWIND, NOUNLOAD, NORECOVERY"), Script(settings));

      settings = Settings(9000000);
      settings.FullDbBackup = false;
      settings.FileGroups.Add(new Devart.SytaTor.DbObjects.SqlServer.SqlDbFileGroup { Name = "PRIMARY" });
      settings.AppendToExisting = false;
      settings.AddBatchDelimeter = false;
      Assert.Equal(Lines("BACKUP DATABASE [Sho'p]", "FILEGROUP = N'PRIMARY'", @"TO DISK = N'C:\backup\shop.bak' WITH NOFORMAT, INIT, SKIP, NOREWIND, NOUNLOAD"), Script(settings));
    }

    // The attach script of a database with two filestream containers declares their filegroup once.
    [Fact]
    public void AttachScript_FilestreamContainersShareOneFilegroup()
    {
      Assembly studio = typeof(SqlBackupSettings).Assembly;
      const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      var info = (DatabaseFilesInfo)Activator.CreateInstance(typeof(DatabaseFilesInfo), any, null, new object[] { "Shop", "sa" }, null);
      info.Files.Add(new DatabaseFileInfo("shop.mdf", @"C:\data\shop.mdf", DatabaseFileTypes.Data, 8));
      info.Files.Add(new DatabaseFileInfo("fs1", @"C:\data\fs1", DatabaseFileTypes.Mod, 0));
      info.Files.Add(new DatabaseFileInfo("fs2", @"C:\data\fs2", DatabaseFileTypes.Mod, 0));
      Type type = studio.GetType("Devart.SytaTor.SqlServer.AttachDatabase.AttachDatabaseScriptGenerator", true);
      var generator = (IScriptGenerator)Activator.CreateInstance(type, any, null, new object[] { info, null }, null);
      Assert.Equal(Lines("USE [master]", "GO", "CREATE DATABASE [Shop] ON", @"( FILENAME = N'C:\data\shop.mdf' ),",
        "FILEGROUP [FileStreamGroup] CONTAINS FILESTREAM DEFAULT", @"( FILENAME = N'C:\data\fs1' ),", @"( FILENAME = N'C:\data\fs2' )",
        "FOR ATTACH", "GO"), generator.Generate(null));
    }

    // The restore wizard's source page: with a restore time before every backup, sets are checked by hand, and
    // unchecking one leaves the sets the user never checked out of the restore. A target file takes the target's
    // name only where the source's name starts a word of the file name.
    [Fact]
    public void RestoreSourcePage_RestoresOnlyCheckedSets_AndRenamesFilesByWord()
    {
      using (new SqlServerExplorerTests()) // the SQL provider's container, which gives the page's editors their presenters
      {
        Assembly studio = typeof(SqlBackupSettings).Assembly;
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var wizard = (Devart.Shell.Wizards.Wizard)ServiceManager.GetContainer(new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440"))
          .Resolve<IWizardFactory>().CreateWizard("RestoreDatabaseWizard");
        Type pageType = studio.GetType("Devart.SytaTor.Wizards.SqlServer.SourceTargetRestorePage", true);
        using (var page = (System.Windows.Forms.Control)Activator.CreateInstance(pageType, any, null, new object[] { wizard }, null))
        {
          BackupSetInfo full1 = Set(BackupSetType.Database, 1), full2 = Set(BackupSetType.Database, 2), diff = Set(BackupSetType.DifferentialDatabase, 3);
          pageType.GetMethod("SetSourceBackups", any).Invoke(page, new object[] { new[] { full1, full2, diff } });
          pageType.GetMethod("UpdateDateTimeFilter", any, null, new[] { typeof(DateTime) }, null).Invoke(page, new object[] { DateTime.MinValue });
          var view = (DevExpress.XtraGrid.Views.Grid.GridView)pageType.GetField("gvMainView", any).GetValue(page);
          view.RefreshData(); // no chain filters the grid now: every set shows, none checked
          view.SetRowCellValue(2, "Restore", true); // the differential with its full backup
          view.SetRowCellValue(2, "Restore", false);
          object settings = wizard.GetProperty("WizardPropertyRestoreSettings");
          Assert.Equal(new[] { full2 }, (System.Collections.Generic.IEnumerable<BackupSetInfo>)settings.GetType().GetProperty("BackupList").GetValue(settings));

          wizard.GetType().GetProperty("DefaultDataFolder").SetValue(wizard, "data");
          object file = Activator.CreateInstance(studio.GetType("Devart.SytaTor.Wizards.SqlServer.DatabaseFileInfo", true));
          file.GetType().GetProperty("OriginalFileName").SetValue(file, "DATA_A.mdf");
          pageType.GetMethod("ChangeRestoreAs", any).Invoke(page, new[] { file, "A", "B" });
          Assert.Equal(System.IO.Path.Combine("data", "DATA_B.mdf"), file.GetType().GetProperty("RestoreAs").GetValue(file));
        }
      }
    }

    static BackupSetInfo Set(BackupSetType type, int day) =>
      new BackupSetInfo { Name = type + " " + day, Type = type, DatabaseName = "shop", StartDate = new DateTime(2026, 1, day), FinishDate = new DateTime(2026, 1, day) };

    static string Lines(params string[] lines) => string.Join(Environment.NewLine, lines);

    // An interface answered by a function of the member's name and arguments (a value type's default otherwise).
    class Fake : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> answer;
      readonly Type type;
      Fake(Type type, Func<string, object[], object> answer) : base(type) { this.answer = answer; this.type = type; }
      public static T Of<T>(Func<string, object[], object> answer) => (T)new Fake(typeof(T), answer).GetTransparentProxy();
      public string TypeName { get; set; }
      public bool CanCastTo(Type target, object o) => target.IsAssignableFrom(type);
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        object value = answer(call.MethodName, call.Args);
        Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
        if (value == null && returnType.IsValueType && returnType != typeof(void))
          value = Activator.CreateInstance(returnType);
        return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
      }
    }
  }
}
