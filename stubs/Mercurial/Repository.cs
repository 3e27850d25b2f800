// Stand-in for Mercurial.Net's Repository, client lookup, changesets and errors: runs hg in the repository's folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Mercurial
{
  public class MercurialException : Exception
  {
    public MercurialException(string message) : base(message) { }
  }

  public class MercurialExecutionException : MercurialException
  {
    public MercurialExecutionException(string message) : base(message) { }
  }

  public static class ClientExecutable
  {
    /// <summary>True when hg runs on this machine.</summary>
    public static bool CouldLocateClient
    {
      get
      {
        try { return Run(null, null, "version", "-q") != null; }
        catch (Exception) { return false; }
      }
    }

    /// <summary>The version hg reports, e.g. 6.3.2.</summary>
    public static Version CurrentVersion
    {
      get
      {
        string text = Run(null, null, "version", "-q");
        int open = text.IndexOf("version ", StringComparison.Ordinal);
        string number = new string(text.Substring(open + 8).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()).TrimEnd('.');
        return new Version(number.Contains(".") ? number : number + ".0");
      }
    }

    internal static string Run(string directory, string input, params string[] arguments)
    {
      var info = new ProcessStartInfo("hg", string.Join(" ", arguments.Select(Quote)))
      {
        WorkingDirectory = directory ?? Environment.CurrentDirectory,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        RedirectStandardInput = true,
        CreateNoWindow = true,
        StandardOutputEncoding = CommandDefaults.DefaultEncoding ?? Encoding.UTF8
      };
      info.EnvironmentVariables["HGPLAIN"] = "1";
      if (CommandDefaults.DefaultLanguage != null)
        info.EnvironmentVariables["LANG"] = CommandDefaults.DefaultLanguage;
      using (var process = Process.Start(info))
      {
        if (input != null)
          process.StandardInput.Write(input);
        process.StandardInput.Close();
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
          throw new MercurialExecutionException((error.Result + output).Trim());
        return output;
      }
    }

    // Mono splits the command line by shell rules: single quotes and backslashes (the log template) stay only inside double quotes.
    private static string Quote(string argument)
    {
      return argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '"', '\t', '\'', '\\' }) < 0 ? argument : "\"" + argument.Replace("\"", "\\\"") + "\"";
    }
  }

  public enum FileState
  {
    Modified,
    Added,
    Removed,
    Clean,
    Missing,
    Unknown,
    Ignored
  }

  public class FileStatus
  {
    internal FileStatus(FileState state, string path) { State = state; Path = path; }
    public FileState State { get; private set; }
    public string Path { get; private set; }
  }

  public enum ChangesetPathActionType
  {
    Add,
    Modify,
    Remove
  }

  public class ChangesetPathAction
  {
    public string Path { get; internal set; }
    public string Source { get; internal set; }
    public ChangesetPathActionType Action { get; internal set; }
  }

  public class Changeset
  {
    public string Hash { get; internal set; }
    public RevSpec Revision { get { return new RevSpec(Hash); } }
    public string CommitMessage { get; internal set; }
    public DateTime Timestamp { get; internal set; }
    public string AuthorName { get; internal set; }
    public List<ChangesetPathAction> PathActions { get; internal set; }
  }

  public class Repository : IDisposable
  {
    /// <summary>node, author, unix time, files added, removed, copies, message; records end with NUL.</summary>
    private const string LogTemplate = "{node}\\n{author|person}\\n{date|hgdate}\\n{join(file_adds,'\\x01')}\\n{join(file_dels,'\\x01')}\\n{join(file_mods,'\\x01')}\\n{join(file_copies,'\\x01')}\\n{desc}\\0";

    public Repository(string path)
    {
      Directory.CreateDirectory(path);
      Path = path;
    }

    public string Path { get; private set; }

    private string Hg(params string[] arguments) { return ClientExecutable.Run(Path, null, arguments); }

    public void Init() { Hg("init"); }

    public void Clone(string source, CloneCommand command) { Clone(command.WithSource(source)); }

    public void Clone(CloneCommand command)
    {
      var arguments = command.CommandLine().ToList();
      if (command.NoUpdate) arguments.Add("-U");
      arguments.AddRange(new[] { command.Source, "." });
      Hg(arguments.ToArray());
    }

    public void Pull() { Pull(new PullCommand()); }
    public void Pull(PullCommand command) { Hg(command.CommandLine()); }

    public IEnumerable<Changeset> Heads() { return ReadLog("heads", "--template", LogTemplate); }

    public void Update() { Update(new UpdateCommand()); }
    public void Update(UpdateCommand command) { Hg(command.CommandLine()); }

    public void Revert(RevertCommand command)
    {
      var arguments = command.CommandLine().ToList();
      if (!command.Named) arguments.Add("--all");
      Hg(arguments.ToArray());
    }

    public IEnumerable<FileStatus> Status(StatusCommand command)
    {
      var states = new Dictionary<char, FileState> { { 'M', FileState.Modified }, { 'A', FileState.Added }, { 'R', FileState.Removed }, { 'C', FileState.Clean }, { '!', FileState.Missing }, { '?', FileState.Unknown }, { 'I', FileState.Ignored } };
      return Hg(command.CommandLine()).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
        .Where(line => line.Length > 2 && states.ContainsKey(line[0]))
        .Select(line => new FileStatus(states[line[0]], line.Substring(2)))
        .ToList();
    }

    /// <summary>The changesets the default remote has that this repository lacks (none when the remote is this one or absent).</summary>
    public IEnumerable<Changeset> Incoming()
    {
      try
      {
        return ReadLog("incoming", "-q", "--template", LogTemplate);
      }
      catch (MercurialExecutionException)
      {
        return Enumerable.Empty<Changeset>();
      }
    }

    public Changeset Tip() { return ReadLog("log", "-r", "tip", "--template", LogTemplate).First(); }

    public void Rename(RenameCommand command) { Hg(command.CommandLine().Concat(command.Paths).ToArray()); }

    public void Commit(string message, CommitCommand command)
    {
      ClientExecutable.Run(Path, message, command.CommandLine().Concat(new[] { "-l", "-" }).ToArray());
    }

    public void Push() { Hg("push"); }

    public void Execute<T>(MercurialCommandBase<T> command) where T : MercurialCommandBase<T> { Hg(command.CommandLine()); }

    public IEnumerable<Changeset> Log(LogCommand command)
    {
      return ReadLog(command.CommandLine().Concat(new[] { "--template", LogTemplate }).ToArray());
    }

    public RevSpec Identify(IdentifyCommand command)
    {
      return new RevSpec(Hg(command.CommandLine().Concat(new[] { "-i" }).ToArray()).Trim());
    }

    public void Archive(ArchiveCommand command) { Hg(command.CommandLine().Concat(new[] { command.Destination }).ToArray()); }

    public void Cat(CatCommand command) { Hg(command.CommandLine().Concat(new[] { command.File }).ToArray()); }

    public void Dispose() { }

    private List<Changeset> ReadLog(params string[] arguments)
    {
      var result = new List<Changeset>();
      foreach (string record in Hg(arguments).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] parts = record.TrimStart('\n').Split(new[] { '\n' }, 8);
        if (parts.Length < 8)
          continue;
        string[] date = parts[2].Split(' ');
        var copies = Split(parts[6]).Select(c => c.Split(new[] { " (" }, 2, StringSplitOptions.None)).Where(c => c.Length == 2).ToDictionary(c => c[0], c => c[1].TrimEnd(')'));
        var actions = new List<ChangesetPathAction>();
        actions.AddRange(Split(parts[3]).Select(p => new ChangesetPathAction { Path = p, Action = ChangesetPathActionType.Add, Source = copies.ContainsKey(p) ? copies[p] : null }));
        actions.AddRange(Split(parts[5]).Select(p => new ChangesetPathAction { Path = p, Action = ChangesetPathActionType.Modify }));
        actions.AddRange(Split(parts[4]).Select(p => new ChangesetPathAction { Path = p, Action = ChangesetPathActionType.Remove }));
        result.Add(new Changeset
        {
          Hash = parts[0],
          AuthorName = parts[1],
          Timestamp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(date[0], CultureInfo.InvariantCulture)).LocalDateTime,
          PathActions = actions,
          CommitMessage = parts[7]
        });
      }
      return result;
    }

    private static IEnumerable<string> Split(string list)
    {
      return list.Split(new[] { '\x01' }, StringSplitOptions.RemoveEmptyEntries);
    }
  }
}
