/*
 * Carries one progress report from a backup run to event handlers. It holds four names (owner,
 * object, group, sub-group), two integer progress counters and a long index range, all fixed when
 * it is built and exposed only through getters.
 */
using System;

namespace Devart.SytaTor
{
  public class BackupProgressEventArgs : EventArgs
  {
    // Methods
    internal BackupProgressEventArgs(string ownerName, string objectName, string groupName, string subGroupName, int globalProgress, int localProgress, long indexFrom, long indexTo)
    {
      // The constructor is internal, so only this assembly creates these objects. Every argument
      // is stored as given without checks, so null names and negative or out-of-order numbers
      // reach handlers unchanged.
      this.ownerName = ownerName;
      this.objectName = objectName;
      this.groupName = groupName;
      this.subGroupName = subGroupName;
      this.globalProgress = globalProgress;
      this.localProgress = localProgress;
      this.indexFrom = indexFrom;
      this.indexTo = indexTo;
    }


    // Properties
    public string OwnerName
    {
      get { return this.ownerName; }
    }
    public string ObjectName
    {
      get { return this.objectName; }
    }
    public string GroupName
    {
      get { return this.groupName; }
    }
    public string SubGroupName
    {
      get { return this.subGroupName; }
    }
    
    /// <summary>
    /// GlobalProgress and LocalProgress are separate counters and are never derived from each other
    /// here.
    /// </summary>
    public int GlobalProgress
    {
      get { return this.globalProgress; }
    }
    public int LocalProgress
    {
      get { return this.localProgress; }
    }
    /// <summary>
    /// Nothing here ensures that IndexFrom is not greater than IndexTo.
    /// </summary>
    public long IndexFrom
    {
      get { return this.indexFrom; }
    }
    public long IndexTo
    {
      get { return this.indexTo; }
    }

    // Fields
    private string ownerName;
    private string objectName;
    private string groupName;
    private string subGroupName;
    private int globalProgress, localProgress;
    private long indexFrom, indexTo;
  }
}
