namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// How a checked-in changeset is tied to a Team Foundation Server work item (020's TFS task list offers both).
  /// </summary>
  public enum WorkItemAssociation
  {
    Associated,
    Resolved
  }
}
