using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The search provider of find and replace in files (look in a folder set): walks the files of
  /// the parameters' current folder set whose names fit the file mask ("*.sql;*.txt", every file
  /// when empty), in subfolders too with IncludeSubFolders, one file at a time as it goes. A file
  /// that is open as a document is searched in its editor (so that a match shows there and
  /// unsaved changes count); any other file is a FileItem that reads it from disk. Folders that
  /// do not exist or cannot be read are passed over.
  /// </summary>
  public class FileSearchProvider : ITextSearchProvider, ITextSearchProviderEx
  {
    private readonly IFindReplaceParameters parameters;
    private IEnumerator<string> files;
    private ITextSearchProvider current;
    private int itemCount;

    public FileSearchProvider(IFindReplaceParameters parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException("parameters");
      this.parameters = parameters;
    }

    /// <summary>How many files the walk has handed out so far; after a whole walk, the files searched.</summary>
    public int ItemCount
    {
      get { return itemCount; }
    }

    /// <summary>The file being searched; the first read starts the walk. Null when no file fits.</summary>
    public ITextSearchProvider SearchTarget
    {
      get
      {
        if (files == null)
        {
          files = GetFiles().GetEnumerator();
          itemCount = 0;
          current = null;
          Move();
        }
        return current;
      }
    }

    /// <summary>Moves on to the next file that fits and returns it; null at the end of the walk.</summary>
    public ITextSearchProvider NextTarget
    {
      get
      {
        if (files == null)
        {
          return null;
        }
        Move();
        return current;
      }
    }

    /// <summary>Starts the walk anew at the next read of SearchTarget (with the parameters as they are then).</summary>
    public void Reset()
    {
      FileItem item = current as FileItem;
      if (item != null)
      {
        item.ReleaseFile();
      }
      if (files != null)
      {
        files.Dispose();
      }
      files = null;
      current = null;
      itemCount = 0;
    }

    /// <summary>
    /// The file found was opened in an editor: the search goes on in the editor's target, and
    /// the walk after it as before.
    /// </summary>
    public bool ChangeTarget(ITextSearchProvider newTarget)
    {
      ITextSearchProvider target = (newTarget != null) ? (newTarget.SearchTarget ?? newTarget) : null;
      if (files == null || target == null)
      {
        return false;
      }
      current = target;
      return true;
    }

    private void Move()
    {
      current = null;
      while (current == null && files.MoveNext())
      {
        current = GetTarget(files.Current);
      }
      if (current != null)
      {
        itemCount++;
      }
    }

    /// <summary>The editor of the file if it is open as a document; else the file on disk.</summary>
    private static ITextSearchProvider GetTarget(string fileName)
    {
      IDocument document = ServiceManager.Documents.FindDocument(fileName);
      if (document != null && document.Window != null && document.Window.ActiveView != null)
      {
        ITextSearchProvider provider = document.Window.ActiveView.Control as ITextSearchProvider;
        if (provider != null)
        {
          ITextSearchProvider target = provider.SearchTarget;
          if (target is ISearchable)
          {
            return target;
          }
          if (provider is ISearchable)
          {
            return provider;
          }
        }
      }
      return new FileItem(fileName);
    }

    private IEnumerable<string> GetFiles()
    {
      FolderSet folderSet = parameters.CurrentFolderSet;
      if (folderSet == null)
      {
        yield break;
      }
      List<Regex> masks = GetMasks(parameters.FileMask);
      bool subfolders = (parameters.Options & FindReplaceOptions.IncludeSubFolders) != 0;
      HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (string entry in folderSet.GetFolders())
      {
        string folder = Environment.ExpandEnvironmentVariables(entry.Trim());
        if (folder.Length == 0 || !Directory.Exists(folder))
        {
          continue;
        }
        Queue<string> folders = new Queue<string>();
        folders.Enqueue(Path.GetFullPath(folder));
        while (folders.Count > 0)
        {
          string directory = folders.Dequeue();
          if (!seen.Add(directory))
          {
            continue;
          }
          string[] names = GetEntries(directory, false);
          Array.Sort(names, StringComparer.OrdinalIgnoreCase);
          foreach (string fileName in names)
          {
            if (Fits(Path.GetFileName(fileName), masks))
            {
              yield return fileName;
            }
          }
          if (subfolders)
          {
            string[] directories = GetEntries(directory, true);
            Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
            foreach (string subfolder in directories)
            {
              folders.Enqueue(subfolder);
            }
          }
        }
      }
    }

    private static string[] GetEntries(string directory, bool directories)
    {
      try
      {
        return directories ? Directory.GetDirectories(directory) : Directory.GetFiles(directory);
      }
      catch (IOException e)
      {
        Tracer.WriteException(e);
      }
      catch (UnauthorizedAccessException e)
      {
        Tracer.WriteException(e);
      }
      return new string[0];
    }

    /// <summary>The masks of the text, separated by semicolons or commas; none (every file) when empty.</summary>
    private static List<Regex> GetMasks(string fileMask)
    {
      List<Regex> masks = new List<Regex>();
      if (string.IsNullOrEmpty(fileMask))
      {
        return masks;
      }
      foreach (string mask in fileMask.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string trimmed = mask.Trim();
        if (trimmed.Length == 0 || trimmed == "*" || trimmed == "*.*")
        {
          return new List<Regex>();
        }
        masks.Add(new Regex(MiscUtils.GetRegexpPattern(trimmed, true, false, true), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
      }
      return masks;
    }

    private static bool Fits(string name, List<Regex> masks)
    {
      if (masks.Count == 0)
      {
        return true;
      }
      foreach (Regex mask in masks)
      {
        if (mask.IsMatch(name))
        {
          return true;
        }
      }
      return false;
    }
  }
}
