using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// Builds the two SQL Server Agent jobs of a database copy or move: one on the source server, one on the target.
  /// Their steps are command shell steps, named as the copy task starts and reads them ("COPY DB file 0",
  /// "CLEAR Shared Folder 0", "DELETE DB file 0", "MOVE DB file 0", "RENAME/RESTORE/DELETE Redefined DB file 0").
  /// A run from the first step copies the files and quits with success; a failed copy goes on to the steps that
  /// clear what was copied and quits with failure. The clean-up chains are also started by name by the task.
  /// </summary>
  internal static class JobBuilder
  {
    private const string CmdExec = "CmdExec";

    /// <summary>The source server has work only when the files go through a shared folder or are deleted after a move.</summary>
    public static bool NeedBuildSourceJob(bool hasSharedFolder, DatabaseOperationInfo operationInfo)
    {
      Guard.ArgumentNotNull(operationInfo, "operationInfo");
      return hasSharedFolder || operationInfo.Operation == TransferOperationTypes.Move;
    }

    /// <exception cref="JobException">No database files to transfer.</exception>
    public static TransferDatabaseJob BuildSourceJob(TransferDatabasesInfo info, DatabaseOperationInfo operationInfo)
    {
      Guard.ArgumentNotNull(info, "info");
      if (!NeedBuildSourceJob(info.HasSharedFolder, operationInfo))
        throw new InvalidOperationException("The job with these settings will not contain steps to execute.");
      IList<DatabaseFileInfo> files = SourceFiles(operationInfo);
      string proxy = ProxyName(info.SourceOperatingSystemProxy);
      var steps = new List<Step>();
      if (info.HasSharedFolder)
      {
        var copies = new List<Step>();
        var clears = new List<Step>();
        for (int i = 0; i < files.Count; i++)
        {
          DatabaseFileInfo file = files[i];
          string shared = Path.Combine(info.SharedFolder, file.Name);
          copies.Add(new Step(Name("COPY DB file", i), file.Type == DatabaseFileTypes.Mod
            ? Command("XCOPY", file.Location, shared) + " /E /I" : Command("COPY", file.Location, info.SharedFolder)));
          // CLEAR Shared Folder k removes the copy of files[n-1-k]: started at 0, the chain clears every file.
          DatabaseFileInfo cleared = files[files.Count - 1 - i];
          clears.Add(new Step(Name("CLEAR Shared Folder", i), Delete(cleared, Path.Combine(info.SharedFolder, cleared.Name))) { FailTarget = Next });
        }
        for (int i = 0; i < copies.Count; i++)
          copies[i].FailTarget = clears[files.Count - 1 - i];
        copies[copies.Count - 1].SuccessTarget = QuitWithSuccess;
        clears[clears.Count - 1].SuccessTarget = clears[clears.Count - 1].FailTarget = QuitWithFailure;
        steps.AddRange(copies);
        steps.AddRange(clears);
      }
      if (operationInfo.Operation == TransferOperationTypes.Move)
        steps.AddRange(DeleteChain("DELETE DB file", files, QuitWithSuccess));
      return Build(info.SourceConnection, steps, proxy);
    }

    /// <exception cref="JobException">No database files to transfer, or no information about the target's files.</exception>
    public static TransferDatabaseJob BuildTargetJob(TransferDatabasesInfo info, DatabaseOperationInfo operationInfo)
    {
      Guard.ArgumentNotNull(info, "info");
      IList<DatabaseFileInfo> files = SourceFiles(operationInfo);
      if (operationInfo.TargetDatabaseInfo == null || operationInfo.TargetDatabaseInfo.Files.Count == 0)
        throw new JobException("No info about target database files.");
      if (operationInfo.TargetDatabaseExists == null)
        throw new InvalidOperationException("Not information about existing target database.");
      bool redefine = operationInfo.TargetDatabaseExists == true;
      if (redefine && !operationInfo.Override)
        throw new InvalidOperationException("Database already exist on target server, choose override option.");
      if (redefine && operationInfo.RedefinedDatabaseInfo == null)
        throw new InvalidOperationException("No data about redefined database.");

      IList<DatabaseFileInfo> targets = operationInfo.TargetDatabaseInfo.Files;
      var renames = new List<Step>();
      var restores = new List<Step>();
      var redefinedFiles = new List<string>();
      if (redefine)
      {
        // A file of the database being overridden that stands where a copied file goes is renamed out of the way
        // first; the RESTORE steps give it its name back when the copy fails.
        foreach (DatabaseFileInfo redefined in operationInfo.RedefinedDatabaseInfo.Files)
        {
          if (!targets.Any(t => string.Equals(t.Location, redefined.Location, StringComparison.Ordinal)))
          {
            redefinedFiles.Add(redefined.Location);
            continue;
          }
          string temporaryName = Guid.NewGuid() + Path.GetExtension(redefined.Name);
          string temporary = Path.Combine(Path.GetDirectoryName(redefined.Location) ?? string.Empty, temporaryName);
          renames.Add(new Step(Name("RENAME Redefined DB file", renames.Count), Command("RENAME", redefined.Location, temporaryName)));
          restores.Add(new Step(Name("RESTORE Redefined DB file", restores.Count), Command("RENAME", temporary, Path.GetFileName(redefined.Location))) { FailTarget = Next });
          redefinedFiles.Add(temporary);
        }
        for (int i = 0; i < renames.Count; i++)
          renames[i].FailTarget = i == 0 ? QuitWithFailure : restores[0];
        if (restores.Count > 0)
          restores[restores.Count - 1].SuccessTarget = restores[restores.Count - 1].FailTarget = QuitWithFailure;
      }

      var transfers = new List<Step>();
      // DELETE DB file k removes targets[n-1-k]: a failed copy of file i goes on from the step that removes it.
      List<Step> deletes = DeleteChain("DELETE DB file", targets.Reverse().ToList(), restores.Count > 0 ? restores[0] : QuitWithFailure);
      Step lastDelete = deletes[deletes.Count - 1];
      lastDelete.SuccessTarget = lastDelete.FailTarget = restores.Count > 0 ? restores[0] : QuitWithFailure;
      for (int i = 0; i < files.Count; i++)
      {
        DatabaseFileInfo source = files[i];
        DatabaseFileInfo target = targets[i];
        Step onFail = deletes[targets.Count - 1 - i];
        if (!info.HasSharedFolder)
        {
          transfers.Add(new Step(Name("COPY DB file", i), source.Type == DatabaseFileTypes.Mod
            ? Command("XCOPY", source.Location, target.Location) + " /E /I" : Command("COPY", source.Location, target.Location)) { FailTarget = onFail });
          continue;
        }
        string shared = Path.Combine(info.SharedFolder, source.Name);
        if (target.Type == DatabaseFileTypes.Mod)
        {
          transfers.Add(new Step(string.Format("{0} {1} ({2})", "MOVE DB file", i, "COPY DB file"), Command("XCOPY", shared, target.Location) + " /E /I") { FailTarget = onFail });
          transfers.Add(new Step(string.Format("{0} {1} ({2})", "MOVE DB file", i, "DELETE DB file"), Command("RD /s /q", shared)) { FailTarget = Next });
        }
        else
          transfers.Add(new Step(Name("MOVE DB file", i), Command("MOVE", shared, target.Location)) { FailTarget = onFail });
      }
      transfers[transfers.Count - 1].SuccessTarget = QuitWithSuccess;

      var steps = new List<Step>();
      steps.AddRange(renames);
      steps.AddRange(transfers);
      steps.AddRange(deletes);
      steps.AddRange(restores);
      if (redefine)
      {
        // Run by name once the copy is attached: the files of the database that was overridden are removed.
        var deleteRedefined = new List<Step>();
        for (int i = 0; i < redefinedFiles.Count; i++)
          deleteRedefined.Add(new Step(Name("DELETE Redefined DB file", i), Command("DEL", redefinedFiles[i])) { FailTarget = Next });
        if (deleteRedefined.Count > 0)
        {
          deleteRedefined[deleteRedefined.Count - 1].SuccessTarget = QuitWithSuccess;
          deleteRedefined[deleteRedefined.Count - 1].FailTarget = QuitWithFailure;
        }
        steps.AddRange(deleteRedefined);
      }
      return Build(info.TargetConnection, steps, ProxyName(info.TargetOperatingSystemProxy));
    }

    private static readonly Step Next = new Step(null, null);
    private static readonly Step QuitWithSuccess = new Step(null, null);
    private static readonly Step QuitWithFailure = new Step(null, null);

    private static IList<DatabaseFileInfo> SourceFiles(DatabaseOperationInfo operationInfo)
    {
      Guard.ArgumentNotNull(operationInfo, "operationInfo");
      if (operationInfo.SourceDatabaseInfo == null || operationInfo.SourceDatabaseInfo.Files == null || operationInfo.SourceDatabaseInfo.Files.Count == 0)
        throw new JobException("No database files to transfer.");
      return operationInfo.SourceDatabaseInfo.Files;
    }

    /// <summary>Steps that delete each file in turn, failures ignored; the last goes to <paramref name="end"/>.</summary>
    private static List<Step> DeleteChain(string name, IList<DatabaseFileInfo> files, Step end)
    {
      var steps = new List<Step>();
      for (int i = 0; i < files.Count; i++)
        steps.Add(new Step(Name(name, i), Delete(files[i], files[i].Location)) { FailTarget = Next });
      steps[steps.Count - 1].SuccessTarget = end;
      steps[steps.Count - 1].FailTarget = end == QuitWithSuccess ? QuitWithFailure : end;
      return steps;
    }

    private static string Delete(DatabaseFileInfo file, string path)
    {
      return Command(file.Type == DatabaseFileTypes.Mod ? "RD /s /q" : "DEL", path);
    }

    private static string Name(string kind, int index)
    {
      return string.Format("{0} {1}", kind, index);
    }

    private static string Command(string command, params string[] paths)
    {
      return command + string.Concat(paths.Select(p => " \"" + p + "\""));
    }

    private static string ProxyName(OperatingSystemProxy proxy)
    {
      return proxy != null && proxy.Exists ? proxy.Name : null;
    }

    /// <summary>The job of the steps in their order, each step going on or quitting as its targets say.</summary>
    private static TransferDatabaseJob Build(IDataConnectionSupport connectionSupport, List<Step> steps, string proxyName)
    {
      var job = new TransferDatabaseJob(connectionSupport);
      var made = new Dictionary<Step, JobStep>();
      for (int i = 0; i < steps.Count; i++)
        made[steps[i]] = new JobStep(i + 1, steps[i].Name, CmdExec, steps[i].Command) { ProxyName = proxyName };
      foreach (Step step in steps)
      {
        JobStep jobStep = made[step];
        jobStep.SuccessAction = Action(step.SuccessTarget, made, s => jobStep.OnSuccessStep = s);
        jobStep.FailAction = Action(step.FailTarget, made, s => jobStep.OnFailStep = s);
        job.Steps.Add(jobStep);
      }
      return job;
    }

    private static JobStepActions Action(Step target, Dictionary<Step, JobStep> made, Action<JobStep> setStep)
    {
      if (target == Next)
        return JobStepActions.GoToNextStep;
      if (target == QuitWithSuccess)
        return JobStepActions.QuitJobReportingSuccess;
      if (target == QuitWithFailure)
        return JobStepActions.QuitJobReportingFailure;
      setStep(made[target]);
      return JobStepActions.GoToStep;
    }

    /// <summary>A step while the job is planned: where it goes on success (the next step by default) and on failure.</summary>
    private sealed class Step
    {
      public Step(string name, string command)
      {
        Name = name;
        Command = command;
        SuccessTarget = Next;
        FailTarget = QuitWithFailure;
      }

      public string Name { get; private set; }
      public string Command { get; private set; }
      public Step SuccessTarget { get; set; }
      public Step FailTarget { get; set; }
    }
  }
}
