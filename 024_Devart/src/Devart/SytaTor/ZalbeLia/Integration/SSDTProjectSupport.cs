/*
 * Tracks the projects of one project-kind GUID in a Visual Studio solution, wraps each one in a
 * cached SSDTProject keyed by its full path without regard to case, and parses those projects in
 * the background. Solution events queue matching projects on a lazily created parser operation,
 * whose worker empties the queue and calls Parse for each project. BeginUpdate and EndUpdate hold
 * back the parser start while a whole solution is queued, so one run follows the batch. Observed
 * project files are registered with the file-change service, and rename, delete and change notices
 * reset or reparse the cached project that owns the file.
 */
namespace Devart.SytaTor.ZalbeLia.Integration {
  using System;
  using System.Collections.Generic;

  using Devart.Shell;
  using Devart.Shell.Common;
  using Devart.Shell.Common.AsyncOperation;
  using Devart.SytaTor.Integration;
  using Devart.SytaTor.Integration.Interfaces;
  using Devart.Shell.Studio;
  using System.IO;

  using DTE = EnvDTE80.DTE2;
  using ProjectItem = EnvDTE.ProjectItem;
  using Solution = EnvDTE.Solution;
  using SolutionEvents = EnvDTE.SolutionEvents;
  using Project = EnvDTE.Project;
  using EnvDTE;

  public class SSDTProjectSupport : ISSDTProjectSupport {
    /// <summary>
    /// Projects whose Kind parses to a different GUID get null from the indexer and are skipped
    /// when added.
    /// </summary>
    static readonly Guid SSDTProjectKind = new Guid("00d1a9c2-b5f0-4af3-8072-f6c62b433612");

    class SSDTProjectParser : AsyncOperation {
      public SSDTProjectParser(SSDTProjectSupport support)
        : base(null) {
        this.support = support;
        this.Queue = new Queue<Project>();
      }

      SSDTProjectSupport support;
      public Queue<Project> Queue { get; private set; }

      protected override void DoWork() {
        // The queue is locked for each take only, so projects enqueued meanwhile are parsed in
        // this same run.
        while (true) {
          Project next;
          lock (this.Queue) {
            if (this.Queue.Count == 0)
              break;
            next = this.Queue.Dequeue();
          }
          this.support.Parse(next);
        }
      }
    }

    /// <summary>
    /// Every key is lowered with the invariant culture on each call, so "C:\Db\A.sqlproj" and
    /// "c:\db\a.sqlproj" reach the same entry. Add still throws on a duplicate key, as Dictionary
    /// does.
    /// </summary>
    class CaseInsensitiveDictionary<TValue> {
      private Dictionary<string, TValue> data = new Dictionary<string, TValue>();

      public bool TryGetValue(string key, out TValue result) {
        return this.data.TryGetValue(key.ToLowerInvariant(), out result);
      }

      public void Add(string key, TValue result) {
        this.data.Add(key.ToLowerInvariant(), result);
      }

      public bool ContainsKey(string key) {
        return this.data.ContainsKey(key.ToLowerInvariant());
      }

      public void Remove(string key) {
        this.data.Remove(key.ToLowerInvariant());
      }
    }

    private DTE dte;
    private SolutionEvents solutionEvents;
    private CaseInsensitiveDictionary<SSDTProject> projects = new CaseInsensitiveDictionary<SSDTProject>();
    private CaseInsensitiveDictionary<ProjectItem> observedFiles = new CaseInsensitiveDictionary<ProjectItem>();
    private int updateCount = 0;

    private IIocContainer container;

    /// <summary>
    /// Creates the wrapper on first access and caches it. The lock stops two callers from both
    /// missing the lookup and adding the same key, which would throw. new Guid throws if Kind is
    /// not a GUID string.
    /// </summary>
    public ISSDTProject this[Project native] {
      get {
        if (new Guid(native.Kind) != SSDTProjectKind)
          return null;
        lock (this.projects) {
          SSDTProject result;
          if (this.projects.TryGetValue(native.FullName, out result))
            return result;
          result = new SSDTProject(this.container, this, native);
          this.projects.Add(native.FullName, result);
          return result;
        }
      }
    }

    SSDTProjectParser parser;
    /// <summary>
    /// Created once and reused, so every later run drains the same queue.
    /// </summary>
    SSDTProjectParser Parser {
      get {
        if (this.parser == null) {
          this.parser = new SSDTProjectParser(this);
        }
        return this.parser;
      }
    }

    /// <summary>
    /// A count above zero means a batch is in progress, and EndUpdate starts the parser instead.
    /// </summary>
    public void Update() {
      if (this.updateCount > 0)
        return;

      this.Parser.Start(false);
    }

    /// <summary>
    /// Only projects of the matching kind are queued, so the indexer returns a wrapper here.
    /// </summary>
    public void Parse(Project native) {
      ((SSDTProject)(ISSDTProject)this[native]).Parse();
    }

    public void Observe(ProjectItem item) {
      // Each full path is registered with the file-change service only once, however often the
      // item is observed.
      string fileName = item.Properties.Item("FullPath").Value.ToString().ToLower();
      if (!this.observedFiles.ContainsKey(fileName)) {
        this.observedFiles.Add(fileName, item);
        ServiceManager.FileChange.AddFile(fileName);
      }
    }

    void BeginUpdate() {
      this.updateCount++;
    }

    /// <summary>
    /// The decrement stops at zero. Update then starts the parser once no batch is open.
    /// </summary>
    void EndUpdate() {
      if (this.updateCount > 0)
        this.updateCount--;

      this.Update();
    }

    private void OnProjectAdded(Project project) {
      if (new Guid(project.Kind) != SSDTProjectKind)
        return;

      // The queue is locked because the worker may be dequeuing at the same time.
      lock (this.Parser.Queue) {
        this.Parser.Queue.Enqueue(project);
      }
      this.Update();
    }

    private void DoIfFileObserved(string moniker, Action<SSDTProject, ProjectItem> action) {
      ProjectItem item;
      SSDTProject project = null;
      bool found;
      lock (this.projects) {
        // Both lookups run under the projects lock. The action runs only if the file is observed
        // and its containing project is still cached.
        found = this.observedFiles.TryGetValue(moniker.ToLower(), out item) && this.projects.TryGetValue(item.ContainingProject.FullName, out project);
      }
      if (found) {
        action(project, item);
      }
    }

    void solutionEvents_ProjectAdded(Project project) {
      this.OnProjectAdded(project);
    }

    void solutionEvents_ProjectRemoved(Project project) {
      lock (this.projects) {
        // Dropping the entry means a later indexer access builds a fresh wrapper.
        this.projects.Remove(project.FullName);
      }
    }

    void solutionEvents_Opened() {
      // The finally block restores the count even if enumeration throws, so updates are not held
      // back forever.
      this.BeginUpdate();
      try {
        foreach (Project child in this.dte.Solution.Projects) {
          this.OnProjectAdded(child);
        }
      } finally {
        this.EndUpdate();
      }
    }

    void solutionEvents_ProjectRenamed(Project project, string oldName) {
      SSDTProject nativeProject = (SSDTProject)(ISSDTProject)this[project];
      if (nativeProject != null)
        nativeProject.OnRename(oldName);
    }

    void FileChange_FileRenamed(object sender, RenamedEventArgs e) {
      this.DoIfFileObserved(e.OldFullPath, (p, item) => 
      {
        // The item is rekeyed under its new path, state built from the old path is reset, and then
        // the item is reparsed.
        this.observedFiles.Remove(e.OldFullPath);
        this.observedFiles.Add(e.FullPath, item);
        p.Reset(e.OldFullPath);
        p.Parse(item);
      });
    }

    void FileChange_FileDeleted(object sender, FileSystemEventArgs e) {
      this.DoIfFileObserved(e.FullPath, (p, item) =>
      {
        // The path stops being watched, and the project drops what it parsed from that file.
        ServiceManager.FileChange.RemoveFile(e.FullPath);
        this.observedFiles.Remove(e.FullPath);
        p.Reset(e.FullPath);
      });
    }

    void FileChange_FileChanged(object sender, FileSystemEventArgs e) {
      this.DoIfFileObserved(e.FullPath, (p, item) => 
      {
        // Files that are open as documents are not reparsed from disk.
        if (ServiceManager.Documents.FindDocument(e.FullPath) == null)
          p.Parse(item);
      });
    }
  }
}
