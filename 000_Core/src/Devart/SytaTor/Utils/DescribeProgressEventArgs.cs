using System;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Progress of describing: Position is the percent done, the names tell what is being described.
  /// </summary>
  public class DescribeProgressEventArgs : EventArgs
  {
    public DescribeProgressEventArgs(int position, string ownerName, string objectName, string groupName, string subGroupName, int indexFrom, int indexTo)
    {
      Position = position;
      OwnerName = ownerName;
      ObjectName = objectName;
      GroupName = groupName;
      SubGroupName = subGroupName;
      IndexFrom = indexFrom;
      IndexTo = indexTo;
    }

    public int Position { get; private set; }

    public string OwnerName { get; private set; }

    public string ObjectName { get; private set; }

    public string GroupName { get; private set; }

    public string SubGroupName { get; private set; }

    public int IndexFrom { get; private set; }

    public int IndexTo { get; private set; }
  }
}
