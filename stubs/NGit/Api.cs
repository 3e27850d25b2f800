// Stand-in for NGit.Api: the porcelain commands that the Git client calls, each run as the git command of the same name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NGit.Diff;
using NGit.Dircache;
using NGit.Merge;
using NGit.Revwalk;
using NGit.Transport;
using NGit.Treewalk;
using Sharpen;

namespace NGit.Api.Errors
{
  public class GitAPIException : Exception
  {
    public GitAPIException(string message) : base(message) { }
  }

  public class JGitInternalException : Exception
  {
    public JGitInternalException(string message) : base(message) { }
  }
}

namespace NGit.Api
{
  public class Git
  {
    private readonly Repository repository;

    public Git(Repository repository) { this.repository = repository; }

    public static Git Wrap(Repository repository) { return new Git(repository); }
    public static InitCommand Init() { return new InitCommand(); }
    public static CloneCommand CloneRepository() { return new CloneCommand(); }

    public Repository GetRepository() { return repository; }
    public LsRemoteCommand LsRemote() { return new LsRemoteCommand(repository); }
    public ListBranchCommand BranchList() { return new ListBranchCommand(repository); }
    public CheckoutCommand Checkout() { return new CheckoutCommand(repository); }
    public StatusCommand Status() { return new StatusCommand(repository); }
    public FetchCommand Fetch() { return new FetchCommand(repository); }
    public MergeCommand Merge() { return new MergeCommand(repository); }
    public ResetCommand Reset() { return new ResetCommand(repository); }
    public AddCommand Add() { return new AddCommand(repository); }
    public CommitCommand Commit() { return new CommitCommand(repository); }
    public PushCommand Push() { return new PushCommand(repository); }
    public LogCommand Log() { return new LogCommand(repository); }
    public DiffCommand Diff() { return new DiffCommand(repository); }
  }

  public class InitCommand
  {
    private string directory;
    public InitCommand SetDirectory(FilePath directory) { this.directory = directory.GetAbsolutePath(); return this; }
    public Git Call()
    {
      Directory.CreateDirectory(directory);
      GitCommandLine.Run(directory, "init", "-q");
      return new Git(new Repository(directory));
    }
  }

  public class CloneCommand : TransportCommand<CloneCommand, Git>
  {
    private string uri;
    private string directory;
    public CloneCommand() : base(null) { }
    public CloneCommand SetURI(string uri) { this.uri = uri; return this; }
    public CloneCommand SetDirectory(FilePath directory) { this.directory = directory.GetAbsolutePath(); return this; }
    public override Git Call()
    {
      Directory.CreateDirectory(directory);
      GitCommandLine.Run(directory, "clone", "-q", uri, ".");
      return new Git(new Repository(directory));
    }
  }

  public class LsRemoteCommand : TransportCommand<LsRemoteCommand, ICollection<Ref>>
  {
    private string remote = "origin";
    private bool heads;
    private bool tags;
    internal LsRemoteCommand(Repository repository) : base(repository) { }
    public LsRemoteCommand SetRemote(string remote) { this.remote = remote; return this; }
    public LsRemoteCommand SetHeads(bool heads) { this.heads = heads; return this; }
    public LsRemoteCommand SetTags(bool tags) { this.tags = tags; return this; }
    public override ICollection<Ref> Call()
    {
      var arguments = new List<string> { "ls-remote" };
      if (heads) arguments.Add("--heads");
      if (tags) arguments.Add("--tags");
      arguments.Add(remote);
      return Refs.Parse(GitCommandLine.Run(GetRepository().WorkTree, arguments.ToArray()));
    }
  }

  internal static class Refs
  {
    /// <summary>Reads "id TAB name" lines.</summary>
    public static List<Ref> Parse(string output)
    {
      return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(line => line.Split('\t'))
        .Where(parts => parts.Length == 2)
        .Select(parts => new Ref(parts[1], new ObjectId(parts[0])))
        .ToList();
    }
  }

  public class ListBranchCommand
  {
    private readonly Repository repository;
    internal ListBranchCommand(Repository repository) { this.repository = repository; }
    public IList<Ref> Call()
    {
      return Refs.Parse(GitCommandLine.Run(repository.WorkTree, "for-each-ref", "--format=%(objectname)%09%(refname)", "refs/heads"));
    }
  }

  public class CreateBranchCommand
  {
    public enum SetupUpstreamMode
    {
      TRACK,
      NOTRACK,
      SET_UPSTREAM
    }
  }

  public class CheckoutCommand
  {
    private readonly Repository repository;
    private readonly List<string> paths = new List<string>();
    private string name;
    private string startPoint;
    private bool createBranch;
    private bool force;
    private CreateBranchCommand.SetupUpstreamMode? upstreamMode;
    internal CheckoutCommand(Repository repository) { this.repository = repository; }
    public CheckoutCommand SetName(string name) { this.name = name; return this; }
    public CheckoutCommand SetStartPoint(string startPoint) { this.startPoint = startPoint; return this; }
    public CheckoutCommand SetCreateBranch(bool createBranch) { this.createBranch = createBranch; return this; }
    public CheckoutCommand SetForce(bool force) { this.force = force; return this; }
    public CheckoutCommand SetUpstreamMode(CreateBranchCommand.SetupUpstreamMode mode) { upstreamMode = mode; return this; }
    public CheckoutCommand AddPath(string path) { paths.Add(path); return this; }
    public Ref Call()
    {
      var arguments = new List<string> { "checkout", "-q" };
      if (force) arguments.Add("-f");
      if (paths.Count > 0)
      {
        arguments.Add(startPoint ?? "HEAD");
        arguments.Add("--");
        arguments.AddRange(paths);
      }
      else
      {
        if (createBranch) arguments.Add("-b");
        if (createBranch && upstreamMode == CreateBranchCommand.SetupUpstreamMode.TRACK) arguments.Add("--track");
        arguments.Add(name);
        if (createBranch && startPoint != null) arguments.Add(startPoint);
      }
      GitCommandLine.Run(repository.WorkTree, arguments.ToArray());
      return name == null ? null : new Ref(Constants.R_HEADS + name, repository.Resolve("HEAD"));
    }
  }

  /// <summary>
  /// Call returns git's porcelain status text as one string in this stub, unlike NGit, whose
  /// StatusCommand returns a Status object with sets of added, changed and untracked paths.
  /// </summary>
  public class StatusCommand
  {
    private readonly Repository repository;
    internal StatusCommand(Repository repository) { this.repository = repository; }
    /// <summary>The working tree's changes in git's porcelain form.</summary>
    public string Call() { return GitCommandLine.Run(repository.WorkTree, "status", "--porcelain"); }
  }

  public class FetchCommand : TransportCommand<FetchCommand, FetchResult>
  {
    internal FetchCommand(Repository repository) : base(repository) { }
    /// <summary>Fetches from the branch's remote (none configured: nothing to fetch) and answers the refs it advertises.</summary>
    public override FetchResult Call()
    {
      // With no remote configured for the current branch, this stub lists the local branch heads
      // and fetches nothing, while NGit's FetchCommand defaults to the remote named origin.
      string remote = GetRepository().GetConfig().GetString("branch", GetRepository().GetBranch(), "remote");
      if (string.IsNullOrEmpty(remote))
        return new FetchResult(Refs.Parse(GitCommandLine.Run(GetRepository().WorkTree, "for-each-ref", "--format=%(objectname)%09%(refname)", "refs/heads")));
      GitCommandLine.Run(GetRepository().WorkTree, "fetch", "-q", remote);
      return new FetchResult(Refs.Parse(GitCommandLine.Run(GetRepository().WorkTree, "ls-remote", remote)));
    }
  }

  public class MergeCommand
  {
    private readonly Repository repository;
    private readonly List<string> commits = new List<string>();
    private MergeStrategy strategy;
    internal MergeCommand(Repository repository) { this.repository = repository; }
    public MergeCommand SetStrategy(MergeStrategy strategy) { this.strategy = strategy; return this; }
    public MergeCommand Include(AnyObjectId commit) { commits.Add(commit.Name); return this; }
    /// <summary>
    /// This stub returns git's merge output as text; NGit returns a MergeResult that carries the
    /// merge status and any conflicts.
    /// </summary>
    public string Call()
    {
      var arguments = new List<string> { "merge", "-q", "--no-edit" };
      if (strategy != null && strategy.Option != null)
        arguments.AddRange(new[] { "-X", strategy.Option });
      arguments.AddRange(commits);
      return GitCommandLine.Run(repository.WorkTree, arguments.ToArray());
    }
  }

  public class ResetCommand
  {
    public enum ResetType
    {
      SOFT,
      MIXED,
      HARD
    }

    private readonly Repository repository;
    private readonly List<string> paths = new List<string>();
    private string reference = "HEAD";
    private ResetType? mode;
    internal ResetCommand(Repository repository) { this.repository = repository; }
    public ResetCommand SetRef(string reference) { this.reference = reference; return this; }
    public ResetCommand SetMode(ResetType mode) { this.mode = mode; return this; }
    public ResetCommand AddPath(string path) { paths.Add(path); return this; }
    public Ref Call()
    {
      var arguments = new List<string> { "reset", "-q" };
      if (paths.Count == 0 && mode != null)
        arguments.Add("--" + mode.Value.ToString().ToLowerInvariant());
      arguments.Add(reference);
      if (paths.Count > 0)
      {
        arguments.Add("--");
        arguments.AddRange(paths);
      }
      GitCommandLine.Run(repository.WorkTree, arguments.ToArray());
      return new Ref(reference, repository.Resolve("HEAD"));
    }
  }

  public class AddCommand
  {
    private readonly Repository repository;
    private readonly List<string> patterns = new List<string>();
    internal AddCommand(Repository repository) { this.repository = repository; }
    public AddCommand AddFilepattern(string pattern) { patterns.Add(pattern); return this; }
    /// <summary>
    /// The DirCache returned here is a new empty object, not the index as updated by the add, which
    /// is what NGit returns.
    /// </summary>
    public DirCache Call()
    {
      GitCommandLine.Run(repository.WorkTree, new[] { "add", "--" }.Concat(patterns).ToArray());
      return new DirCache();
    }
  }

  public class CommitCommand
  {
    private readonly Repository repository;
    private string message;
    private bool all;
    private string author;
    private string committer;
    internal CommitCommand(Repository repository) { this.repository = repository; }
    public CommitCommand SetMessage(string message) { this.message = message; return this; }
    public CommitCommand SetAll(bool all) { this.all = all; return this; }
    public CommitCommand SetAuthor(string name, string email) { author = name + " <" + email + ">"; return this; }
    public CommitCommand SetCommitter(string name, string email) { committer = name + " <" + email + ">"; return this; }
    /// <summary>Commits with the message read from standard input; the committer is given as the commit's own identity.</summary>
    public RevCommit Call()
    {
      var arguments = new List<string>();
      if (committer != null)
      {
        int open = committer.IndexOf(" <", StringComparison.Ordinal);
        arguments.AddRange(new[] { "-c", "user.name=" + committer.Substring(0, open), "-c", "user.email=" + committer.Substring(open + 2).TrimEnd('>') });
      }
      arguments.AddRange(new[] { "commit", "-q", "-F", "-" });
      if (all) arguments.Add("-a");
      if (author != null) arguments.Add("--author=" + author);
      GitCommandLine.RunWithInput(repository.WorkTree, message ?? string.Empty, arguments.ToArray());
      return new RevWalk(repository).ParseCommit(repository.Resolve("HEAD"));
    }
  }

  public class PushCommand : TransportCommand<PushCommand, IEnumerable<PushResult>>
  {
    private string remote;
    private bool force;
    private bool all;
    internal PushCommand(Repository repository) : base(repository) { }
    public PushCommand SetRemote(string remote) { this.remote = remote; return this; }
    public PushCommand SetForce(bool force) { this.force = force; return this; }
    public PushCommand SetPushAll() { all = true; return this; }
    /// <summary>Pushes to the branch's remote; with no remote configured there is nowhere to push, and nothing is pushed.</summary>
    public override IEnumerable<PushResult> Call()
    {
      // When no remote is set and the branch has none configured, this stub pushes nothing and
      // returns an empty sequence; NGit's PushCommand falls back to origin.
      string target = remote ?? GetRepository().GetConfig().GetString("branch", GetRepository().GetBranch(), "remote");
      if (string.IsNullOrEmpty(target))
        return new PushResult[0];
      var arguments = new List<string> { "push", "-q", "--porcelain" };
      if (force) arguments.Add("-f");
      if (all) arguments.Add("--all");
      arguments.Add(target);
      return new[] { PushResult.Parse(GitCommandLine.Run(GetRepository().WorkTree, arguments.ToArray())) };
    }
  }

  public class LogCommand
  {
    private readonly Repository repository;
    private readonly List<string> starts = new List<string>();
    internal LogCommand(Repository repository) { this.repository = repository; }
    public LogCommand Add(AnyObjectId start) { starts.Add(start.Name); return this; }
    /// <summary>The commits reachable from the starts (HEAD when none), newest first.</summary>
    public IEnumerable<RevCommit> Call()
    {
      var arguments = new List<string> { "log", RevCommit.Format, RevCommit.DateFormat };
      arguments.AddRange(starts.Count > 0 ? starts : new List<string> { "HEAD" });
      return RevCommit.Parse(GitCommandLine.Run(repository.WorkTree, arguments.ToArray()));
    }
  }

  public class DiffCommand
  {
    private readonly Repository repository;
    private AbstractTreeIterator oldTree;
    private AbstractTreeIterator newTree;
    internal DiffCommand(Repository repository) { this.repository = repository; }
    public DiffCommand SetOldTree(AbstractTreeIterator tree) { oldTree = tree; return this; }
    public DiffCommand SetNewTree(AbstractTreeIterator tree) { newTree = tree; return this; }
    /// <summary>
    /// Both trees must be set here, or the call throws; NGit compares against the index and the
    /// working tree when they are left unset.
    /// </summary>
    public IList<DiffEntry> Call() { return DiffEntry.Compare(repository, oldTree.TreeId, newTree.TreeId); }
  }

  /// <summary>A command that talks to a remote: it takes the credentials and the transport settings.</summary>
  public abstract class TransportCommand<C, T> where C : TransportCommand<C, T>
  {
    private readonly Repository repository;
    protected TransportCommand(Repository repository) { this.repository = repository; }
    public Repository GetRepository() { return repository; }
    /// <summary>
    /// The credentials and transport callback are only stored; none of the git runs in this stub
    /// receives them, while NGit uses them to authenticate and configure each connection.
    /// </summary>
    internal CredentialsProvider CredentialsProvider { get; private set; }
    internal TransportConfigCallback TransportConfigCallback { get; private set; }
    public C SetCredentialsProvider(CredentialsProvider provider) { CredentialsProvider = provider; return (C)this; }
    public C SetTransportConfigCallback(TransportConfigCallback callback) { TransportConfigCallback = callback; return (C)this; }
    public abstract T Call();
  }
}
