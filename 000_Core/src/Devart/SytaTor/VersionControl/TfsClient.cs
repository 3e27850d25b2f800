using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Plain stand-in for the Team Foundation Server client. It works through the Team Foundation
  /// client libraries, which are Windows-only and not served here, against a server that cannot be
  /// had: it finds no client library, and connecting fails.
  /// </summary>
  public class TfsClient : VersionControlClientBase, ITfsClient
  {
    public TfsClient(IRepositoryInfo repositoryInfo)
      : base(repositoryInfo)
    {
    }

    /// <summary>
    /// The path of the client library of the version that the assembly name asks for, from the
    /// Team Explorer of that version beside the studio; null when it is not there.
    /// </summary>
    public static string LocateAssembly(TfsServerVersion version, string assemblyName)
    {
      string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeamExplorer", version.ToString());
      string path = Path.Combine(folder, new System.Reflection.AssemblyName(assemblyName).Name + ".dll");
      return File.Exists(path) ? path : null;
    }

    /// <summary>True when a Team Foundation client library can be found.</summary>
    public static bool CheckAssemblies()
    {
      foreach (TfsServerVersion version in Enum.GetValues(typeof(TfsServerVersion)))
      {
        if (LocateAssembly(version, "Microsoft.TeamFoundation.VersionControl.Client") != null)
          return true;
      }
      return false;
    }

    protected override void ConnectInternal()
    {
      if (!CheckAssemblies())
        throw new VersionControlException("The Team Foundation client libraries are not installed.");
      throw new VersionControlException("The Team Foundation client is not supported by this build.");
    }

    protected override bool PingInternal() { return false; }

    protected override string[] GetSubfoldersInternal(string path) { throw new NotSupportedException(); }

    protected override void CreateFolderInternal(string path, string name, string comment) { throw new NotSupportedException(); }

    protected override IRevision[] GetHistoryInternal(string fileName) { throw new NotSupportedException(); }

    protected override string[] CheckOutInternal(string fileName, IRevision revision) { throw new NotSupportedException(); }

    protected override void RevertInternal(IEnumerable<string> filesToRevert = null) { throw new NotSupportedException(); }

    protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment) { throw new NotSupportedException(); }

    protected override string GetFileTextInternal(string path, string revisionId = null) { throw new NotSupportedException(); }

    public void CheckIn(IList<IRevisionItem> changeset, string comment, Dictionary<int, WorkItemAssociation> workItems) { throw new NotSupportedException(); }

    public IEnumerable<string> GetProjects() { throw new NotSupportedException(); }

    public IEnumerable<string> GetQueries(string projectName) { throw new NotSupportedException(); }

    public IEnumerable<string> GetWorkItemsFromQuery(string queryName, string projectName) { throw new NotSupportedException(); }
  }
}
