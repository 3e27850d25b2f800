// Stand-in for Mercurial.Net's commands: each gathers the arguments of one hg command.
using System;
using System.Collections.Generic;
using System.Text;

namespace Mercurial
{
  public static class CommandDefaults
  {
    public static Encoding DefaultEncoding { get; set; }
    public static string DefaultLanguage { get; set; }
  }

  public class RevSpec
  {
    public RevSpec(string revision) { Revision = revision; }
    internal string Revision { get; private set; }
    public override string ToString() { return Revision; }
  }

  public abstract class MercurialCommandBase<T> where T : MercurialCommandBase<T>
  {
    private readonly string command;
    internal readonly List<string> Arguments = new List<string>();
    private readonly List<string> configuration = new List<string>();

    protected MercurialCommandBase(string command) { this.command = command; }

    public Encoding Encoding { get; set; }

    public T WithAdditionalArgument(string argument) { Arguments.Add(argument); return (T)this; }

    public T WithConfigurationOverride(string section, string name, string value)
    {
      configuration.Add(section + "." + name + "=" + value);
      return (T)this;
    }

    public T WithTimeout(int seconds) { return (T)this; }

    internal string[] CommandLine()
    {
      var all = new List<string>();
      foreach (string entry in configuration)
        all.AddRange(new[] { "--config", entry });
      all.Add(command);
      all.AddRange(Arguments);
      return all.ToArray();
    }

    protected T With(params string[] arguments) { Arguments.AddRange(arguments); return (T)this; }
  }

  public class CloneCommand : MercurialCommandBase<CloneCommand>
  {
    public CloneCommand() : base("clone") { }
    internal string Source { get; private set; }
    internal bool NoUpdate { get; private set; }
    public CloneCommand WithSource(string source) { Source = source; return this; }
    public CloneCommand WithUpdate(bool update) { NoUpdate = !update; return this; }
    public CloneCommand WithUpdateToRevision(RevSpec revision) { return With("-u", revision.Revision); }
  }

  public class PullCommand : MercurialCommandBase<PullCommand>
  {
    public PullCommand() : base("pull") { }
    public PullCommand WithForce(bool force) { return force ? With("-f") : this; }
    public PullCommand WithSource(string source) { return With(source); }
  }

  public class UpdateCommand : MercurialCommandBase<UpdateCommand>
  {
    public UpdateCommand() : base("update") { }
    public UpdateCommand WithClean(bool clean) { return clean ? With("-C") : this; }
    public UpdateCommand WithRevision(RevSpec revision) { return With("-r", revision.Revision); }
  }

  public class RevertCommand : MercurialCommandBase<RevertCommand>
  {
    private bool named;
    public RevertCommand() : base("revert") { }
    public RevertCommand WithSaveBackup(bool saveBackup) { return saveBackup ? this : With("--no-backup"); }
    public RevertCommand WithName(string name) { named = true; return With(name); }
    internal bool Named { get { return named; } }
  }

  public class StatusCommand : MercurialCommandBase<StatusCommand>
  {
    public StatusCommand() : base("status") { }
  }

  public class RenameCommand : MercurialCommandBase<RenameCommand>
  {
    private string source;
    private string destination;
    public RenameCommand() : base("rename") { }
    public RenameCommand WithSource(string source) { this.source = source; return this; }
    public RenameCommand WithDestination(string destination) { this.destination = destination; return this; }
    public RenameCommand WithRecordOnly(bool recordOnly) { return recordOnly ? With("-A") : this; }
    internal string[] Paths { get { return new[] { source, destination }; } }
  }

  public class CommitCommand : MercurialCommandBase<CommitCommand>
  {
    public CommitCommand() : base("commit") { }
    public CommitCommand WithAddRemove(bool addRemove) { return addRemove ? With("-A") : this; }
  }

  public class LogCommand : MercurialCommandBase<LogCommand>
  {
    public LogCommand() : base("log") { }
    public LogCommand WithIncludePattern(string pattern) { return With("-I", pattern); }
    /// <summary>The file given to WithPath (null when none is).</summary>
    public string Path { get; private set; }
    public LogCommand WithPath(string path) { Path = path; return With(path); }
    public LogCommand WithFollowRenamesAndMoves(bool follow) { return follow ? With("-f") : this; }
  }

  public class IdentifyCommand : MercurialCommandBase<IdentifyCommand>
  {
    public IdentifyCommand() : base("identify") { }
  }

  public enum ArchiveType
  {
    Folder,
    Zip
  }

  public class ArchiveCommand : MercurialCommandBase<ArchiveCommand>
  {
    private string destination;
    private ArchiveType type;
    public ArchiveCommand() : base("archive") { }
    public ArchiveCommand WithArchiveType(ArchiveType type) { this.type = type; return With("-t", type == ArchiveType.Folder ? "files" : "zip"); }
    public ArchiveCommand WithDestination(string destination) { this.destination = destination; return this; }
    public ArchiveCommand WithRevision(string revision) { return With("-r", revision); }
    internal string Destination { get { return destination; } }
  }

  public class CatCommand : MercurialCommandBase<CatCommand>
  {
    private string file;
    public CatCommand() : base("cat") { }
    public CatCommand WithFile(string file) { this.file = file; return this; }
    public CatCommand WithRevision(RevSpec revision) { return With("-r", revision.Revision); }
    public CatCommand WithOutputFormat(string format) { return With("-o", format); }
    internal string File { get { return file; } }
  }
}
