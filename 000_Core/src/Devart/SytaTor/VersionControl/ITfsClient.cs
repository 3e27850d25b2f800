using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// A Team Foundation Server client's own check-in: the changeset with the work items the user associated with it
  /// (020's commit step asks for it on a TFS link whose model holds associated tasks).
  /// </summary>
  public interface ITfsClient
  {
    void CheckIn(IList<IRevisionItem> changeset, string comment, Dictionary<int, WorkItemAssociation> workItems);

    /// <summary>The team projects of the server (020's work item picker lists them).</summary>
    IEnumerable<string> GetProjects();

    /// <summary>The names of the stored work item queries of a team project.</summary>
    IEnumerable<string> GetQueries(string projectName);

    /// <summary>The work items that a stored query of a team project returns.</summary>
    IEnumerable<string> GetWorkItemsFromQuery(string queryName, string projectName);
  }
}
