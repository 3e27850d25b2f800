using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // Part 039: the product info that the start makes (Program: new ProductInfo()) and its trial check.
  public class SqlServerTests
  {
    static IProductInfo NewProductInfo()
    {
      Type type = typeof(IProductInfo).Assembly.GetType("ProductInfo", true);
      return (IProductInfo)Activator.CreateInstance(type, true);
    }

    [Fact]
    public void ProductInfoTakesItsNamesFromTheAssemblysAttribute()
    {
      IProductInfo info = NewProductInfo();
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.ProductName));
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.DisplayName));
      Assert.Equal("Devart sytaTor Studio", info.GetString(ProductInfoString.FullName));
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.ConfigFolder));
      Assert.Equal("mailto:support@vendor.example", info.GetString(ProductInfoString.SupportEmailUrl));
      Assert.Equal("Professional", info.GetString(ProductInfoString.EditionName));
      Assert.Equal(string.Empty, info.GetString(ProductInfoString.HomePage));
    }

    [Fact]
    public void TrialStatusIsNotGivenWithoutTheInstallersDataFile()
    {
      object info = NewProductInfo();
      PropertyInfo status = info.GetType().GetProperty("LaysenseStatus");
      Thread reader = new Thread(() => { try { status.GetValue(info, null); } catch (Exception) { } }) { IsBackground = true };
      reader.Start();
      Assert.False(reader.Join(1000), "the trial status was read with no data file");
      reader.Abort();
    }
    // The trial notice (TimedProductDialog): a trial with days left keeps it open through a countdown
    // of six ticks after OK is pressed; an ended trial closes on the first tick; closing the window
    // otherwise is refused.
    [Fact]
    public void TrialNoticeClosesOnlyAfterItsCountdown()
    {
      Type type = typeof(IProductInfo).Assembly.GetType("TimedProductDialog", true);
      MethodInfo tick = type.GetMethod("timer1_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
      foreach (int daysLeft in new[] { 5, 0 })
      {
        using (Form dialog = (Form)Activator.CreateInstance(type, NewProductInfo(), (30 << 16) | daysLeft))
        {
          dialog.Show();
          dialog.Close();
          Assert.True(dialog.Visible, "the notice closed before OK");
          type.GetMethod("button1_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty });
          int ticks = 0;
          while (dialog.DialogResult != DialogResult.OK && ticks < 10)
          {
            tick.Invoke(dialog, new object[] { null, EventArgs.Empty });
            ticks++;
          }
          Assert.Equal(daysLeft > 0 ? 6 : 1, ticks);
        }
      }
    }

    // Part 037's restore wizard: the backup sets that a restore up to a chosen set needs, from a history of
    // my own (ordered as taken): the latest full backup before it, the latest differential on that backup,
    // the logs after it; a differential needs only its full backup; another database's sets never join.
    [Fact]
    public void RestoreSequenceRunsFromTheLatestFullBackupThroughItsDifferentialAndLogs()
    {
      Func<string, Devart.SytaTor.Wizards.SqlServer.BackupSetType, int, Devart.SytaTor.Wizards.SqlServer.BackupSetInfo> set = (db, type, hour) =>
        new Devart.SytaTor.Wizards.SqlServer.BackupSetInfo { DatabaseName = db, Type = type, StartDate = new DateTime(2026, 1, 1, hour, 0, 0) };
      var full1 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Database, 1);
      var log1 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Log, 2);
      var full2 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Database, 3);
      var diff1 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.DifferentialDatabase, 4);
      var other = set("crm", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Log, 5);
      var diff2 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.DifferentialDatabase, 6);
      var log2 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Log, 7);
      var log3 = set("shop", Devart.SytaTor.Wizards.SqlServer.BackupSetType.Log, 8);
      var history = new[] { full1, log1, full2, diff1, other, diff2, log2, log3 };
      Assert.Equal(new[] { full2, diff2, log2, log3 }, Devart.SytaTor.Wizards.SqlServer.RestoreUtils.GetRestoreSequence(history, 7));
      Assert.Equal(new[] { full2, diff1 }, Devart.SytaTor.Wizards.SqlServer.RestoreUtils.GetRestoreSequence(history, 3));
      Assert.Equal(new[] { full1, log1 }, Devart.SytaTor.Wizards.SqlServer.RestoreUtils.GetRestoreSequence(history, 1));
      Assert.Equal(new[] { other }, Devart.SytaTor.Wizards.SqlServer.RestoreUtils.GetRestoreSequence(history, 4));
    }

    // The restore wizard's job queue: a job queued while the executor finishes its run (from its Completed
    // event, after the loop found the queue empty) still runs.
    [Fact]
    public void RestoreJobQueuedAsTheExecutorFinishesStillRuns()
    {
      Type type = typeof(Devart.SytaTor.Wizards.SqlServer.BackupSetInfo).Assembly.GetType("Devart.SytaTor.Wizards.SqlServer.NamedJobExecutor", true);
      var executor = (Devart.Shell.Common.AsyncOperation.AsyncOperation)Activator.CreateInstance(type, true);
      MethodInfo executeJob = type.GetMethod("ExecuteJob");
      QueuedAction second = new QueuedAction();
      bool queued = false;
      executor.Completed += delegate { if (!queued) { queued = true; executeJob.Invoke(executor, new object[] { second }); } };
      executeJob.Invoke(executor, new object[] { new QueuedAction() });
      Assert.True(second.Ran.WaitOne(5000), "the job queued as the run ended never ran");
    }

    class QueuedAction : Devart.SytaTor.Wizards.SqlServer.INamedAction
    {
      public readonly ManualResetEvent Ran = new ManualResetEvent(false);
      public string Name { get { return "action"; } }
      public Devart.SytaTor.Wizards.SqlServer.JobState State { get; set; }
      public Devart.SytaTor.Wizards.SqlServer.IJobGroup Group { get { return null; } }
      public void Execute() { Ran.Set(); }
    }
  }
}
