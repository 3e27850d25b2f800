using System;

namespace Devart.SytaTor
{
  /// <summary>Contains information about the backup or restore progress.</summary>
  public class BackupProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Every field is set once in the constructor and exposed only through getters, so handlers
    /// receive a read-only snapshot of the progress.
    /// </summary>
    private string _OwnerName;
    private string _ObjectName;
    private string _GroupName;
    private string _SubGroupName;
    private int _GlobalProgress;
    private int _LocalProgress;
    /// <summary>
    /// Index bounds are long rather than int, so item counts past int range can still be reported.
    /// </summary>
    private long _IndexFrom;
    private long _IndexTo;

    /// <summary>The object invoked the event.</summary>
    public string OwnerName => _OwnerName;

    /// <summary>The name of the processed object.</summary>
    public string ObjectName => _ObjectName;

    /// <summary>Name of current group.</summary>
    public string GroupName => _GroupName;

    /// <summary>Name of current subgroup.</summary>
    public string SubGroupName => _SubGroupName;

    /// <summary>Total progress value.</summary>
    public int GlobalProgress => _GlobalProgress;

    /// <summary>Current operation progress value.</summary>
    public int LocalProgress => _LocalProgress;

    /// <summary>First event argument value.</summary>
    public long IndexFrom => _IndexFrom;

    /// <summary>Second event argument value.</summary>
    public long IndexTo => _IndexTo;

    /// <summary>
    /// NoInlining keeps this constructor as its own frame, so callers and stack traces show the
    /// event args being built rather than the body folded into the raiser.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal BackupProgressEventArgs(string ownerName, string objectName, string groupName, string subGroupName, int globalProgress, int localProgress, long indexFrom, long indexTo)
    {
      // Arguments are stored as passed, with no null check on the names and no range check on the
      // progress values.
      this._OwnerName = ownerName;
      this._ObjectName = objectName;
      this._GroupName = groupName;
      this._SubGroupName = subGroupName;
      this._GlobalProgress = globalProgress;
      this._LocalProgress = localProgress;
      this._IndexFrom = indexFrom;
      this._IndexTo = indexTo;
    }
  }
}
