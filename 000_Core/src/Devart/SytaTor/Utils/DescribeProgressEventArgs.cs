using System;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Progress of describing or scripting objects: the position (0..100), the object and its
  /// owner, the group and subgroup being read, and the object's index in the run.
  /// </summary>
  public class DescribeProgressEventArgs : EventArgs
  {
    private readonly int position;
    private readonly string ownerName;
    private readonly string objectName;
    private readonly string groupName;
    private readonly string subGroupName;
    private readonly int indexFrom;
    private readonly int indexTo;

    public DescribeProgressEventArgs(int position, string ownerName, string objectName, string groupName, string subGroupName, int indexFrom, int indexTo)
    {
      this.position = position;
      this.ownerName = ownerName;
      this.objectName = objectName;
      this.groupName = groupName;
      this.subGroupName = subGroupName;
      this.indexFrom = indexFrom;
      this.indexTo = indexTo;
    }

    public int Position
    {
      get { return position; }
    }

    public string OwnerName
    {
      get { return ownerName; }
    }

    public string ObjectName
    {
      get { return objectName; }
    }

    public string GroupName
    {
      get { return groupName; }
    }

    public string SubGroupName
    {
      get { return subGroupName; }
    }

    /// <summary>The index of the current object.</summary>
    public int IndexFrom
    {
      get { return indexFrom; }
    }

    /// <summary>The count of objects in the run.</summary>
    public int IndexTo
    {
      get { return indexTo; }
    }
  }
}
