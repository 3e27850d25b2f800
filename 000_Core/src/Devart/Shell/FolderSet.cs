using System;

namespace Devart.Shell
{
  /// <summary>
  /// The folders that find in files searches: a list of folders separated by semicolons, which
  /// the user may save under a name.
  /// </summary>
  public class FolderSet
  {
    private readonly string name;
    private string folders;

    public FolderSet(string name, string folders)
    {
      this.name = name;
      this.folders = folders ?? string.Empty;
    }

    /// <summary>The name the set was saved under; null or empty for an unnamed set.</summary>
    public string Name
    {
      get { return name; }
    }

    /// <summary>The folders, separated by semicolons.</summary>
    public string Folders
    {
      get { return folders; }
      set { folders = value ?? string.Empty; }
    }

    public bool IsNamed
    {
      get { return !string.IsNullOrEmpty(name); }
    }

    public string[] GetFolders()
    {
      return folders.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public override bool Equals(object obj)
    {
      FolderSet other = obj as FolderSet;
      return other != null && string.Equals(name ?? string.Empty, other.name ?? string.Empty, StringComparison.Ordinal)
        && string.Equals(folders, other.folders, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
      return StringComparer.OrdinalIgnoreCase.GetHashCode(folders) ^ (name ?? string.Empty).GetHashCode();
    }

    /// <summary>The name of a named set, else its folders.</summary>
    public override string ToString()
    {
      return IsNamed ? name : folders;
    }
  }
}
