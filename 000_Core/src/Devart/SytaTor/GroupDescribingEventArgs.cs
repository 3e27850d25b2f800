using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Asked before a group (object type) is described: with no previous invalid group, whether the
  /// group is wanted; with one, whether to go on after that group failed to load. Cancel skips it.
  /// </summary>
  public class GroupDescribingEventArgs : EventArgs
  {
    private readonly string groupName;
    private readonly string previousInvalidGroupName;

    public GroupDescribingEventArgs(string groupName, string previousInvalidGroupName)
    {
      this.groupName = groupName;
      this.previousInvalidGroupName = previousInvalidGroupName;
    }

    public string GroupName
    {
      get { return groupName; }
    }

    public string PreviousInvalidGroupName
    {
      get { return previousInvalidGroupName; }
    }

    public bool Cancel { get; set; }
  }
}
