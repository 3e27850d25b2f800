// Stand-in for NGit's revision walk, tree walk and diff: commits, trees and changes read through git log, ls-tree and diff-tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NGit.Treewalk;

namespace NGit.Revwalk
{
  public class RevTree : ObjectId
  {
    public RevTree(string name) : base(name) { }
  }

  public class RevCommit : ObjectId
  {
    private readonly string message;
    private readonly PersonIdent author;

    internal RevCommit(string id, string tree, string message, PersonIdent author) : base(id)
    {
      Tree = new RevTree(tree);
      this.message = message;
      this.author = author;
    }

    public RevTree Tree { get; private set; }
    public ObjectId Id { get { return this; } }
    public string GetFullMessage() { return message; }
    public PersonIdent GetAuthorIdent() { return author; }

    /// <summary>Reads commits written with the format <see cref="Format"/>, each ended by a NUL.</summary>
    internal static List<RevCommit> Parse(string output)
    {
      var result = new List<RevCommit>();
      foreach (string record in output.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] parts = record.TrimStart('\n').Split(new[] { '\n' }, 6);
        if (parts.Length < 5)
          continue;
        var when = DateTimeOffset.FromUnixTimeSeconds(long.Parse(parts[3], CultureInfo.InvariantCulture)).UtcDateTime;
        string zone = parts[4];
        int offset = (zone[0] == '-' ? -1 : 1) * (int.Parse(zone.Substring(1, 2), CultureInfo.InvariantCulture) * 60 + int.Parse(zone.Substring(3, 2), CultureInfo.InvariantCulture));
        result.Add(new RevCommit(parts[0], parts[1], parts.Length > 5 ? parts[5] : string.Empty, new PersonIdent(parts[2], when, offset)));
      }
      return result;
    }

    /// <summary>id, tree, author, time, zone, message.</summary>
    internal const string Format = "--format=%H%n%T%n%an%n%at%n%ad%n%B%x00";
    internal const string DateFormat = "--date=format:%z";
  }

  public class RevWalk : IDisposable
  {
    private readonly Repository repository;
    public RevWalk(Repository repository) { this.repository = repository; }
    public RevWalk(ObjectReader reader) { repository = reader.Repository; }

    public RevCommit ParseCommit(AnyObjectId id)
    {
      return RevCommit.Parse(GitCommandLine.Run(repository.WorkTree, "log", "-1", RevCommit.Format, RevCommit.DateFormat, id.Name)).First();
    }

    public RevTree ParseTree(AnyObjectId id)
    {
      return new RevTree(GitCommandLine.Run(repository.WorkTree, "rev-parse", id.Name + "^{tree}").Trim());
    }

    public void Dispose() { }

    public void Release() { }
  }
}

namespace NGit.Treewalk
{
  public abstract class AbstractTreeIterator
  {
    internal abstract string TreeId { get; }
  }

  public class CanonicalTreeParser : AbstractTreeIterator
  {
    private string treeId;
    public void Reset(ObjectReader reader, AnyObjectId id) { treeId = id.Name; }
    internal override string TreeId { get { return treeId; } }
  }

  public class EmptyTreeIterator : AbstractTreeIterator
  {
    internal override string TreeId { get { return Constants.EmptyTreeId; } }
  }

  /// <summary>Walks a tree's entries, folders before what they hold, as git ls-tree -r -t lists them.</summary>
  public class TreeWalk
  {
    private readonly Repository repository;
    private List<string[]> entries = new List<string[]>();
    private int index = -1;

    public TreeWalk(Repository repository) { this.repository = repository; }

    public ObjectReader ObjectReader { get { return repository.NewObjectReader(); } }

    public void Reset(AnyObjectId tree)
    {
      entries = List(repository, tree.Name, null, true);
      index = -1;
    }

    public bool Next() { return ++index < entries.Count; }

    public void Release() { }

    public string PathString { get { return entries[index][3]; } }

    public bool IsSubtree { get { return entries[index][1] == "tree"; } }

    /// <summary>The list already holds each folder's entries after it.</summary>
    public void EnterSubtree() { }

    public FileMode GetFileMode(int treeIndex) { return FileMode.FromBits(entries[index][0]); }

    public ObjectId GetObjectId(int treeIndex) { return new ObjectId(entries[index][2]); }

    public void GetObjectId(MutableObjectId id, int treeIndex) { id.Name = entries[index][2]; }

    /// <summary>A walk standing on the path in the tree, or null when the tree has no such path.</summary>
    public static TreeWalk ForPath(Repository repository, string path, AnyObjectId tree)
    {
      var walk = new TreeWalk(repository) { entries = List(repository, tree.Name, path, false) };
      walk.entries = walk.entries.Where(e => e[3] == path).ToList();
      return walk.Next() ? walk : null;
    }

    private static List<string[]> List(Repository repository, string tree, string path, bool recursive)
    {
      var arguments = new List<string> { "ls-tree", "-z" };
      if (recursive)
        arguments.AddRange(new[] { "-r", "-t" });
      arguments.Add(tree);
      if (path != null)
        arguments.AddRange(new[] { "--", path });
      var result = new List<string[]>();
      foreach (string line in GitCommandLine.Run(repository.WorkTree, arguments.ToArray()).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int tab = line.IndexOf('\t');
        string[] head = line.Substring(0, tab).Split(' ');
        result.Add(new[] { head[0], head[1], head[2], line.Substring(tab + 1) });
      }
      return result;
    }
  }
}

namespace NGit.Diff
{
  public class DiffEntry
  {
    public enum ChangeType
    {
      ADD,
      MODIFY,
      DELETE,
      RENAME,
      COPY
    }

    private readonly ChangeType changeType;
    private readonly string oldPath;
    private readonly string newPath;

    internal DiffEntry(ChangeType changeType, string oldPath, string newPath)
    {
      this.changeType = changeType;
      this.oldPath = oldPath;
      this.newPath = newPath;
    }

    public const string DEV_NULL = "/dev/null";

    public ChangeType GetChangeType() { return changeType; }
    public string GetOldPath() { return oldPath; }
    public string GetNewPath() { return newPath; }

    /// <summary>The changes between two trees as git diff-tree finds them (renames included).</summary>
    internal static IList<DiffEntry> Compare(Repository repository, string oldTree, string newTree)
    {
      string output = GitCommandLine.Run(repository.WorkTree, "diff-tree", "-r", "-z", "-M", "--name-status", oldTree, newTree);
      string[] fields = output.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
      var result = new List<DiffEntry>();
      for (int i = 0; i < fields.Length; i++)
      {
        char status = fields[i][0];
        switch (status)
        {
          case 'A': result.Add(new DiffEntry(ChangeType.ADD, DEV_NULL, fields[++i])); break;
          case 'D': { string path = fields[++i]; result.Add(new DiffEntry(ChangeType.DELETE, path, DEV_NULL)); break; }
          case 'R': { string from = fields[++i]; result.Add(new DiffEntry(ChangeType.RENAME, from, fields[++i])); break; }
          case 'C': { string from = fields[++i]; result.Add(new DiffEntry(ChangeType.COPY, from, fields[++i])); break; }
          default: { string path = fields[++i]; result.Add(new DiffEntry(ChangeType.MODIFY, path, path)); break; }
        }
      }
      return result;
    }
  }

  /// <summary>git diff-tree -M has found the renames already, so the changes pass through.</summary>
  public class RenameDetector
  {
    private readonly List<DiffEntry> entries = new List<DiffEntry>();
    public RenameDetector(Repository repository) { }
    public void AddAll(IEnumerable<DiffEntry> diff) { entries.AddRange(diff); }
    public IList<DiffEntry> Compute() { return entries.ToList(); }
  }
}
