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
  }
}
