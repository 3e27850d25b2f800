// Stand-in for NGit's core types (Repository, its config, object ids, refs, people, file modes, object reading), done over the git command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Sharpen;

namespace NGit
{
  public class GitException : Exception
  {
    public GitException(string message) : base(message) { }
  }

  public static class Constants
  {
    public const string R_HEADS = "refs/heads/";
    public const string HEAD = "HEAD";
    /// <summary>The id of git's empty tree.</summary>
    internal const string EmptyTreeId = "4b825dc642cb6eb9a060e54bf8d69288fbee4904";
  }

  public static class ConfigConstants
  {
    public const string CONFIG_BRANCH_SECTION = "branch";
    public const string CONFIG_REMOTE_SECTION = "remote";
    public const string CONFIG_KEY_MERGE = "merge";
    public const string CONFIG_KEY_REMOTE = "remote";
    public const string CONFIG_KEY_URL = "url";
  }

  /// <summary>An object's id: its hex name.</summary>
  public class AnyObjectId
  {
    public AnyObjectId(string name) { Name = name; }
    public string Name { get; internal set; }
    public override string ToString() { return Name; }
  }

  public class ObjectId : AnyObjectId
  {
    public ObjectId(string name) : base(name) { }
  }

  public class MutableObjectId : AnyObjectId
  {
    public MutableObjectId() : base(null) { }
  }

  public class Ref
  {
    private readonly string name;
    private readonly ObjectId objectId;
    public Ref(string name, ObjectId objectId) { this.name = name; this.objectId = objectId; }
    public string GetName() { return name; }
    public ObjectId GetObjectId() { return objectId; }
  }

  public class PersonIdent
  {
    private readonly string name;
    private readonly DateTime when;
    private readonly int timeZoneOffset;
    public PersonIdent(string name, DateTime when, int timeZoneOffset) { this.name = name; this.when = when; this.timeZoneOffset = timeZoneOffset; }
    public string GetName() { return name; }
    /// <summary>The time in UTC.</summary>
    public DateTime GetWhen() { return when; }
    /// <summary>The author's offset from UTC in minutes.</summary>
    public int GetTimeZoneOffset() { return timeZoneOffset; }
  }

  public sealed class FileMode
  {
    public static readonly FileMode TREE = new FileMode("040000");
    public static readonly FileMode REGULAR_FILE = new FileMode("100644");
    public static readonly FileMode EXECUTABLE_FILE = new FileMode("100755");
    public static readonly FileMode SYMLINK = new FileMode("120000");
    public static readonly FileMode GITLINK = new FileMode("160000");
    private readonly string bits;
    private FileMode(string bits) { this.bits = bits; }
    internal static FileMode FromBits(string bits)
    {
      foreach (var mode in new[] { TREE, REGULAR_FILE, EXECUTABLE_FILE, SYMLINK, GITLINK })
        if (mode.bits == bits)
          return mode;
      return REGULAR_FILE;
    }
  }

  public class ObjectLoader
  {
    private readonly byte[] bytes;
    internal ObjectLoader(byte[] bytes) { this.bytes = bytes; }
    public byte[] GetBytes() { return bytes; }
  }

  public class ObjectReader
  {
    internal ObjectReader(Repository repository) { Repository = repository; }
    internal Repository Repository { get; private set; }
    public ObjectLoader Open(AnyObjectId id) { return Repository.Open(id); }
    public void Release() { }
  }

  /// <summary>A repository: its work tree and the .git folder git finds from there.</summary>
  public class Repository
  {
    internal Repository(string workTree)
    {
      WorkTree = workTree;
    }

    internal string WorkTree { get; private set; }

    public FilePath Directory
    {
      get { return new FilePath(Path.Combine(WorkTree, GitCommandLine.Run(WorkTree, "rev-parse", "--git-dir").Trim())); }
    }

    public StoredConfig GetConfig() { return new StoredConfig(this); }

    public string GetBranch()
    {
      return GitCommandLine.Run(WorkTree, "symbolic-ref", "--short", "HEAD").Trim();
    }

    /// <summary>The id the revision names, or null when it names nothing.</summary>
    public ObjectId Resolve(string revision)
    {
      string output;
      return GitCommandLine.TryRun(WorkTree, out output, "rev-parse", "--verify", "-q", revision) ? new ObjectId(output.Trim()) : null;
    }

    public ObjectReader NewObjectReader() { return new ObjectReader(this); }

    public ObjectLoader Open(AnyObjectId id)
    {
      var info = new System.Diagnostics.ProcessStartInfo("git", "cat-file -p " + id.Name)
      {
        WorkingDirectory = WorkTree,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        CreateNoWindow = true
      };
      using (var process = System.Diagnostics.Process.Start(info))
      using (var memory = new MemoryStream())
      {
        process.StandardOutput.BaseStream.CopyTo(memory);
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
          throw new GitException(error.Trim());
        return new ObjectLoader(memory.ToArray());
      }
    }

    public void Close() { }
  }

  /// <summary>The repository's config file, read and written through git config.</summary>
  public class StoredConfig
  {
    private readonly Repository repository;
    internal StoredConfig(Repository repository) { this.repository = repository; }

    private static string Key(string section, string subsection, string name)
    {
      return subsection == null ? section + "." + name : section + "." + subsection + "." + name;
    }

    public string GetString(string section, string subsection, string name)
    {
      string output;
      return GitCommandLine.TryRun(repository.WorkTree, out output, "config", "--get", Key(section, subsection, name)) ? output.Trim() : null;
    }

    public void SetString(string section, string subsection, string name, string value)
    {
      GitCommandLine.Run(repository.WorkTree, "config", Key(section, subsection, name), value ?? string.Empty);
    }

    public ICollection<string> GetSubsections(string section)
    {
      string output;
      var result = new List<string>();
      if (!GitCommandLine.TryRun(repository.WorkTree, out output, "config", "--name-only", "--get-regexp", "^" + section + "\\."))
        return result;
      foreach (string line in output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int first = line.IndexOf('.'), last = line.LastIndexOf('.');
        if (last > first)
        {
          string subsection = line.Substring(first + 1, last - first - 1);
          if (!result.Contains(subsection))
            result.Add(subsection);
        }
      }
      return result;
    }

    /// <summary>git config writes each value at once, so there is nothing left to save.</summary>
    public void Save() { }
  }
}

namespace NGit.Errors
{
  public class UnsupportedCredentialItem : Exception
  {
    public UnsupportedCredentialItem(string message) : base(message) { }
  }
}

namespace NGit.Util
{
  public class FS
  {
  }
}

namespace NGit.Dircache
{
  /// <summary>The index after an add.</summary>
  public class DirCache
  {
  }
}

namespace NGit.Merge
{
  public sealed class MergeStrategy
  {
    public static readonly MergeStrategy OURS = new MergeStrategy("ours");
    public static readonly MergeStrategy THEIRS = new MergeStrategy("theirs");
    public static readonly MergeStrategy RESOLVE = new MergeStrategy(null);
    private MergeStrategy(string option) { Option = option; }
    internal string Option { get; private set; }
  }
}

namespace NGit.Storage.File
{
  public class FileRepositoryBuilder
  {
    private string gitDir;

    /// <summary>Finds the repository that holds the folder (the folder or one above it).</summary>
    public FileRepositoryBuilder FindGitDir(FilePath directory)
    {
      gitDir = GitCommandLine.Run(directory.GetAbsolutePath(), "rev-parse", "--show-toplevel").Trim();
      return this;
    }

    public FileRepositoryBuilder ReadEnvironment() { return this; }

    public Repository Build()
    {
      if (gitDir == null)
        throw new InvalidOperationException("No repository was found.");
      return new Repository(gitDir);
    }
  }
}

namespace Sharpen
{
  public class FilePath
  {
    private readonly string path;
    public FilePath(string path) { this.path = path; }
    public static explicit operator FilePath(string path) { return new FilePath(path); }
    public string GetAbsolutePath() { return System.IO.Path.GetFullPath(path); }
    public override string ToString() { return path; }
  }

  public class RuntimeException : Exception
  {
    public RuntimeException(string message) : base(message) { }
  }
}

namespace NSch
{
  public class JSchException : Exception
  {
    public JSchException(string message) : base(message) { }
  }

  /// <summary>An SSH session; git runs its own ssh, so the session holds nothing.</summary>
  public class Session
  {
  }

  /// <summary>The SSH identities for git's ssh: a key file added is handed to git through GIT_SSH_COMMAND.</summary>
  public class JSch
  {
    internal readonly List<string> Identities = new List<string>();

    public void AddIdentity(string keyFile, string passphrase)
    {
      Identities.Add(keyFile);
    }
  }
}
